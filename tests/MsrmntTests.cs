/*
 * Exercises IfcMsrmnt, a measurement over the sample model. It covers creating, saving and loading
 * it back through the host's store, its element filter, computing its value from an expression,
 * and cloning and deleting it. It also checks how the measurements tree and the per-model list,
 * taken before the change, follow each step. Load passes the test's project and, unless another
 * model is given, the sample model to IfcMsrmnt.Load with an empty Guid as first argument.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using evtaNor;
using Example;
using HostServices;
using ILVSLib;
using ILVSLib.Notifications;
using Xunit;

namespace Tests
{
    public class MsrmntTests
    {
        IfcModel m_Model;
        Host.HostProject m_Proj;

        public MsrmntTests()
        {
            m_Proj = Sample.Start(out m_Model);
        }

        IfcMsrmnt Load(Guid id, IfcModel model = null)
        {
            return IfcMsrmnt.Load(Guid.Empty, m_Proj, model ?? m_Model, id);
        }

        [Fact]
        public void New_IsSavedAndShownInTheTreeAndTheModelsList()
        {
            IfcMsrmntsTree tree = MsrmntsIfcIntfc.MsrmntsIfcTree(m_Proj);
            IfcModelMsrmnts list = MsrmntsIfcIntfc.IfcModelMsrmnts(m_Proj, Program.ModelId);

            // Without any Save the new measurement can already be loaded. It has the count
            // expression, the description "Measurement..." and a tree node under the model id. So
            // creation stores it and updates the tree and list that already exist.
            IfcMsrmnt msrmnt = new IfcMsrmnt(Guid.Empty, m_Proj, m_Model, Program.ModelId, Guid.Empty);

            Assert.Equal("[Alc_Calculated.Count]", Load(msrmnt.Id).Expression);
            IfcMsrmntTreeNode node = tree.MsrmntsTreeNodes.Single(n => n.Id == msrmnt.Id);
            Assert.Equal("Measurement...", node.Descr);
            Assert.Equal(Program.ModelId, node.ParentId);
            Assert.Contains(list.Msrmnts, r => r.Id == msrmnt.Id);

            // After Save the new description reaches the same node and list row objects taken
            // before the change.
            msrmnt.Descr = "Walls";
            msrmnt.Save();
            Assert.Equal("Walls", node.Descr);
            Assert.Equal("Walls", list.Msrmnts.Single(r => r.Id == msrmnt.Id).Descr);
        }

        [Fact]
        public void ElmntsType_GivesTheTypeTreeAndUncheckedElementsAreSaved()
        {
            // The recorder joins the project's notification group, so it sees what the measurement
            // sends.
            Recorder recorder = new Recorder { NtfctnGroupId = m_Proj.ProjGID };
            NotificationsManager.AddNotificationClient(recorder);
            IfcMsrmnt msrmnt = new IfcMsrmnt(Guid.Empty, m_Proj, m_Model, Program.ModelId, Guid.Empty);

            // Setting the type swaps Filter.IfcObjects for the model's cached IfcWall type tree
            // itself and sends imncIfcTypeUpdated.
            msrmnt.Filter.ElmntsType = "IfcWall";
            Assert.Same(m_Model.GetIfcTypeTree("IfcWall"), msrmnt.Filter.IfcObjects);
            Assert.Contains(recorder.Messages.OfType<IfcMsrmntNotificationMessage>(), m => m.Code == IfcMsrmntNotificationCode.imncIfcTypeUpdated);

            IIfcObject wall1 = msrmnt.Filter.IfcObjects.Single(o => o.Name == "Wall 1");
            wall1.Checked = false;
            msrmnt.Save();
            IfcMsrmnt loaded = Load(msrmnt.Id);
            Assert.Equal("IfcWall", loaded.Filter.ElmntsType);
            Assert.Equal(new[] { wall1.Id }, loaded.Filter.GetUnCheckedIds());

            msrmnt.Filter.IfcObjects.Single(o => o.Name == "Wall 2").Checked = false;
            // SetIsDirty is called before this Save, whereas the first Save followed an ElmntsType
            // change.
            msrmnt.SetIsDirty();
            msrmnt.Save();
            IIfcObject groundFloor = m_Model.IfcModelTree.Single(o => o.Name == "Ground floor");
            // With both ground-floor walls unchecked, the stored unchecked value is the storey's
            // global id rather than the two walls.
            Assert.Equal(groundFloor.IfcGlobalId, Load(msrmnt.Id).Filter.ElmntsUnChecked);

            // IfcDoor has no element in the sample model, yet the type is still saved and loaded
            // back.
            msrmnt.Filter.ElmntsType = "IfcDoor";
            msrmnt.Save();
            Assert.Equal("IfcDoor", Load(msrmnt.Id).Filter.ElmntsType);
        }

        [Fact]
        public void Calculate_SumsCountsAndKeepsTheValuePerModel()
        {
            IfcMsrmnt msrmnt = Program.WallsMsrmnt(m_Proj, m_Model);
            // The walls measurement is NetVolume times 2 over the checked walls. 15 means 7.5 in
            // all. Unchecking Wall 2 gives 9, 4.5 times 2, so Wall 2 holds 3. With Wall 1 at 2.5,
            // Wall 3 holds 2.
            Assert.Equal(15, msrmnt.Value);
            IIfcObject wall2 = msrmnt.Filter.IfcObjects.Single(o => o.Name == "Wall 2");
            wall2.Checked = false;
            Assert.True(msrmnt.Calculate(null));
            Assert.Equal(9, msrmnt.Value);
            wall2.Checked = true;
            msrmnt.Expression = "[Alc_Calculated.Count]";
            Assert.True(msrmnt.Calculate(null));
            Assert.Equal(3, msrmnt.Value);
            // A dangling operator and swapped brackets both make Calculate return false and leave
            // the last value, 3, in place.
            msrmnt.Expression = "[BaseQuantities.NetVolume]*";
            Assert.False(msrmnt.Calculate(null));
            msrmnt.Expression = "2]*[Alc_Calculated.Count";
            Assert.False(msrmnt.Calculate(null));
            Assert.Equal(3, msrmnt.Value);

            // IfcCalc reads Count without its group: 7.5 plus 3 walls gives 10.5. A malformed
            // expression leaves that value as it was.
            IfcCalc calc = new IfcCalc { Expression = "[BaseQuantities.NetVolume]+[Count]" };
            calc.Calc(msrmnt);
            Assert.Equal(10.5, calc.Value);
            calc.Expression = "2]*[Count";
            calc.Calc(msrmnt);
            Assert.Equal(10.5, calc.Value);

            msrmnt.Save();
            Assert.Equal(3, Load(msrmnt.Id).Value);
            // After a model with a new id is built, the same measurement loads with 0. Values are
            // kept per model id, and none was saved for the new one.
            Program.BuildModel(m_Proj, Guid.NewGuid());
            Assert.Equal(0, Load(msrmnt.Id, MsrmntsIfcIntfc.IfcModel(m_Proj)).Value);
        }

        [Fact]
        public void Calculate_ReadsValuesInACommaCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // el-GR writes decimals with a comma and uses the dot to group digits, so "2.5"
                // parsed with this culture would not give 2.5. The expected 15 shows values are
                // read regardless of it. The finally restores the thread's culture for later
                // tests.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("el-GR");
                Assert.Equal(15, Program.WallsMsrmnt(m_Proj, m_Model).Value);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Clone_CopiesToANewIdAndLeavesTheOriginal()
        {
            IfcMsrmntsTree tree = MsrmntsIfcIntfc.MsrmntsIfcTree(m_Proj);
            IfcMsrmnt msrmnt = Program.WallsMsrmnt(m_Proj, m_Model);

            Guid cloneId = msrmnt.Clone();

            Assert.NotEqual(msrmnt.Id, cloneId);
            IfcMsrmnt clone = Load(cloneId);
            // The clone gets a new id and "..." appended to the description. The filter type,
            // expression and value are copied, and the original keeps its description and value.
            Assert.Equal("Measurement......", clone.Descr);
            Assert.Equal("IfcWall", clone.Filter.ElmntsType);
            Assert.Equal(msrmnt.Expression, clone.Expression);
            Assert.Equal(15, clone.Value);
            IfcMsrmnt original = Load(msrmnt.Id);
            Assert.Equal("Measurement...", original.Descr);
            Assert.Equal(15, original.Value);
            Assert.Equal(2, tree.MsrmntsTreeNodes.Count(n => n.Id == msrmnt.Id || n.Id == cloneId));
        }

        [Fact]
        public void Delete_RemovesItFromTheStoreTheTreeAndTheList()
        {
            IfcMsrmntsTree tree = MsrmntsIfcIntfc.MsrmntsIfcTree(m_Proj);
            IfcModelMsrmnts list = MsrmntsIfcIntfc.IfcModelMsrmnts(m_Proj, Program.ModelId);
            IfcMsrmnt msrmnt = Program.WallsMsrmnt(m_Proj, m_Model);

            msrmnt.Delete();

            Assert.DoesNotContain(tree.MsrmntsTreeNodes, n => n.Id == msrmnt.Id);
            Assert.DoesNotContain(list.Msrmnts, r => r.Id == msrmnt.Id);
            // Reading the store directly by the deleted id, both the measurement table and its
            // per-model values come back with no rows.
            DataSet ds = m_Proj.Services.LoadData(Guid.Empty, null, new[] { DataItem.Msrmnts, DataItem.IfcModelVersions },
                new[] { "", "" }, new object[] { new MsrmntsLoadParams { MsrmntId = msrmnt.Id }, new IfcModelVersionsLoadParams { MsrmntId = msrmnt.Id } });
            Assert.Empty(ds.Tables[0].Rows);
            Assert.Empty(ds.Tables[1].Rows);

            IfcMsrmnt ofThisModel = Program.WallsMsrmnt(m_Proj, m_Model);
            // A list for another model id holds none of this model's measurements, and deleting
            // one leaves it empty.
            IfcModelMsrmnts otherModel = MsrmntsIfcIntfc.IfcModelMsrmnts(m_Proj, Guid.NewGuid());
            ofThisModel.Delete();
            Assert.Empty(otherModel.Msrmnts);
        }
    }
}
