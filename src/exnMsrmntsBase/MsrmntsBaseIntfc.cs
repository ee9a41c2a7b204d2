/*
 * Base class for module interfaces. The constructor registers the instance with both the mediator
 * and the notifications manager, so MdtrExec actions and project notifications reach it without
 * the caller keeping a reference. Subclasses answer actions in IntfcExec and reload in Refresh,
 * which runs on a domain Refresh message.
 */
using System;
using ILVSLib;
using ILVSLib.Notifications;
using exnMediatorLib;

namespace exnMsrmntsBase
{
    public abstract class MsrmntsBaseIntfc : INotificationClient
    {
        protected IProjectDomainExt m_Proj;

        /// <summary>
        /// The type's GUID, so every instance of one subclass shares it. A second instance for the
        /// same project replaces the first in NotificationsManager, while the mediator still holds
        /// both.
        /// </summary>
        public Guid NtfctnClientId { get { return GetType().GUID; } }
        public Guid NtfctnGroupId { get { return m_Proj.ProjGID; } }
        public NotificationClientClass NtfctnClass { get { return NotificationClientClass.ncMeasurementServer; } }

        protected MsrmntsBaseIntfc(MediatorBase mediatorBase, IProjectDomainExt proj)
        {
            // Must come before registration: AddNotificationClient reads NtfctnGroupId, which
            // dereferences m_Proj.
            m_Proj = proj;
            mediatorBase.AddIntfc(this);
            NotificationsManager.AddNotificationClient(this);
        }

        public abstract object IntfcExec(ProjMdtrActions actionId, object prms);

        protected abstract void Refresh();

        public virtual bool HandleNotification(INotificationMessage message)
        {
            ProjectDomainNotificationMessage msg = message as ProjectDomainNotificationMessage;
            if (msg != null && msg.Code == ProjectDomainNotificationCode.Refresh)
                Refresh();
            // Reports true whether or not the message was used.
            return true;
        }
    }
}
