/*
 * Shows an IFC object's property groups, read-only, in a DevExpress vertical property grid. A
 * placeholder IfcDummy becomes the selected object so each added editor row has a field to bind
 * to. The actual value is kept in the row's Tag, typed as int, double or the raw object.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using HostServices;
using exnLib;
using ILStandardLIB;
using ILVSLib;
using Extensions;

using DevExpress.XtraVerticalGrid.Rows;
using System.Security;

using vdIFC;

namespace evtaNor {
  public static class IfcUtils {

    [SecuritySafeCritical]
    public static void GetPropsEx(DevExpress.XtraVerticalGrid.PropertyGridControl pgc, IIFCGlobalId obj) {
      pgc.BeginUpdate();

      // The grid is given a selected object, and its first row is hidden so only the added rows
      // show.
      IfcDummy dm = new IfcDummy();
      dm.obj = obj;
      pgc.SelectedObject = dm;

      pgc.Rows[0].Visible = false;

      AddTypeProps(pgc, obj);
      AddPropertiesGroupProps(pgc, obj);

      pgc.EndUpdate();
    }

    #region GetProps Methods

    [SecuritySafeCritical]
    private static void AddTypeProps(DevExpress.XtraVerticalGrid.PropertyGridControl pgc, IIFCGlobalId obj) {
    }

    [SecuritySafeCritical]
    private static void AddPropertiesGroupProps(DevExpress.XtraVerticalGrid.PropertyGridControl pgc, IIFCGlobalId obj) {
      for (int i = 0; i < obj.PropertiesGroup.Count; i++) {
        CategoryRow r1 = new CategoryRow();
        r1.Name = "cr" + i.ToString();
        // Unnamed groups get a Misc_ caption numbered from 1; the third group (i = 2) gets Misc_
        // followed by Num2Str(3).
        r1.Properties.Caption = !string.IsNullOrEmpty(obj.PropertiesGroup[i].Name) ? obj.PropertiesGroup[i].Name : "Misc_" + ilLIB.Num2Str(i + 1);
        pgc.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] { r1 });

        for (int j = 0; j < obj.PropertiesGroup[i].Properties.Count; j++) {
          EditorRow er = new EditorRow();
          er.Name = r1.Name + "__er" + j.ToString();
          er.Properties.Caption = obj.PropertiesGroup[i].Properties[j].Name;

          object v = obj.PropertiesGroup[i].Properties[j].PropValue;

          // Integer text is tried first, then other numeric text. If parsing fails or v is null,
          // Tag is still null, and the raw value is kept with the strVal field.
          if (v != null)
            if(ilLIB.IsInteger(v.ToString())) {
              int v_int;
              if(int.TryParse(v.ToString(), out v_int)) {
                er.Tag = v_int; er.Properties.FieldName = "intVal";
              }
            } else if(ilLIB.IsNumeric(v.ToString())) {
              double v_dbl = 0;
              if(ilLIB.ToDoubleEx(v.ToString(), ref v_dbl)) {
                er.Tag = v_dbl; er.Properties.FieldName = "doubleVal";
              }
            }
          if(er.Tag == null) {
            er.Tag = v; er.Properties.FieldName = "strVal";
          }
          er.Properties.AllowEdit = false;
          r1.ChildRows.Add(er);
        }
      }
    }
    #endregion

  } // class IfcUtils

  public class IfcDummy {

    public object obj { get; set; }

    public string strVal { get; set; }
    public double doubleVal { get; set; }
    public int intVal { get; set; }
  }

} //namespace
