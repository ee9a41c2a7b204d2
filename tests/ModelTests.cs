/*
 * Checks the IFC model built for the sample project. It covers the tree of project, site,
 * building, storeys, per-storey type nodes and elements, and the views grouped by type. It also
 * covers property lists and values, checking and hiding elements, the property grid, and the
 * filter operators. xUnit makes a new instance of the class for each test, so the constructor runs
 * Sample.Start again before every test. Tests that clear or rebuild the model through the mediator
 * therefore start from the same sample as the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;
using evtaNor;
using ILVSLib;
using vdIFC;
using VectorDraw.Professional.vdObjects;
using Xunit;

namespace Tests
{
    public class ModelTests
    {
        IfcModel m_Model;
        Host.HostProject m_Proj;

        public ModelTests()
        {
            m_Proj = Sample.Start(out m_Model);
        }

        /// <summary>
        /// Single throws when no object, or more than one, carries the name, so every lookup relies
        /// on names such as "Wall 1" being unique in IfcModelTree.
        /// </summary>
        IIfcObject Node(string name)
        {
            return m_Model.IfcModelTree.Single(o => o.Name == name);
        }

        [Fact]
        public void BuildIfcModel_MakesTheTree_ClearIfcModelDropsIt()
        {
            // The project is the one object with ParentId 0, and RootId is expected to be its id.
            IIfcObject project = m_Model.IfcModelTree.Single(o => o.ParentId == 0);
            Assert.Equal(m_Model.RootId, project.Id);
            Assert.Equal("Sample project", project.Name);
            Assert.Equal(Node("Site").Id, Node("Building A").ParentId);
            Assert.Equal(project.Id, Node("Site").ParentId);
            List<IIfcObject> storeys = m_Model.IfcModelTree.Where(o => o.ParentId == Node("Building A").Id).ToList();
            Assert.Equal(new[] { "First floor", "Ground floor" }, storeys.Select(s => s.Name).OrderBy(n => n));

            // Type nodes sit between a storey and its elements. Four exist, each under a storey,
            // and no two share both parent and name. So each storey holds at most one node per IFC
            // type, and each element hangs under the node named after its own IfcType.
            List<IIfcObject> typeNodes = m_Model.IfcModelTree.Where(o => o.IfcType == IfcModel.IfcTypeDef).ToList();
            Assert.Equal(4, typeNodes.Count);
            Assert.All(typeNodes, t => Assert.Contains(storeys, s => s.Id == t.ParentId));
            Assert.Equal(4, typeNodes.Select(t => t.ParentId + t.Name).Distinct().Count());
            IIfcObject groundWalls = typeNodes.Single(t => t.ParentId == Node("Ground floor").Id && t.Name == "IfcWall");
            Assert.Equal(groundWalls.Id, Node("Wall 1").ParentId);
            Assert.Equal(groundWalls.Id, Node("Wall 2").ParentId);
            Assert.All(m_Model.IfcModelTree.Where(o => o.IsElement),
                e => Assert.Contains(typeNodes, t => t.Id == e.ParentId && t.Name == e.IfcType));

            // Clearing through the mediator leaves the project with no model. Building again from
            // an empty vdDocument gives a model whose tree is empty rather than null.
            m_Proj.MdtrExec(ProjMdtrActions.ClearIfcModel, null);
            Assert.Null(MsrmntsIfcIntfc.IfcModel(m_Proj));

            m_Proj.MdtrExec(ProjMdtrActions.BuildIfcModel, new BuildIfcModelPrms { vdDoc = new vdDocument(), ModelId = Guid.NewGuid() });
            Assert.Empty(MsrmntsIfcIntfc.IfcModel(m_Proj).IfcModelTree);
        }

        [Fact]
        public void Views_GroupByTypeAndTypeTrees()
        {
            // With true only element types are counted. With false every type is counted, sorted
            // by name. The counts add to 14, the whole tree: 5 non-element nodes, 4 type nodes and
            // 5 elements.
            Assert.Equal(new[] { "IfcSlab 2", "IfcWall 3" }, m_Model.GroupByType(true).Select(t => t.IfcType + " " + t.Count));
            Assert.Equal(new[] { "IfcBuilding 1", "IfcBuildingStorey 2", "IfcProject 1", "IfcSite 1", "IfcSlab 2", "IfcTypeDef 4", "IfcWall 3" },
                m_Model.GroupByType(false).Select(t => t.IfcType + " " + t.Count));

            // The type tree drops the type nodes and keeps the path nodes: 5 non-element nodes
            // plus 3 walls gives 8. Each wall is reparented to its storey, its grandparent in the
            // full tree. A second call returns the very same list, so the tree is cached per type.
            var wallTree = m_Model.GetIfcTypeTree("IfcWall");
            Assert.Equal(8, wallTree.Count);
            Assert.DoesNotContain(wallTree, o => o.IfcType == IfcModel.IfcTypeDef);
            foreach (string name in new[] { "Wall 1", "Wall 2", "Wall 3" })
                Assert.Equal(m_Model.IfcModelTree.Single(o => o.Id == Node(name).ParentId).ParentId, wallTree.Single(o => o.Name == name).ParentId);
            Assert.Same(wallTree, m_Model.GetIfcTypeTree("IfcWall"));

            var slabTree = m_Model.GetIfcElementTypeTree("IfcSlab");
            // 11 equals the five non-element nodes, the four type nodes and the two slabs, while
            // no wall is kept.
            Assert.Equal(11, slabTree.Count);
            Assert.DoesNotContain(slabTree, o => o.IfcType == "IfcWall");

            var nonElements = m_Model.IfcNonElementsTree;
            Assert.Equal(new[] { "Building A", "First floor", "Ground floor", "Sample project", "Site" }, nonElements.Select(o => o.Name));
            // None of these five compares equal to an object of IfcModelTree, so the view holds
            // its own objects.
            Assert.DoesNotContain(nonElements, o => m_Model.IfcModelTree.Contains(o));
        }

        [Fact]
        public void TypeProps_NumericCalculatedAndValues()
        {
            // Groups are listed by name alone and properties as group.name with their type. The
            // numeric list adds the Alc_Calculated group with Count, keeps NetVolume, and keeps
            // the Pset_WallCommon group but drops its string IsExternal.
            Assert.Equal(new[] { "BaseQuantities", "BaseQuantities.NetVolume:iptNumeric", "Pset_WallCommon", "Pset_WallCommon.IsExternal:iptString" },
                m_Model.GetTypeProps("IfcWall").Select(p => p.Type == IfcObjectPropType.Group ? p.Name : p.Name + ":" + p.Type).OrderBy(n => n));
            Assert.Equal(new[] { "Alc_Calculated", "Alc_Calculated.Count", "BaseQuantities", "BaseQuantities.NetVolume", "Pset_WallCommon" },
                m_Model.GetNumericTypeProps("IfcWall").Select(p => p.Name).OrderBy(n => n));

            // GetProp splits the dotted name at the dot into PropGroup and PropName.
            IfcObjectProp prop = (IfcObjectProp)m_Model.GetProp("IfcWall", "BaseQuantities.NetVolume");
            Assert.Equal("BaseQuantities", prop.PropGroup);
            Assert.Equal("NetVolume", prop.PropName);

            Assert.True(m_Model.PropIsCalculated("Alc_Calculated.Count", "IfcWall"));
            Assert.True(m_Model.PropIsCalculated("BaseQuantities", "IfcWall"));
            Assert.False(m_Model.PropIsCalculated("Pset_WallCommon.IsExternal", "IfcWall"));

            Assert.Equal("2.5", m_Model.GetPropValue(Node("Wall 1"), "BaseQuantities", "NetVolume"));
            // Wall 1's NetVolume comes back as the text "2.5", and Wall 3's IsExternal as an empty
            // string.
            Assert.Equal(String.Empty, m_Model.GetPropValue(Node("Wall 3"), "Pset_WallCommon", "IsExternal"));
        }

        [Fact]
        public void GetPropType_SignedTextIsNumericEmptyIsText()
        {
            // A leading sign and a decimal point still count as numeric. Empty or blank text, a
            // sign with letters, and a bool all count as strings.
            Assert.Equal(IfcObjectPropType.iptNumeric, IfcObjectProp.GetPropType("-4"));
            Assert.Equal(IfcObjectPropType.iptNumeric, IfcObjectProp.GetPropType("12.5"));
            Assert.Equal(IfcObjectPropType.iptNumeric, IfcObjectProp.GetPropType(40));
            Assert.Equal(IfcObjectPropType.iptString, IfcObjectProp.GetPropType(""));
            Assert.Equal(IfcObjectPropType.iptString, IfcObjectProp.GetPropType("   "));
            Assert.Equal(IfcObjectPropType.iptString, IfcObjectProp.GetPropType("-x"));
            Assert.Equal(IfcObjectPropType.iptString, IfcObjectProp.GetPropType(true));
        }

        [Fact]
        public void CheckingAndHiding_SetVisibleAndApplyFilterMarksPartlyChecked()
        {
            IfcObject wall = (IfcObject)Node("Wall 1");
            int redraws = 0;
            wall.OnNeedRedraw += () => redraws++;
            // Four assignments give the expected four redraws. The last one sets Checked to true
            // while it is already true, and it still adds one. IsFilterHidden wins over Checked,
            // so the element stays invisible after being checked again.
            wall.Checked = false;
            Assert.False(wall.IfcObj.Visible);
            wall.Checked = true;
            Assert.True(wall.IfcObj.Visible);
            wall.IsFilterHidden = true;
            Assert.False(wall.IfcObj.Visible);
            wall.Checked = true;
            Assert.False(wall.IfcObj.Visible);
            Assert.Equal(4, redraws);

            // Only Wall 1, Wall 2, Slab 1 and Slab 2 are checked by the filter. Ground floor, all
            // of whose elements are in that list, reads true. Wall 3 and its type node read false.
            // First floor and every node above it mix checked and unchecked elements and read
            // null.
            m_Model.ApplyFilter(null, new[] { "Wall 1", "Wall 2", "Slab 1", "Slab 2" }.Select(n => Node(n).Id).ToList());
            Func<IIfcObject, bool?> typeNodeChecked = e => m_Model.IfcModelTree.Single(o => o.Id == e.ParentId).Checked;
            Assert.True(Node("Ground floor").Checked);
            Assert.True(typeNodeChecked(Node("Wall 1")));
            Assert.True(typeNodeChecked(Node("Slab 2")));
            Assert.False(Node("Wall 3").Checked);
            Assert.False(typeNodeChecked(Node("Wall 3")));
            foreach (string name in new[] { "First floor", "Building A", "Site", "Sample project" })
                Assert.Null(Node(name).Checked);
        }

        [Fact]
        public void GetPropsEx_AddsACategoryPerGroupAndTypedReadOnlyRows()
        {
            IIFCGlobalId wall = ((IfcObject)Node("Wall 1")).IfcObj;
            // A third property group with no name is added to Wall 1, holding Layers with the text
            // "3".
            wall.PropertiesGroup.Add(new vdIFCProperties { Properties = { new vdXProperty { Name = "Layers", PropValue = "3" } } });
            PropertyGridControl grid = new PropertyGridControl();

            IfcUtils.GetPropsEx(grid, wall);

            // The grid's first row is hidden. Each property group becomes one CategoryRow, with
            // the unnamed group captioned "Misc_3".
            Assert.False(grid.Rows[0].Visible);
            List<CategoryRow> groups = grid.Rows.OfType<CategoryRow>().ToList();
            Assert.Equal(new[] { "BaseQuantities", "Pset_WallCommon", "Misc_3" }, groups.Select(g => g.Properties.Caption));
            List<BaseRow> rows = groups.Select(g => g.ChildRows.Single()).ToList();
            Assert.Equal(new[] { "NetVolume", "IsExternal", "Layers" }, rows.Select(r => r.Properties.Caption));
            // Each row's Tag holds the value converted to its type, so the text "3" becomes the
            // int 3. IsExternal's bool value is filed under strVal, and no row allows editing.
            Assert.Equal(new object[] { 2.5, true, 3 }, rows.Select(r => r.Tag));
            Assert.Equal(new[] { "doubleVal", "strVal", "intVal" }, rows.Select(r => r.Properties.FieldName));
            Assert.All(rows, r => Assert.False(r.Properties.AllowEdit));
        }

        [Fact]
        public void FilterOperators_ByValueType()
        {
            // String and numeric operators share ids 1 to 4 and then differ: 101 to 104 for
            // strings, 202 to 205 for numbers. With fvNone the list has 12 entries, which equals 4
            // shared plus 4 and 4.
            Assert.Equal(new[] { 1, 2, 3, 4, 101, 102, 103, 104 },
                FilterOperators.GetOperators<FilterLineOprtrs>(FilterValueTypes.fvString).Select(o => o.Id));
            Assert.Equal(new[] { 1, 2, 3, 4, 202, 203, 204, 205 },
                FilterOperators.GetOperators<FilterLineOprtrs>(FilterValueTypes.fvNumeric).Select(o => o.Id));
            Assert.Equal(12, FilterOperators.GetOperators<FilterLineOprtrs>(FilterValueTypes.fvNone).Count);
            // Index 4 is the first of the string-only operators, id 101.
            Assert.Equal("floBeginsWith", FilterOperators.GetOperators<FilterLineOprtrs>(FilterValueTypes.fvString)[4].Name);
            Assert.Equal(FilterValueTypes.fvString, FilterOperators.GetFilterOpType(typeof(string)));
            Assert.Equal(FilterValueTypes.fvNumeric, FilterOperators.GetFilterOpType(typeof(double)));
        }
    }
}
