// Stand-in for the host application's data server: the project's measurements, their
// values per model version, drawings and WBS items in in-memory tables, holding only what was saved.
using System;
using System.Data;
using System.Linq;
using HostServices;

namespace Host
{
    public class DataServer : IHostServices
    {
        readonly DataSet m_Store = new DataSet();
        readonly DataTable m_Msrmnts;
        readonly DataTable m_Versions;
        readonly DataTable m_Drawings;
        readonly DataTable m_Wbs;

        public DataServer()
        {
            m_Msrmnts = NewTable("Msrmnts", new[] { "MSRMNTIFCGID" },
                "MSRMNTIFCPROJGID", typeof(Guid), "MSRMNTIFCGID", typeof(Guid), "MSRMNTIFCMODELGID", typeof(Guid),
                "MSRMNTIFCOWNERGID", typeof(Guid), "MSRMNTIFCWBSGID", typeof(Guid), "MSRMNTIFCDESCR", typeof(string),
                "MSRMNTIFCELMNTSTYPE", typeof(string), "MSRMNTIFCSHEETSFILTER", typeof(string),
                "MSRMNTIFCELMNTSUNCHECKED", typeof(string), "MSRMNTIFCVISIBLEPROPS", typeof(string),
                "MSRMNTIFCELMNTLAYOUT", typeof(byte[]), "MSRMNTIFCEXPRESSION", typeof(string));
            m_Versions = NewTable("Versions", new[] { "IMVIFCIFCMSRMNTGID", "IMVIFCMODELGID" },
                "IMVIFCPROJGID", typeof(Guid), "IMVIFCIFCMSRMNTGID", typeof(Guid), "IMVIFCMODELGID", typeof(Guid),
                "IMVIFCVALUE", typeof(double), "IMVIFCFLAG", typeof(short));
            m_Drawings = NewTable("Drawings", new[] { "ObjGID" },
                "ObjGID", typeof(Guid), "ObjParentGID", typeof(Guid), "DRNGTitle", typeof(string), "ObjPos", typeof(int),
                "DRNGOperationMode", typeof(int));
            m_Wbs = NewTable("Wbs", new[] { "WPGID" },
                "WPGID", typeof(Guid), "ObjParentGID", typeof(Guid), "ObjPos", typeof(int), "WPDescr", typeof(string),
                "WPUnit", typeof(string), "ObjType", typeof(string));
        }

        DataTable NewTable(string name, string[] key, params object[] columns)
        {
            DataTable table = m_Store.Tables.Add(name);
            for (int i = 0; i < columns.Length; i += 2)
                table.Columns.Add((string)columns[i], (Type)columns[i + 1]);
            table.PrimaryKey = key.Select(k => table.Columns[k]).ToArray();
            return table;
        }

        public DataSet LoadData(Guid operationId, DataSet dataSet, DataItem[] items, string[] projGids, object[] prms,
            ObjectUseMode useMode = ObjectUseMode.fmView, object context = null)
        {
            dataSet = dataSet ?? new DataSet();
            for (int i = 0; i < items.Length; i++)
            {
                DataTable table = Select(items[i], prms[i]);
                table.TableName = items[i].ToString();
                dataSet.Tables.Add(table);
            }
            return dataSet;
        }

