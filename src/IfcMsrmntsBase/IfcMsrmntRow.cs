/*
 * Flat, bindable copy of one IFC measurement's header fields. It is filled either from a DataRow
 * of the loaded measurement table or from a live IfcMsrmnt. Update can be called again later to
 * refresh the same row in place.
 */
using System;
using bririzoLib;
using System.Data;
using HostServices;

namespace evtaNor
{
    public class IfcMsrmntRow : BaseObject
    {
        public Guid ProjId { get; set; }
        public Guid Id { get; set; }
        public Guid DocId { get; set; }
        public Guid OwnerId { get; set; }
        String m_Descr;
        public String Descr
        {
            get
            {
                return m_Descr;
            }
            set
            {
                svStr(ref m_Descr, value);
            }
        }
        string m_FilterElmntsType;
        public string FilterElmntsType
        {
            get
            {
                return m_FilterElmntsType;
            }
            set
            {
                svStr(ref m_FilterElmntsType, value);
            }
        }
        string m_FilterActiveStr;
        public string FilterActiveStr
        {
            get
            {
                return m_FilterActiveStr;
            }
            set
            {
                svStr(ref m_FilterActiveStr, value);
            }
        }
        /// <summary>
        /// Neither branch of Update assigns this field, so it keeps whatever value it is given
        /// directly.
        /// </summary>
        string m_FilterElmntsUnChecked;
        public string FilterElmntsUnChecked
        {
            get
            {
                return m_FilterElmntsUnChecked;
            }
            set
            {
                svStr(ref m_FilterElmntsUnChecked, value);
            }
        }

        string m_VisibleProps;
        public string VisibleProps
        {
            get
            {
                return m_VisibleProps;
            }
            set
            {
                svStr(ref m_VisibleProps, value);
            }
        }
        /// <summary>
        /// Kept as the raw object from the source; for a DataRow this is the cell value as is,
        /// which may be DBNull.
        /// </summary>
        object m_ElmntsLayout;
        public object ElmntsLayout
        {
            get
            {
                return m_ElmntsLayout;
            }
            set
            {
                svObject(ref m_ElmntsLayout, value);
            }
        }
        /// <summary>
        /// An argument that is neither a DataRow nor an IfcMsrmnt leaves every field at its
        /// default.
        /// </summary>
        public IfcMsrmntRow(object obj)
        {
            Update(obj);
        }
        public void Update(object obj)
        {
            if (obj is DataRow)
            {
                DataRow dr = obj as DataRow;
                // Columns are looked up by the enum member name. Guid columns must hold a
                // parseable Guid, because a DBNull cell turns into an empty string that the Guid
                // constructor rejects.
                ProjId = new Guid(dr[MsrmntIfcFields.miProjGuid.ToString()].ToString());
                Id = new Guid(dr[MsrmntIfcFields.miMsrmntGuid.ToString()].ToString());
                DocId = new Guid(dr[MsrmntIfcFields.miDocGuid.ToString()].ToString());
                Descr = dr[MsrmntIfcFields.miDescr.ToString()].ToString();
                FilterElmntsType = dr[MsrmntIfcFields.miFilterElmntsType.ToString()].ToString();
                FilterActiveStr = dr[MsrmntIfcFields.miFilterActiveStr.ToString()].ToString();
                OwnerId = new Guid(dr[MsrmntIfcFields.miOwnerGuid.ToString()].ToString());
                VisibleProps = dr[MsrmntIfcFields.miVisibleProps.ToString()].ToString();
                ElmntsLayout = dr[MsrmntIfcFields.miElmntsLayout.ToString()];
            }
            else if (obj is IfcMsrmnt)
            {
                IfcMsrmnt m = obj as IfcMsrmnt;
                ProjId = m.ProjId;
                Id = m.Id;
                DocId = m.DocId;
                Descr = m.Descr;
                // Filter values come from the measurement's Filter, which must not be null here.
                FilterElmntsType = m.Filter.ElmntsType;
                FilterActiveStr = m.Filter.ActiveStr;
                OwnerId = m.OwnerId;
                VisibleProps = m.VisibleProps;
                ElmntsLayout = m.ElmntsLayout;
            }
        }
    }
}
