/*
 * Fills a measurement node for the drawing tree, placed under its document id, from either a query
 * row or a live IfcMsrmnt.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Forms;
using exnLib;
using ILStandardLIB;
using HostServices;

using ILVSLib;
using exnMsrmntsBase;

namespace evtaNor {
  public class IfcMsrmntTreeNode : MsrmntTreeNode {
    public IfcMsrmntTreeNode() { 
    }
    public IfcMsrmntTreeNode(DataRow drMsrmnt) {
      UpdateIfcNode(null, drMsrmnt);
    }
    /// <summary>
    /// The row is used when both are given; with both null the node is left unchanged. Ids from the
    /// row are parsed from the column text.
    /// </summary>
    public void UpdateIfcNode(IfcMsrmnt ifcMsrmnt, DataRow drMsrmnt) {
      if (drMsrmnt != null) {
        Id = new Guid(drMsrmnt["IfcMsrmntId"].ToString());
        ParentId = new Guid(drMsrmnt["IfcMsrmntDocId"].ToString());
        OwnerId = new Guid(drMsrmnt["IfcMsrmntOwnerId"].ToString());
        Descr = drMsrmnt["IfcMsrmntDescr"].ToString();
        NodeType = (int)MeasurementTreeNodeTypes.Measurement;
      } else if (ifcMsrmnt != null) {
        Id = ifcMsrmnt.Id;
        ParentId = ifcMsrmnt.DocId;
        OwnerId = ifcMsrmnt.OwnerId;
        Descr = ifcMsrmnt.Descr;
        NodeType = (int)MeasurementTreeNodeTypes.Measurement;
      }
    }
  }
}
