/*
 * Builds a flat, bindable list of WBS tree nodes from one data load, then keeps their summed
 * values current as measurements change. Load makes one node per row of the first table and one
 * per row of the second table that has a WBS id, then adds each of those second-table nodes' Value
 * into the node whose Id equals its ParentId. Update, driven by HandleNotification, removes a
 * measurement's old nodes and subtracts their values from the parents. Unless the measurement is
 * deleted, it then adds the new value to the parent and appends a fresh node. The constructor
 * registers the instance with NotificationsManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using ILVSLib;
using ILVSLib.Notifications;
using HostServices;
using exnLib;
using exnMsrmntsBase;

namespace evtaNor
{
  public class IfcWBSMsrmntsTree : MsrmntsTree
  {
    /// <summary>
    /// Rebuilt from the same literal on every read, so all instances report one identical client
    /// id.
    /// </summary>
    public override Guid NtfctnClientId { get { return new Guid("{7DBF450B-3353-4A15-AA37-AA0AF1755C7C}"); } }
      
    /// <summary>
    /// Stays null until Load runs, and SetWBSSums, Update and Renumber all read this same list.
    /// </summary>
    public BindingList<IfcWBSMsrmntTreeNode> WbsMsrmntsTreeNodes { get; set; }

    public IfcWBSMsrmntsTree(IProjectDomainExt proj) : base(proj)
    {
      NotificationsManager.AddNotificationClient(this);
    }

    /// <summary>
    /// Loads three data items in one call, each keyed by the project GID, and restores the previous
    /// cursor in the finally block even when loading throws.
    /// </summary>
    public override void Load(int groupId, bool clearSheets)
    {
      Cursor cursor = Cursor.Current;
      try
      {
        Cursor.Current = Cursors.WaitCursor;

        DataItem[] itms = new DataItem[] { DataItem.MsrmntsDrngWbs, DataItem.MsrmntsIfcWbs, DataItem.MsrmntIfcModelVersions };
        string[] gids = { Proj.ProjGID.ToString(), Proj.ProjGID.ToString(), Proj.ProjGID.ToString() };
        IIfcModel model = Proj.MdtrExec(ProjMdtrActions.IfcModel, null) as IIfcModel;
        // Parameters line up with itms by position, so only the third item gets load parameters,
        // and Guid.Empty is used when the mediator returns no model.
        object[] prms = new object[] { null, null, new IfcModelVersionsLoadParams { ModelId = model == null ? Guid.Empty : model.ModelId } };
        DataSet dsMsrmts = Proj.Services.LoadData(Guid.Empty, null, itms, gids, prms, ObjectUseMode.LockMod, null);
        // The final false creates no constraints, so value rows whose measurement id has no
        // matching row don't make Add throw.
        dsMsrmts.Relations.Add("IfcMsrmntValues", dsMsrmts.Tables[1].Columns["IfcMsrmntId"], dsMsrmts.Tables[2].Columns[MsrmntIfcFields.IMVIFCIFCMSRMNTGID.ToString()], false);

        IEnumerable<IfcWBSMsrmntTreeNode> drngMsrmntsTreeNodes = from w in dsMsrmts.Tables[0].AsEnumerable() select new IfcWBSMsrmntTreeNode(w, true);

        // Rows with an empty WBS id are dropped here, so they never appear in the list or in any
        // sum.
        IEnumerable<IfcWBSMsrmntTreeNode> ifcMsrmntsTreeNodes = from msrmnt in dsMsrmts.Tables[1].AsEnumerable().Where(msrmnt => msrmnt.Field<Guid>("IfcMsrmntWBSId") != Guid.Empty)
                                                                    select new IfcWBSMsrmntTreeNode(msrmnt, false);

        // Union drops nodes its equality check treats as duplicates, and the result is copied into
        // the bindable list.
        WbsMsrmntsTreeNodes = new BindingList<IfcWBSMsrmntTreeNode>(drngMsrmntsTreeNodes.Union(ifcMsrmntsTreeNodes).ToList());

        // The deferred query runs again, creating new node objects; only their ParentId and Value
        // are read, while the parents updated are the instances already in the list.
        SetWBSSums(ifcMsrmntsTreeNodes);
      }
      finally
      {
        Cursor.Current = cursor;
      }
    }

    /// <summary>
    /// Adds each child's value to its direct parent only, so a grandparent is not changed; for
    /// example, a parent loaded with 10 and children worth 3 and 4 ends at 17.
    /// </summary>
    private void SetWBSSums(IEnumerable<IfcWBSMsrmntTreeNode> wbsMsrmnts)
    {
      foreach (IfcWBSMsrmntTreeNode wbsMsrmnt in wbsMsrmnts)
      {
        IfcWBSMsrmntTreeNode parent;
        // Each lookup scans the whole list, and a child whose ParentId matches no node is skipped.
        parent = WbsMsrmntsTreeNodes.Where(s => s.Id == wbsMsrmnt.ParentId).FirstOrDefault();
        if (parent != null) parent.Value = parent.Value + wbsMsrmnt.Value;
      }
    }

    /// <summary>
    /// Does nothing for a null measurement, and the END status is sent in the finally block, so it
    /// follows START even when an error occurs.
    /// </summary>
    public void Update(IfcMsrmnt msrmnt)
    {
      if (msrmnt == null) return;

      try
      {
        NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.SendStatus, Proj.ProjGID, "START"));

        // Matching on MsrmntIdOriginal still finds the old nodes after a measurement's id has
        // changed.
        IEnumerable<IfcWBSMsrmntTreeNode> ifcMsrmntTreeNodes = WbsMsrmntsTreeNodes.Where(s => s.MsrmntId == msrmnt.MsrmntIdOriginal);
        // Copied first because the loop removes items from the list it would otherwise be
        // enumerating, which would throw.
        List<IfcWBSMsrmntTreeNode> temp = new List<IfcWBSMsrmntTreeNode>(ifcMsrmntTreeNodes);

        foreach (var rtn in temp)
        {
          IfcWBSMsrmntTreeNode parent;
          parent = WbsMsrmntsTreeNodes.Where(s => s.Id == rtn.ParentId).FirstOrDefault();
          // Undoes the amount added at load or by an earlier update; for example, a parent of 17
          // loses an old child of 4 and drops to 13.
          if (parent != null) parent.Value = parent.Value - rtn.Value;

          // The parent id is saved before Remove so Renumber gets the sibling group of the removed
          // node.
          Guid parentId = rtn.ParentId;
          WbsMsrmntsTreeNodes.Remove(rtn);
          Renumber(WbsMsrmntsTreeNodes, parentId);
        }

        // A deleted measurement is only removed. Otherwise its value goes to the node whose Id
        // equals its WbsId, and if no such node exists, nothing is re-added.
        if (!msrmnt.IsDeleteMsrmnt)
        {
          IfcWBSMsrmntTreeNode parent;
          parent = WbsMsrmntsTreeNodes.Where(s => s.Id == msrmnt.WbsId).FirstOrDefault();
          if (parent != null)
          {
            parent.Value = parent.Value + msrmnt.Value;

            IfcWBSMsrmntTreeNode rtn = new IfcWBSMsrmntTreeNode();
            // The new node takes its fields from the measurement rather than from a data row.
            rtn.UpdateNode(msrmnt, null);
            WbsMsrmntsTreeNodes.Add(rtn);
          }
        }
      }
      finally
      {
        NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.SendStatus, Proj.ProjGID, "END"));
      }
    }
  
    /// <summary>
    /// Only Change messages are acted on. Because of the as cast, a measurement that is not an
    /// IfcMsrmnt arrives as null and Update returns at once. The method returns true for every
    /// message.
    /// </summary>
    public override bool HandleNotification(INotificationMessage message)
    {
      if (message is MeasurementNotificationMessage)
      {
        MeasurementNotificationMessage msg = message as MeasurementNotificationMessage;
        switch (msg.Code)
        {
          case MeasurementNotificationCode.Change:
            {
              Update(msg.Msrmnt as IfcMsrmnt);
              break;
            }
        }
      }

      return true;
    }
  }
}
