/*
 * Keeps the drawing-and-measurement tree as a BindingList built from one combined load. It stays
 * in step with edits by listening for the change notifications that IfcMsrmnt sends after each
 * save. Load replaces the whole list, while Update adjusts a single node.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;
using System.Linq;

using exnLib;
using HostServices;
using ILVSLib;

using exnMsrmntsBase;
namespace evtaNor {
  public class IfcMsrmntsTree : MsrmntsTree {

    public override Guid NtfctnClientId {
      get {
        return new Guid("{776D09FF-F62B-40D2-8A50-13AD97711B03}"); // static constant
      }
    }
    public BindingList<IfcMsrmntTreeNode> MsrmntsTreeNodes { get; set; }

    public IfcMsrmntsTree(IProjectDomainExt proj)
      : base(proj) {
      // Registration happens at construction, so notifications can arrive at any time; Update
      // reads MsrmntsTreeNodes, which only Load assigns.
      ILVSLib.Notifications.NotificationsManager.AddNotificationClient(this);
    }

    /// <summary>
    /// The wait cursor is restored in finally even when loading fails. Drawings come from the first
    /// table and measurements from the second, in the order the DataItem array lists them.
    /// </summary>
    public override void Load(int groupId, bool clearSheets) {
      Cursor saveCursor = Cursor.Current;
      try {
        Cursor.Current = Cursors.WaitCursor;
        DataSet ds = Proj.Services.LoadData(Guid.Empty, null,
          new DataItem[] { DataItem.DRAWINGSV, DataItem.MSRMNTV },
          new string[] { Proj.ProjGID.ToString(), Proj.ProjGID.ToString() },
          new object[] { new DrawingsLoadParams { OperationMode = new int[] { 3} }, new MsrmntsLoadParams { MsrmntsGroupId = groupId, MsrmntType = new int[] { 200 } } }
          );
        var drawings =
          from drawing in ds.Tables[0].AsEnumerable()
          select new IfcMsrmntTreeNode {
            Id = drawing.Field<Guid>("ObjGID"),
            ParentId = drawing.Field<Guid>("ObjParentGID"),
            Code = "",
            Descr = drawing.Field<string>("DRNGTitle"),
            Pos = drawing.Field<int>("ObjPos"), 
            NodeType = (int)MeasurementTreeNodeTypes.Drawing
          };
        var msrmnts =
          from msrmnt in ds.Tables[1].AsEnumerable()
          select new IfcMsrmntTreeNode(msrmnt);
        MsrmntsTreeNodes =
          new BindingList<IfcMsrmntTreeNode>(drawings.Union(msrmnts).ToList());
      } finally {
        Cursor.Current = saveCursor;
      }
    }

    public void Update(IfcMsrmnt msrmnt) {
      if (msrmnt == null)
        return;
      // Matched by MsrmntIdOriginal, the id as of the last save, so deleted records still match;
      // the query is lazy and runs again on each use.
      IEnumerable<IfcMsrmntTreeNode> msrmntNode =
        MsrmntsTreeNodes.Where(s => s.Id == msrmnt.MsrmntIdOriginal);

      // A single Deleted row removes the node, and a live row updates or adds it. With no single
      // row left and IsDeleteMsrmnt set, the node is removed and its siblings under the same
      // parent are renumbered.
      if (msrmnt.TblMsrmnt.Rows.Count == 1) {
        if (msrmnt.TblMsrmnt.Rows[0].RowState == DataRowState.Deleted)
          MsrmntsTreeNodes.Remove(msrmntNode.FirstOrDefault());
        else if (msrmntNode.Count() > 0)
          msrmntNode.First().UpdateIfcNode(msrmnt, null);
        else {
          IfcMsrmntTreeNode n = new IfcMsrmntTreeNode();
          n.UpdateIfcNode(msrmnt, null);
          MsrmntsTreeNodes.Add(n);
        }
      } else if (msrmnt.IsDeleteMsrmnt && msrmntNode.Count() > 0) {
        Guid parId = msrmntNode.First().ParentId;
        MsrmntsTreeNodes.Remove(msrmntNode.First());
        Renumber(MsrmntsTreeNodes, parId);
      }
    }

    /// <summary>
    /// Returns true for every message, whether handled or not.
    /// </summary>
    public override bool HandleNotification(INotificationMessage message) {
      if (message is MeasurementNotificationMessage) {
        MeasurementNotificationMessage msrmntMessage = message as MeasurementNotificationMessage;

        switch (msrmntMessage.Code) {
          case MeasurementNotificationCode.Change:
            Update(msrmntMessage.Msrmnt as IfcMsrmnt);
            break;
        }
      }
      return true; 
    }


  }
}
