/*
 * Covers project-level behaviour of the measurement module. This includes the WBS tree and its
 * sums, copying values between models and creating the IFC project module, all through the
 * mediator. It also covers rebuilding the trees on a Refresh notification, how
 * NotificationsManager routes messages to clients, and how Expression keeps variables between
 * instances. Each test starts from its own Sample.Start call in the constructor.
 */
using System;
using System.Data;
using System.Linq;
using EvalExp;
using evtaNor;
using Example;
using exnMsrmntsBase;
using exnProject;
using Activatar;
using HostServices;
using ILVSLib;
using ILVSLib.Notifications;
using Xunit;

namespace Tests
{
    public class ProjectTests
    {
        IfcModel m_Model;
        Host.HostProject m_Proj;

        public ProjectTests()
        {
            m_Proj = Sample.Start(out m_Model);
        }

        [Fact]
        public void WbsTree_SumsSavedValuesUnderTheirItem()
        {
            IfcWBSMsrmntsTree tree = MsrmntsIfcIntfc.WbsMsrmntsIfcTree(m_Proj);
            // The sample WBS holds a "Structure" group with the "Concrete walls" item under it.
            IfcWBSMsrmntTreeNode group = tree.WbsMsrmntsTreeNodes.Single(n => n.Descr == "Structure");
            IfcWBSMsrmntTreeNode item = tree.WbsMsrmntsTreeNodes.Single(n => n.Descr == "Concrete walls");
            Assert.Equal((int)WBSMeasurementTreeNodeTypes.Group, group.NodeType);
            Assert.Equal((int)WBSMeasurementTreeNodeTypes.WBS, item.NodeType);
            Assert.Equal(group.Id, item.ParentId);

            IfcMsrmnt msrmnt = Program.WallsMsrmnt(m_Proj, m_Model);
            // Creating the walls measurement puts it under the item as a Measurement node, with
            // the description and expression joined by "/". The item sums its measurements'
            // values, here only 15.
            Assert.Equal(15, item.Value);
            IfcWBSMsrmntTreeNode node = tree.WbsMsrmntsTreeNodes.Single(n => n.ParentId == item.Id);
            Assert.Equal((int)WBSMeasurementTreeNodeTypes.Measurement, node.NodeType);
            Assert.Equal("Measurement.../[BaseQuantities.NetVolume]*2", node.Descr);

            msrmnt.Filter.IfcObjects.Single(o => o.Name == "Wall 2").Checked = false;
            msrmnt.Calculate(null);
            msrmnt.Save();
            // After the recalculated 9 is saved, the item shows 9 and still holds one measurement
            // node, so saving updates the node instead of adding one.
            Assert.Equal(9, item.Value);
            Assert.Single(tree.WbsMsrmntsTreeNodes, n => n.ParentId == item.Id);
        }

        [Fact]
        public void CopyIfcMsrmnts_GivesTheDestinationModelTheSourceValues()
        {
            IfcMsrmnt msrmnt = Program.WallsMsrmnt(m_Proj, m_Model);
            Guid secondModelId = Guid.NewGuid();

            // The copy runs before the second model exists. Once that model is built, loading the
            // measurement against it gives the source model's 15 instead of the 0 a new model
            // gets.
            m_Proj.MdtrExec(ProjMdtrActions.CopyIfcMsrmnts, new IfcCopyMsrmntsPrms { SourceModelId = Program.ModelId, DestinationModelId = secondModelId });

            Program.BuildModel(m_Proj, secondModelId);
            Assert.Equal(15, IfcMsrmnt.Load(Guid.Empty, m_Proj, MsrmntsIfcIntfc.IfcModel(m_Proj), msrmnt.Id).Value);
        }

        [Fact]
        public void CreateProjectModuleIfc_GivesTheProjectsIfcModule()
        {
            // The mediator returns a ProjectModule bound to the same project and marked as the Ifc
            // module.
            ProjectModule module = (ProjectModule)m_Proj.MdtrExec(ProjMdtrActions.CreateProjectModuleIfc, new CreateProjectModulePrms { Proj = m_Proj });
            Assert.Same(m_Proj, module.Proj);
            Assert.Equal(lncModules.Ifc, module.Module);
        }

