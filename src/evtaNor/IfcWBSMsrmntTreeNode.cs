/*
 * Builds nodes for a WBS tree that mixes work-package items with the measurements assigned to
 * them. A row is read as a work package or as a measurement depending on the flag given at
 * construction. A live IfcMsrmnt always yields a measurement node placed under its WbsId.
 */
using System;
using System.Data;
using System.Linq;
using ILVSLib;
using HostServices;
using exnLib;

using exnMsrmntsBase;
namespace evtaNor {
  public class IfcWBSMsrmntTreeNode : MsrmntTreeNodeBase {
    private bool m_IsWBSItem;

    public Guid Id { get; set; }
    public Guid DrngId { get; set; }
    public String Descr { get; set; }
    public String Unit { get; set; }
    public Guid MsrmntId { get; set; }
    public double Value { get; set; }
    public int NodeType { get; set; }
    public IfcWBSMsrmntTreeNode() { 
    }
    public IfcWBSMsrmntTreeNode(DataRow dr, bool isWBSItem) {
      m_IsWBSItem = isWBSItem;
      UpdateNode(null, dr);
    }
    /// <summary>
    /// The parameterless constructor leaves the flag false, so rows passed later are read as
    /// measurements.
    /// </summary>
    public virtual void UpdateNode(IfcMsrmnt msrmnt, DataRow dr) {
      if (dr != null) {
        if (m_IsWBSItem) {
          Id = dr.Field<Guid>("WPGID");
          ParentId = ilLIB.IsNull(dr["ObjParentGID"]) ? Guid.Empty : dr.Field<Guid>("ObjParentGID");
          Pos = dr.Field<int>("ObjPos");
          Descr = dr.Field<String>("WPDescr");
          Unit = dr.Field<String>("WPUnit");
          NodeType = dr.Field<String>("ObjType").IsGroupRow() ? (int)WBSMeasurementTreeNodeTypes.Group : (int)WBSMeasurementTreeNodeTypes.WBS;
        } else {
          // Measurement nodes get a new random Id on every update, so MsrmntId is what identifies
          // the measurement.
          Id = Guid.NewGuid();
          MsrmntId = dr.Field<Guid>("IfcMsrmntId");
          ParentId = dr.Field<Guid>("IfcMsrmntWBSId");
          Pos = 0;
          Descr = dr.Field<String>("IfcMsrmntDescr") + "/" + dr.Field<String>("IfcMsrmntExpression");
          Unit = String.Empty;
          DrngId = dr.Field<Guid>("IfcMsrmntDocId");
          // Sums flagged values over all model versions; child rows 3 (flag 1), 5 (flag 0) and 2
          // (flag 1) give 5. The IfcMsrmnt branch below takes only the current model's value.
          Value = dr.GetChildRows("IfcMsrmntValues").Where(v => v.Field<Int16>(MsrmntIfcFields.IMVIFCFLAG.ToString()) == 1).Sum(v => v.Field<double>(MsrmntIfcFields.IMVIFCVALUE.ToString()));
          NodeType = (int)WBSMeasurementTreeNodeTypes.Measurement;
        }
      } else if (msrmnt != null) {
        Id = Guid.NewGuid();
        MsrmntId = msrmnt.Id;
        ParentId = msrmnt.WbsId;
        Pos = 0;
        Descr = msrmnt.Descr + "/" + msrmnt.Expression;
        Unit = String.Empty;
        DrngId = msrmnt.DocId;
        NodeType = (int)WBSMeasurementTreeNodeTypes.Measurement;
        Value = msrmnt.Value;
      }
    }
  }
}
