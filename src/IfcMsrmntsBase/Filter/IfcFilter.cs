/*
 * Holds a measurement's element filter: the chosen IFC type, the tree of objects of that type, and
 * strings that persist what the user left unchecked. Setting ElmntsType rebuilds the tree from the
 * model and announces the change. GetUnCheckedElmnts walks the tree to produce a compact list of
 * global ids, and GetUnCheckedIds turns such a stored list back into node ids.
 */
using bririzoLib;
using ILVSLib;
using ILVSLib.Notifications;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace evtaNor
{
    public class IfcFilter: BaseObject, INotifyPropertyChanged
    {
        IfcMsrmnt m_Msrmnt;
        public event PropertyChangedEventHandler PropertyChanged;

        public IfcFilter(IfcMsrmnt msrmnt)
        {
            m_Msrmnt = msrmnt;
        }
        void OnPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public BindingList<IIfcObject> IfcObjects
        {
            get;
            set;
        }
        public bool IsEnabled
        {
            get;
            set;
        }
        string m_ElmntsType = String.Empty;
        public string ElmntsType
        {
            get
            {
                return m_ElmntsType;
            }
            set
            {
                // This runs only when svStr returns true. PropertyChanged fires with a null name,
                // meaning all properties, before IfcObjects is rebuilt; after that a type-updated
                // notification is sent for the project.
                if (svStr(ref m_ElmntsType, value))
                {
                    OnPropertyChanged();
                    IfcObjects = m_Msrmnt.Model.GetIfcTypeTree(m_ElmntsType);
                    NotificationsManager.SendNotification(new IfcMsrmntNotificationMessage(IfcMsrmntNotificationCode.imncIfcTypeUpdated, m_Msrmnt.Proj.ProjGID, new imncIfcTypeUpdatedInfo()
                    {
                        IfcMsrmnt =  m_Msrmnt
                    }));
                }
            }
        }
        string m_ActiveStr = String.Empty;
        public string ActiveStr
        {
            get
            {
                return m_ActiveStr;
            }
            set
            {
                if (svStr(ref m_ActiveStr, value)) OnPropertyChanged();
            }
        }

        string m_ElmntsUnChecked = String.Empty;
        public string ElmntsUnChecked
        {
            get
            {
                return m_ElmntsUnChecked;
            }
            set
            {
                if (svStr(ref m_ElmntsUnChecked, value)) OnPropertyChanged();
            }
        }

        List<IIfcObject> GetVisibleUnCheckedObjects()
        {
            // Visible elements come from the project mediator; an unchecked element counts only if
            // it appears exactly once among them.
            List<IIfcObject> visibleObjects = m_Msrmnt.Proj.MdtrExec(ProjMdtrActions.GetVisibleElements, m_Msrmnt) as List<IIfcObject>;
            List<IIfcObject> unCheckedNodes = new List<IIfcObject>();
            // Check branch root first
            // could be more than one since the type could fits in more than one branch
            List<IIfcObject> parents = IfcObjects.Where(p => p.ParentId == 0).ToList();
            // An unchecked root stands for its whole branch. A checked or indeterminate root,
            // since IsChecked treats null as checked, is searched below.
            foreach (IIfcObject parent in parents)
            {
                if (parent.IsChecked)
                {
                    CollectUnCheckedChildren(parent, unCheckedNodes, visibleObjects);
                }
                else unCheckedNodes.Add(parent);
            }
            return unCheckedNodes;
        }
        /// <summary>
        /// Adds to nodes the unchecked parts under parent, reporting them as high in the tree as
        /// possible. Unchecked group nodes always count, while unchecked elements count only if
        /// visible. Checked group nodes are searched recursively, and checked elements are skipped.
        /// </summary>
        void CollectUnCheckedChildren(IIfcObject parent, List<IIfcObject> nodes, List<IIfcObject> visibleElmnts)
        {
            List<IIfcObject> children = IfcObjects.Where(p => p.ParentId == parent.Id).ToList();
            List<IIfcObject> uncheckedChildren = new List<IIfcObject>();
            foreach (IIfcObject child in children)
            {
                if (!child.IsChecked)
                {
                    if (!child.IsElement || visibleElmnts.Where(p => p.IfcGlobalId == child.IfcGlobalId).Count() == 1) uncheckedChildren.Add(child);
                }
                else
                {
                    if (!child.IsElement) CollectUnCheckedChildren(child, nodes, visibleElmnts);
                }
            }
            // if all the children are unchecked then add only the parent
            if (uncheckedChildren.Count == children.Count) nodes.Add(parent);
            // else add only the children
            else nodes.AddRange(uncheckedChildren);
        }
        static string UnCheckedNodesSeparator = "[";
        public string GetUnCheckedElmnts()
        {
            if (String.IsNullOrEmpty(ElmntsType)) return null;
            // Type definition nodes are dropped, and null is returned when no type is set or
            // nothing is unchecked.
            var unchkdElmnts = GetVisibleUnCheckedObjects().Where(p => p.IfcType != IfcModel.IfcTypeDef).ToList();
            if (unchkdElmnts.Count == 0) return null;
                 
            // Global ids are joined with the separator, so ids A and B give "A[B".
            return unchkdElmnts.Select(p => p.IfcGlobalId).ToList().Aggregate((total, part) => total + UnCheckedNodesSeparator + part);
        }
        public List<ulong> GetUnCheckedIds()
        {
            // Reverses GetUnCheckedElmnts: it splits the stored string on the separator, skipping
            // empty pieces, and maps each global id to the Id of the first matching node. Ids with
            // no match are dropped.
            string[] guids = this.ElmntsUnChecked.Split(new string[] {UnCheckedNodesSeparator}, StringSplitOptions.RemoveEmptyEntries);
            List<ulong> ids = new List<ulong>();
            foreach (string guid in guids)
            {
                IIfcObject el = this.m_Msrmnt.Filter.IfcObjects.Where(p => p.IfcGlobalId == guid).FirstOrDefault();
                if (el != null) ids.Add(el.Id);
            }
            return ids;
        }
    }
}
