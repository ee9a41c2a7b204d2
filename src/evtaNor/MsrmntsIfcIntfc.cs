/*
 * Answers mediator actions for the IFC module by building, caching and handing out two measurement
 * trees and a model, and by copying measurement rows and filtering element lists. The static
 * helpers call the project's MdtrExec with one action and cast the result with as, so a result of
 * another type comes back as null. Both trees are built on first request and rebuilt on Refresh or
 * a domain refresh notification. ClearModel drops all three cached objects. The model exists only
 * after a BuildIfcModel action, so the IfcModel action returns null before that.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using HostServices;
using exnLib;
using exnMediatorLib;
using exnMsrmntsBase;
using Activatar;
using exnProject;
using System.Security;
using ILVSLib.Notifications;
using ILVSLib;

namespace evtaNor
{
  public class MsrmntsIfcIntfc : MsrmntsBaseIntfc
  {
    /// <summary>
    /// Null until first requested, and reset to null by ClearModel, which makes the next request
    /// rebuild.
    /// </summary>
    private IfcMsrmntsTree m_MsrmntIfcTree = null;
    private IfcWBSMsrmntsTree m_WbsMsrmntsIfcTree = null;
    private IIfcModel m_Model = null;

    /// <summary>
    /// Reading this property has side effects: on first read it builds and loads the tree and may
    /// send a refresh notification.
    /// </summary>
    private IfcMsrmntsTree GetMsrmntsIfcTree
    {
      get
      {
        GetDrngMsrmntsTree(false);
        return m_MsrmntIfcTree;
      }
    }

    private IfcWBSMsrmntsTree GetWbsMsrmntsIfcTree
    {
      get { GetWBSMeasurementsTree(false); return m_WbsMsrmntsIfcTree; }
    }

    public static IfcMsrmntsTree MsrmntsIfcTree(IProjectDomainExt proj)
    {
      return proj.MdtrExec(ProjMdtrActions.MeasurementsIfcTree, null, false) as IfcMsrmntsTree;
    }

    /// <summary>
    /// The model id travels as text and is parsed back in GetIfcModelMsrmnts, which builds and
    /// loads a new object on every call without caching it.
    /// </summary>
    public static IfcModelMsrmnts IfcModelMsrmnts(IProjectDomainExt proj, Guid modelId)
    {
      return proj.MdtrExec(ProjMdtrActions.IfcModelMsrmnts, modelId.ToString(), false) as IfcModelMsrmnts;
    }

    public static IfcWBSMsrmntsTree WbsMsrmntsIfcTree(IProjectDomainExt proj)
    {
      return proj.MdtrExec(ProjMdtrActions.WBSMeasurementsIfcTree, null, false) as IfcWBSMsrmntsTree;
    }

    public static IfcModel IfcModel(IProjectDomainExt proj)
    {
      return proj.MdtrExec(ProjMdtrActions.IfcModel, null, false) as IfcModel;
    }

    public MsrmntsIfcIntfc(MediatorBase mediatorBase, IProjectDomainExt proj) : base(mediatorBase, proj)
    {
    }

    /// <summary>
    /// Returns the requested object, or null both for actions that only do work (build, clear,
    /// copy) and for action ids not listed here.
    /// </summary>
    public override object IntfcExec(ProjMdtrActions actionId, object prms)
    {
      switch(actionId)
      {
        case ProjMdtrActions.MeasurementsIfcTree:
        {
            return GetMsrmntsIfcTree;
        }
        case ProjMdtrActions.IfcModel:
        {
            return m_Model;
        }
        case ProjMdtrActions.WBSMeasurementsIfcTree:
        {
            return GetWbsMsrmntsIfcTree;
        }
        case ProjMdtrActions.BuildIfcModel:
        {
            BuildModel(prms);
            break;
        }
        case ProjMdtrActions.IfcModelMsrmnts:
        {
            return GetIfcModelMsrmnts(prms);
        }
        case ProjMdtrActions.ClearIfcModel:
        {
            ClearModel();
            break;
        }
        case ProjMdtrActions.CreateProjectModuleIfc:
        {
            // prms must be a CreateProjectModulePrms; otherwise cpmp is null and reading its Proj
            // throws.
            CreateProjectModulePrms cpmp = prms as CreateProjectModulePrms;
            ProjectModule pm = new ProjectModule(cpmp.Proj, lncModules.Ifc);
            return pm;
        }
        case ProjMdtrActions.CopyIfcMsrmnts:
        {
            CopyMsrmnts(prms as IfcCopyMsrmntsPrms);
            break;
        }
        // Both actions share one filter, and GetElmntsFilter also requires a matching element type
        // and a checked object.
        case ProjMdtrActions.GetVisibleElements:
        case ProjMdtrActions.GetElmntsFilter:
        {
            return GetElmnts(prms as IfcMsrmnt, actionId == ProjMdtrActions.GetElmntsFilter);
        }
      }

      return null;
    }

    /// <summary>
    /// Copies every measurement-version row of the source model to the destination model by
    /// reloading the rows and saving them again as new rows.
    /// </summary>
    private void CopyMsrmnts(IfcCopyMsrmntsPrms prms)
    {
      DataSet ds =  m_Proj.Services.LoadData(Guid.Empty, null, new DataItem[]{ DataItem.MsrmntIfcModelVersions}, 
                                                                               new string[]{ m_Proj.ProjGID.ToString()},
                                                                               new object[] { new IfcModelVersionsLoadParams() { ModelId = prms.SourceModelId} },
                                                                               ObjectUseMode.LockMod, null);

      DataTable dt = ds.Tables[0];
      foreach (DataRow dr in dt.Rows)
      {
        dr[MsrmntIfcFields.IMVIFCMODELGID.ToString()] = prms.DestinationModelId;
        // AcceptChanges puts the row in the Unchanged state, which SetAdded requires. The save
        // then inserts copies with the destination id instead of updating the source rows.
        dr.AcceptChanges();
        dr.SetAdded();
      }

      this.m_Proj.Services.SaveData(Guid.Empty, ds);
    }

    /// <summary>
    /// msrmnt and its Filter must be non-null. A null object list gives an empty result. Otherwise
    /// only elements not hidden by the filter are kept, and with checkedOfType they must also be of
    /// the filter's ElmntsType and have Checked equal to true.
    /// </summary>
    private List<IIfcObject> GetElmnts(IfcMsrmnt msrmnt, bool checkedOfType)
    {
      if (msrmnt.Filter.IfcObjects == null) return new List<IIfcObject>();
      return msrmnt.Filter.IfcObjects.Where(p => p.IsElement && !p.IsFilterHidden
        && (!checkedOfType || (p.IfcType == msrmnt.Filter.ElmntsType && p.Checked == true))).ToList();
    }

    /// <summary>
    /// Nulling the fields is enough, because both tree getters and the model action read these
    /// fields directly.
    /// </summary>
    private void ClearModel()
    {
      m_MsrmntIfcTree = null;
      m_WbsMsrmntsIfcTree = null;
      m_Model = null;
    }
    // Bind the security attribute to the method.
    [SecuritySafeCritical()]
    private void BuildModel(object prms)
    {
      // A prms of any other type leaves the current model unchanged. Otherwise a new model
      // replaces the cached one and is loaded from the given component.
      BuildIfcModelPrms o = prms as BuildIfcModelPrms;
      if (o == null) return;

      m_Model = new IfcModel(m_Proj, o.vdDoc, o.ModelId);
      m_Model.Load(o.vdIfcComp);
    }

    /// <summary>
    /// Builds the tree only when none is cached or reload is set, and announces the refresh only
    /// when the project has notifications enabled.
    /// </summary>
    private void GetDrngMsrmntsTree(bool reload)
    {
      if (m_MsrmntIfcTree == null || reload)
      {
        m_MsrmntIfcTree = new IfcMsrmntsTree(m_Proj);
        m_MsrmntIfcTree.Load(0, false);
        if(m_Proj.EnableNotifications) NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.Refresh, m_Proj.ProjGID, new pncRefreshViewsInfo() { IsIfcMsrmnts = true }));
      }
    }

    private IfcModelMsrmnts GetIfcModelMsrmnts(object prms)
    {
        // prms must render as GUID text; null throws, and any other text fails the Guid parse.
        Guid modelId = new Guid(prms.ToString());
        IfcModelMsrmnts msrmnts = new IfcModelMsrmnts(m_Proj);
        msrmnts.Load(modelId);
        return msrmnts;
    }

    private void GetWBSMeasurementsTree(bool reload)
    {
      if (m_WbsMsrmntsIfcTree == null || reload)
      {
        // The constructor adds each newly built tree as a notification client.
        m_WbsMsrmntsIfcTree = new IfcWBSMsrmntsTree(m_Proj);
        m_WbsMsrmntsIfcTree.Load(0, false);
        if(m_Proj.EnableNotifications) NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.Refresh, m_Proj.ProjGID, new pncRefreshViewsInfo(){ IsIfcWbs = true }));
      }
    }

    /// <summary>
    /// Rebuilds both trees unconditionally, each sending its own refresh notification when enabled.
    /// </summary>
    protected override void Refresh()
    {
      GetDrngMsrmntsTree(true);
      GetWBSMeasurementsTree(true);
    }

    public override bool HandleNotification(INotificationMessage message)
    {
      // Every message goes to the base handler first. A domain Refresh then rebuilds only the WBS
      // tree, while any other domain code is passed to the base handler a second time.
      base.HandleNotification(message);

      if (message is ProjectDomainNotificationMessage)
      {
        ProjectDomainNotificationMessage msg = message as ProjectDomainNotificationMessage;
        switch (msg.Code)
        {
          case ProjectDomainNotificationCode.Refresh:
          {
            GetWBSMeasurementsTree(true);
            break;
          }
          default:
          {
            base.HandleNotification(message);
            break;
          }
        }
      }

      // Returns true for every message, whether or not it was handled.
      return true;
    }
  }
}