        [Fact]
        public void Refresh_ReloadsTheTreesFromTheStore()
        {
            IfcMsrmntsTree tree = MsrmntsIfcIntfc.MsrmntsIfcTree(m_Proj);
            IfcWBSMsrmntsTree wbsTree = MsrmntsIfcIntfc.WbsMsrmntsIfcTree(m_Proj);
            Recorder recorder = new Recorder { NtfctnGroupId = m_Proj.ProjGID };
            NotificationsManager.AddNotificationClient(recorder);
            // MsrmntsLoadParams with its MsrmntId left empty matches no stored measurement, so
            // this gives the Msrmnts columns to add a row to.
            DataSet ds = m_Proj.Services.LoadData(Guid.Empty, null, new[] { DataItem.Msrmnts }, new[] { "" }, new object[] { new MsrmntsLoadParams() });
            Guid id = Guid.NewGuid();
            // The six values fill the first six columns in order: project, id, model, owner, WBS
            // item and description. The remaining columns stay empty.
            ds.Tables[0].Rows.Add(m_Proj.ProjGID, id, Program.ModelId, m_Proj.MSRMNTOwnerGID, Program.WbsItemId, "Stored");
            // The row goes into the store without passing through the module, so the trees do not
            // know it. Creating another measurement afterwards does not show it either.
            m_Proj.Services.SaveData(Guid.Empty, ds);
            Program.WallsMsrmnt(m_Proj, m_Model);
            Assert.DoesNotContain(MsrmntsIfcIntfc.MsrmntsIfcTree(m_Proj).MsrmntsTreeNodes, n => n.Id == id);

            // A Refresh for the project makes new tree objects read from the store. These include
            // the stored row, under its WBS item. The item sums to 15, because no value was saved
            // for the stored row.
            NotificationsManager.SendNotification(new ProjectDomainNotificationMessage(m_Proj.ProjGID) { Code = ProjectDomainNotificationCode.Refresh });

            Assert.NotSame(tree, MsrmntsIfcIntfc.MsrmntsIfcTree(m_Proj));
            Assert.Contains(MsrmntsIfcIntfc.MsrmntsIfcTree(m_Proj).MsrmntsTreeNodes, n => n.Id == id);
            Assert.NotSame(wbsTree, MsrmntsIfcIntfc.WbsMsrmntsIfcTree(m_Proj));
            Assert.Contains(MsrmntsIfcIntfc.WbsMsrmntsIfcTree(m_Proj).WbsMsrmntsTreeNodes, n => n.MsrmntId == id && n.ParentId == Program.WbsItemId);
            Assert.Equal(15, MsrmntsIfcIntfc.WbsMsrmntsIfcTree(m_Proj).WbsMsrmntsTreeNodes.Single(n => n.Id == Program.WbsItemId).Value);
            // The refresh also sends a view Refresh whose info flags name the measurements and WBS
            // views.
            var refreshed = recorder.Messages.OfType<ProjectViewNotificationMessage>().Where(m => m.Code == ProjectViewNotificationCode.Refresh)
                .Select(m => (pncRefreshViewsInfo)m.Info).ToList();
            Assert.Contains(refreshed, i => i.IsIfcMsrmnts);
            Assert.Contains(refreshed, i => i.IsIfcWbs);
        }

        [Fact]
        public void NotificationsManager_ReachesTheProjectsClientsAndReplacesOneAddedAgain()
        {
            Recorder first = new Recorder { NtfctnGroupId = m_Proj.ProjGID };
            Recorder again = new Recorder { NtfctnGroupId = m_Proj.ProjGID, NtfctnClientId = first.NtfctnClientId };
            Recorder otherProject = new Recorder { NtfctnGroupId = Guid.NewGuid() };
            NotificationsManager.AddNotificationClient(first);
            // A client added again with the same client id replaces the first, so only the second
            // receives the message. A client of another group gets nothing.
            NotificationsManager.AddNotificationClient(again);
            NotificationsManager.AddNotificationClient(otherProject);

            NotificationsManager.SendNotification(new MeasurementNotificationMessage(m_Proj.ProjGID));

            Assert.Empty(first.Messages);
            Assert.Single(again.Messages);
            Assert.Empty(otherProject.Messages);
        }

        [Fact]
        public void Expression_KeepsVariablesUntilAFreshSetAndReportsErrors()
        {
            // True starts a fresh variable set and false keeps the current one. The second
            // expression therefore sees v1 as 12.5: (12.5+2.5)*2 is 30. The third starts fresh, so
            // v1 is unknown, Eval gives null and Errors is filled.
            Assert.Equal(12.5, new Expression("v1:=12.5", true).Eval());
            Assert.Equal(30.0, new Expression("(v1+2.5)*2", false).Eval());

            Expression unknown = new Expression("v1*2", true);
            Assert.Null(unknown.Eval());
            Assert.NotEmpty(unknown.Errors);
        }
    }
}
