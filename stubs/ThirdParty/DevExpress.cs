// Stand-in for the DevExpress controls the module uses: a property grid that keeps
// its rows in plain lists and draws nothing.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.Utils.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
                action(item);
        }
    }
}

namespace DevExpress.XtraVerticalGrid.Rows
{
    public class RowProperties
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public bool AllowEdit { get; set; } = true;
    }

    public class BaseRow
    {
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public object Tag { get; set; }
        public RowProperties Properties { get; } = new RowProperties();
    }

    public class CategoryRow : BaseRow
    {
        public List<BaseRow> ChildRows { get; } = new List<BaseRow>();
    }

    public class EditorRow : BaseRow
    {
    }
}

namespace DevExpress.XtraVerticalGrid
{
    using DevExpress.XtraVerticalGrid.Rows;

    public class PropertyGridControl
    {
        object m_SelectedObject;

        public List<BaseRow> Rows { get; } = new List<BaseRow>();

        public object SelectedObject
        {
            get { return m_SelectedObject; }
            set
            {
                m_SelectedObject = value;
                Rows.Clear();
                foreach (PropertyInfo p in value.GetType().GetProperties())
                {
                    EditorRow row = new EditorRow { Name = "row" + p.Name };
                    row.Properties.Caption = p.Name;
                    row.Properties.FieldName = p.Name;
                    Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Empty in this stub, whereas in DevExpress BeginUpdate and EndUpdate suspend the grid's
        /// layout and painting until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }
    }
}
