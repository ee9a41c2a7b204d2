/*
 * Message types for the notification system. Each carries the ProjGID that NotificationsManager
 * routes on, a Code that selects the meaning and, for some, an untyped payload. Senders build a
 * message and pass it to NotificationsManager.SendNotification; receivers check its type and Code,
 * as MsrmntsBaseIntfc does for ProjectDomainNotificationMessage.
 */
using System;

namespace ILVSLib
{
    public class MeasurementNotificationMessage : INotificationMessage
    {
        /// <summary>
        /// Only the constructor sets this, so the routing project cannot change after creation.
        /// </summary>
        public Guid ProjGID { get; private set; }
        /// <summary>
        /// Settable after construction. Change is the enum's only value, so it is also the default.
        /// </summary>
        public MeasurementNotificationCode Code { get; set; }
        public object Msrmnt { get; set; }

        public MeasurementNotificationMessage(Guid projGID)
        {
            ProjGID = projGID;
        }
    }

    public class ProjectViewNotificationMessage : INotificationMessage
    {
        public Guid ProjGID { get; private set; }
        /// <summary>
        /// Code and Info are fixed at construction, unlike the settable Code of the measurement and
        /// domain messages.
        /// </summary>
        public ProjectViewNotificationCode Code { get; private set; }
        public object Info { get; private set; }

        public ProjectViewNotificationMessage(ProjectViewNotificationCode code, Guid projGID, object info)
        {
            Code = code;
            ProjGID = projGID;
            Info = info;
        }
    }

    /// <summary>
    /// Two independent flags, one for IFC measurements and one for IFC WBS.
    /// </summary>
    public class pncRefreshViewsInfo
    {
        public bool IsIfcMsrmnts { get; set; }
        public bool IsIfcWbs { get; set; }
    }

    public class ProjectDomainNotificationMessage : INotificationMessage
    {
        public Guid ProjGID { get; private set; }
        /// <summary>
        /// Refresh is the only value, so a new message already has Code Refresh and makes
        /// MsrmntsBaseIntfc.HandleNotification call Refresh without Code being set.
        /// </summary>
        public ProjectDomainNotificationCode Code { get; set; }

        public ProjectDomainNotificationMessage(Guid projGID)
        {
            ProjGID = projGID;
        }
    }

    public class IfcMsrmntNotificationMessage : INotificationMessage
    {
        public Guid ProjGID { get; private set; }
        public IfcMsrmntNotificationCode Code { get; private set; }
        /// <summary>
        /// Untyped payload; receivers must cast it to the type they expect.
        /// </summary>
        public object Info { get; private set; }

        public IfcMsrmntNotificationMessage(IfcMsrmntNotificationCode code, Guid projGID, object info)
        {
            Code = code;
            ProjGID = projGID;
            Info = info;
        }
    }

    /// <summary>
    /// Carries a measurement as a plain object, so receivers must cast IfcMsrmnt back.
    /// </summary>
    public class imncIfcTypeUpdatedInfo
    {
        public object IfcMsrmnt { get; set; }
    }
}
