// The start: does the host's part. It makes the data server, the project, the mediator and the
// module's interface, gives them a drawing, WBS items and an IFC model built in code, makes a
// measurement of the walls and prints what the module computed.
using System;
using System.ComponentModel;
using System.Data;
using HostServices;
using ILVSLib;
using exnMediatorLib;
using evtaNor;
using Host;
using vdIFC;
using VectorDraw.Professional.vdObjects;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Fixed so that the drawing row added in Start, the model built in BuildModel and the
        /// measurement made in WallsMsrmnt all refer to the same model.
        /// </summary>
        public static readonly Guid ModelId = new Guid("5A3F0C1E-2B7D-4E8A-9C61-0D4B2E7F1A93");
        /// <summary>
        /// Fixed so that the WBS item row saved in Start is the same item that WallsMsrmnt assigns
        /// the wall measurement to.
        /// </summary>
        public static readonly Guid WbsItemId = new Guid("C1D2E3F4-0A1B-4C2D-8E3F-405162738495");

        public static HostProject Start()
        {
            MediatorBase mediator = new MediatorBase();
            HostProject proj = new HostProject(new DataServer(), mediator);
            // The new interface is not kept in a variable, and it has to be created after the
            // mediator and project that it is given. MsrmntsBaseIntfc's constructor, for example,
            // adds the object to the mediator and the notifications manager.
            new MsrmntsIfcIntfc(mediator, proj);

            // The three arrays are parallel, with one entry per item. DRAWINGSV goes with a
            // DrawingsLoadParams whose OperationMode is empty, and MsrmntsDrngWbs goes with null.
            // The code below relies on Tables[0] and Tables[1] coming back in that order.
            DataSet ds = proj.Services.LoadData(Guid.Empty, null, new[] { DataItem.DRAWINGSV, DataItem.MsrmntsDrngWbs },
                new[] { proj.ProjGID.ToString(), proj.ProjGID.ToString() },
                new object[] { new DrawingsLoadParams { OperationMode = new int[0] }, null });
            // The values are given in the column order of the drawings table. ModelId is used as
            // the drawing id so that the model and the measurement match it later.
            ds.Tables[0].Rows.Add(ModelId, Guid.Empty, "Sample.ifc", 1, 3);
            Guid groupId = Guid.NewGuid();
            // A top-level group row: its parent is null, and its type is "G", which
            // ilLIB.IsGroupRow recognises as a group.
            ds.Tables[1].Rows.Add(groupId, null, 1, "Structure", null, "G");
            // An item row under groupId. Its id is WbsItemId, so WallsMsrmnt can attach to it.
            ds.Tables[1].Rows.Add(WbsItemId, groupId, 1, "Concrete walls", "m3", "I");
            // Both tables go back in the same DataSet that LoadData returned.
            proj.Services.SaveData(Guid.Empty, ds);
            return proj;
        }

        /// <summary>
        /// Builds site, building, storeys and products, wraps them in a vdDocument, then asks the
        /// mediator to build the IFC model under modelId.
        /// </summary>
        public static void BuildModel(IProjectDomainExt proj, Guid modelId)
        {
            vdIFCBuilding building = new vdIFCBuilding { Name = "Building A" };
            // The ground floor holds two walls, each with a NetVolume (2.5 and 3.0) and an
            // IsExternal flag, plus a slab with a NetArea of 40.
            building.BuildingStoreys.Add(Storey("Ground floor",
                Product("IfcWall", "Wall 1", "BaseQuantities", "NetVolume", 2.5, "Pset_WallCommon", "IsExternal", true),
                Product("IfcWall", "Wall 2", "BaseQuantities", "NetVolume", 3.0, "Pset_WallCommon", "IsExternal", false),
                Product("IfcSlab", "Slab 1", "BaseQuantities", "NetArea", 40.0)));
            // Wall 3 has only BaseQuantities and no Pset_WallCommon group, so IsExternal is
            // missing for one of the three walls.
            building.BuildingStoreys.Add(Storey("First floor",
                Product("IfcWall", "Wall 3", "BaseQuantities", "NetVolume", 2.0),
                Product("IfcSlab", "Slab 2", "BaseQuantities", "NetArea", 40.0)));
            vdIFCSite site = new vdIFCSite { Name = "Site" };
            site.Buildings.Add(building);

            vdDocument doc = new vdDocument();
            doc.Model.Entities.Add(new vdIFCDocument { IFCFileName = "Sample.ifc", Project = new vdIFCProject { Name = "Sample project", Site = site } });
            vdIFCComponent ifcComp = new vdIFCComponent();
            // Adding the component to a System.ComponentModel.Container gives it a Site.
            new Container().Add(ifcComp);
            proj.MdtrExec(ProjMdtrActions.BuildIfcModel, new BuildIfcModelPrms { vdDoc = doc, vdIfcComp = ifcComp, ModelId = modelId });
        }

        public static IfcMsrmnt WallsMsrmnt(IProjectDomainExt proj, IfcModel model)
        {
            IfcMsrmnt msrmnt = new IfcMsrmnt(Guid.Empty, proj, model, ModelId, Guid.Empty);
            // Restricts the measurement to the three IfcWall products; the two slabs are excluded.
            msrmnt.Filter.ElmntsType = "IfcWall";
            // Properties are referenced as [group.property], using the group and property names
            // that BuildModel gave the products.
            msrmnt.Expression = "[BaseQuantities.NetVolume]*2";
            msrmnt.WbsId = WbsItemId;
            // Calculate runs before Save, so the values computed here are present when the
            // measurement is saved.
            msrmnt.Calculate(null);
            msrmnt.Save();
            return msrmnt;
        }

        static vdIFCBuildingStorey Storey(string name, params vdIFCProduct[] products)
        {
            vdIFCBuildingStorey storey = new vdIFCBuildingStorey { Name = name };
            storey.Products.AddRange(products);
            return storey;
        }

        // props: group, property and value, for each property
        static vdIFCProduct Product(string ifcType, string name, params object[] props)
        {
            vdIFCProduct product = new vdIFCProduct { IFCType = ifcType, Name = name };
            // Consumes props three at a time: group name, property name, value. A length that is
            // not a multiple of three throws IndexOutOfRangeException. Each triple makes its own
            // group, so Wall 1 gets two groups: BaseQuantities and Pset_WallCommon.
            for (int i = 0; i < props.Length; i += 3)
            {
                // The group and property names must be strings, or the cast throws
                // InvalidCastException.
                vdIFCProperties group = new vdIFCProperties { Name = (string)props[i] };
                group.Properties.Add(new vdXProperty { Name = (string)props[i + 1], PropValue = props[i + 2] });
                product.PropertiesGroup.Add(group);
            }
            return product;
        }

        static void Main()
        {
            // The order matters: project data first, then the model that uses ModelId, then the
            // model and trees read back through the interface.
            HostProject proj = Start();
            BuildModel(proj, ModelId);
            IfcModel model = MsrmntsIfcIntfc.IfcModel(proj);
            IfcMsrmntsTree msrmntsTree = MsrmntsIfcIntfc.MsrmntsIfcTree(proj);
            IfcWBSMsrmntsTree wbsTree = MsrmntsIfcIntfc.WbsMsrmntsIfcTree(proj);

            WallsMsrmnt(proj, model);

            Console.WriteLine("Element types:");
            foreach (IIfcObjectType type in model.GroupByType(true))
                Console.WriteLine("  {0} {1}", type.IfcType, type.Count);
            Console.WriteLine("Measurements tree:");
            foreach (IfcMsrmntTreeNode node in msrmntsTree.MsrmntsTreeNodes)
                Console.WriteLine("  {0}{1}", new string(' ', 2 * node.NodeType), node.Descr);
            Console.WriteLine("WBS tree:");
            foreach (IfcWBSMsrmntTreeNode node in wbsTree.WbsMsrmntsTreeNodes)
                Console.WriteLine("  {0}{1}: {2}", new string(' ', 2 * node.NodeType), node.Descr, node.Value);
        }
    }
}