        DataTable Select(DataItem item, object prms)
        {
            MsrmntsLoadParams msrmnts = prms as MsrmntsLoadParams;
            IfcModelVersionsLoadParams versions = prms as IfcModelVersionsLoadParams;
            switch (item)
            {
                case DataItem.Msrmnts:
                    return View(m_Msrmnts, r => r.Field<Guid>("MSRMNTIFCGID") == msrmnts.MsrmntId);
                case DataItem.IfcModelVersions:
                    return View(m_Versions, r => r.Field<Guid>("IMVIFCIFCMSRMNTGID") == versions.MsrmntId);
                case DataItem.MsrmntIfcModelVersions:
                    return View(m_Versions, r => r.Field<Guid>("IMVIFCMODELGID") == versions.ModelId);
                case DataItem.HostData:
                    return View(m_Msrmnts, r => r.Field<Guid>("MSRMNTIFCMODELGID") == msrmnts.ModelId,
                        "miProjGuid", "MSRMNTIFCPROJGID", "miMsrmntGuid", "MSRMNTIFCGID", "miDocGuid", "MSRMNTIFCMODELGID",
                        "miDescr", "MSRMNTIFCDESCR", "miFilterElmntsType", "MSRMNTIFCELMNTSTYPE",
                        "miFilterActiveStr", "MSRMNTIFCSHEETSFILTER", "miOwnerGuid", "MSRMNTIFCOWNERGID",
                        "miVisibleProps", "MSRMNTIFCVISIBLEPROPS", "miElmntsLayout", "MSRMNTIFCELMNTLAYOUT");
                case DataItem.MSRMNTV:
                    return View(m_Msrmnts, r => true, "IfcMsrmntId", "MSRMNTIFCGID", "IfcMsrmntDocId", "MSRMNTIFCMODELGID",
                        "IfcMsrmntOwnerId", "MSRMNTIFCOWNERGID", "IfcMsrmntDescr", "MSRMNTIFCDESCR");
                case DataItem.MsrmntsIfcWbs:
                    return View(m_Msrmnts, r => true, "IfcMsrmntId", "MSRMNTIFCGID", "IfcMsrmntWBSId", "MSRMNTIFCWBSGID",
                        "IfcMsrmntDescr", "MSRMNTIFCDESCR", "IfcMsrmntExpression", "MSRMNTIFCEXPRESSION",
                        "IfcMsrmntDocId", "MSRMNTIFCMODELGID");
                case DataItem.DRAWINGSV:
                    int[] modes = ((DrawingsLoadParams)prms).OperationMode;
                    return View(m_Drawings, r => modes.Contains(r.Field<int>("DRNGOperationMode")));
                default:
                    return View(m_Wbs, r => true);
            }
        }

        static DataTable View(DataTable source, Func<DataRow, bool> where, params string[] columns)
        {
            DataTable view = columns.Length == 0 ? source.Clone() : new DataTable();
            for (int i = 0; i < columns.Length; i += 2)
                view.Columns.Add(columns[i], source.Columns[columns[i + 1]].DataType);
            foreach (DataRow row in source.Rows.Cast<DataRow>().Where(where))
                view.Rows.Add(columns.Length == 0 ? row.ItemArray : Enumerable.Range(0, columns.Length / 2).Select(i => row[columns[2 * i + 1]]).ToArray());
            view.AcceptChanges();
            return view;
        }

        public void SaveData(Guid operationId, DataSet dataSet, object[] contents = null, string[] projGids = null,
            object[] prms = null, bool lockMod = false, bool refresh = false)
        {
            foreach (DataViewRowState state in new[] { DataViewRowState.Deleted, DataViewRowState.ModifiedCurrent, DataViewRowState.Added })
                foreach (DataTable table in dataSet.Tables)
                {
                    DataTable store = Store(table.TableName);
                    foreach (DataRow row in table.Select(null, null, state))
                    {
                        if (state != DataViewRowState.Added)
                            store.Rows.Find(store.PrimaryKey.Select(c => row[c.ColumnName, DataRowVersion.Original]).ToArray()).Delete();
                        if (state != DataViewRowState.Deleted)
                            store.Rows.Add(row.ItemArray);
                    }
                }
            m_Store.AcceptChanges();
            dataSet.AcceptChanges();
        }

        DataTable Store(string tableName)
        {
            switch ((DataItem)Enum.Parse(typeof(DataItem), tableName))
            {
                case DataItem.Msrmnts:
                    return m_Msrmnts;
                case DataItem.DRAWINGSV:
                    return m_Drawings;
                case DataItem.MsrmntsDrngWbs:
                    return m_Wbs;
                default:
                    return m_Versions;
            }
        }
    }
}
