/*
 * Node of the filter's object tree that may wrap an IFC object from the vdIFC model. Its check
 * state and its filter-hidden flag together decide the wrapped object's Visible value. Each change
 * to either raises OnNeedRedraw so listeners can repaint.
 */
using bririzoLib;
using ILVSLib;
using System;
using System.Security;
using vdIFC;

namespace evtaNor
{
    [SecuritySafeCritical]
    public class IfcObject: IIfcObject
    {
        public ulong Id { get; set; }
        public ulong ParentId { get; set; }
        public string IfcType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Starts checked, so new nodes are visible unless the filter hides them.
        /// </summary>
        bool? m_Checked = true;
        // nullable since checkbox has three states checked, unchecked and null
        public bool? Checked
        {
            get
            {
                return m_Checked;
            }
            set
            {
                SetCheckState(value);
            }
        }


        /// for the sake of simplicity, especially for the filter which doesn't support nested
        /// class ifcObject is defined with the same members 
        public IIFCGlobalId IfcObj;

        /// <summary>
        /// True for checked and for the indeterminate null state; only false counts as unchecked.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return GetIsChecked();
            }
        }

        /// <summary>
        /// True only when the wrapped object is a vdIFCProduct; nodes without one are never
        /// elements.
        /// </summary>
        public bool IsElement
        {
            get
            {
                return GetIsElement();
            }
        }

        bool m_IsFilterHidden = false;
        public bool IsFilterHidden
        {
            get
            {
                return m_IsFilterHidden;
            }
            set
            {
                SetFilterHidden(value);
            }
        }
        public IfcObject()
        {
        }
        /// <summary>
        /// Id is not set here and stays 0 until it is assigned.
        /// </summary>
        public IfcObject(ulong parentId, string ifcType, string name, string description, IIFCGlobalId obj)
        {
            ParentId = parentId;
            IfcType = ifcType;
            IfcObj = obj; 
            Name = name;
            Description = description;
        }
        public object IfcObjAux
        {
            get
            {
                return GetIfcObj();
            }
        }
        public delegate void NeedRedrawEventHandler();
        public event NeedRedrawEventHandler OnNeedRedraw;

        public vdIFCProducts Connections
        {
            get {
                return GetIfcObjConnections();
            }
        }
        /// <summary>
        /// Empty string when no object is wrapped.
        /// </summary>
        public string IfcGlobalId {
            get { return GetIfcGlobalId(); }
        }
        [SecuritySafeCritical]
        string GetIfcGlobalId()
        {
            return IfcObj == null ? String.Empty :  IfcObj.IFCGlobalId;
        }
        [SecuritySafeCritical]
        object GetIfcObj()
        {
            return IfcObj;
        }
        [SecuritySafeCritical]
        bool GetIsElement()
        {
            return IfcObj is vdIFCProduct;
        }

        [SecuritySafeCritical]
        bool GetIsChecked()
        {
            return m_Checked == true || (!m_Checked.HasValue);
        }

        [SecuritySafeCritical]
        vdIFCProducts GetIfcObjConnections()
        {
            return IfcObj is vdIFCProduct ? (IfcObj as vdIFCProduct).Connections : null;
        }

        /// <summary>
        /// Applies the same visibility rule as SetCheckState, using the current check state.
        /// </summary>
        void SetFilterHidden(bool val)
        {
            m_IsFilterHidden = val;
            if(IfcObj != null) IfcObj.Visible = !val && IsChecked;
            RaiseOnNeedRedraw();
        }

        /// <summary>
        /// Visible becomes true only when the state is not false and the node is not filter-hidden,
        /// so null with hidden false gives visible true. The redraw event fires even when no object
        /// is wrapped.
        /// </summary>
        void SetCheckState(bool? val)
        {
            m_Checked = val;
            if (IfcObj != null) IfcObj.Visible = val != false && !IsFilterHidden; 
            RaiseOnNeedRedraw();
        }

        public void RaiseOnNeedRedraw()
        {
            if (OnNeedRedraw != null) OnNeedRedraw();
        }

        [SecuritySafeCritical]
        public IIfcObject Clone()
        {
            return new IfcObject()
            {
                Id = Id,
                ParentId = ParentId,
                IfcType = IfcType,
                IfcObj = IfcObj,
                Name = Name,
                Description = Description,
                m_Checked = m_Checked
            };
        }
    }
}
