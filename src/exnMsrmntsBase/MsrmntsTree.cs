/*
 * Base for measurement trees that receive project notifications. Derived trees supply the client
 * id, loading and message handling. Unlike MsrmntsBaseIntfc, the constructor registers nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ILVSLib;

namespace exnMsrmntsBase
{
    public abstract class MsrmntsTree : INotificationClient
    {
        public IProjectDomainExt Proj { get; private set; }

        public abstract Guid NtfctnClientId { get; }
        public Guid NtfctnGroupId { get { return Proj.ProjGID; } }
        public NotificationClientClass NtfctnClass { get { return NotificationClientClass.ncMeasurementServer; } }

        protected MsrmntsTree(IProjectDomainExt proj)
        {
            Proj = proj;
        }

        public abstract void Load(int groupId, bool clearSheets);

        public abstract bool HandleNotification(INotificationMessage message);

        /// <summary>
        /// Gives the children of parentId positions 1, 2, 3… in enumeration order; three children
        /// get 1, 2 and 3. Other nodes are untouched.
        /// </summary>
        protected void Renumber<T>(IEnumerable<T> nodes, Guid parentId) where T : MsrmntTreeNodeBase
        {
            int pos = 0;
            foreach (T node in nodes.Where(n => n.ParentId == parentId))
                node.Pos = ++pos;
        }
    }
}
