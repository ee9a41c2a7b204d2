// Stand-in for vdIFC, VectorDraw's IFC object model: the project, its site, buildings,
// storeys and products with their property groups, built in code; it reads no IFC file.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdObjects;

namespace vdIFC
{
    public interface IIFCGlobalId
    {
        string IFCGlobalId { get; }
        vdIFCPropertiesGroup PropertiesGroup { get; }
        bool Visible { get; set; }
    }

    public class vdIFCObject : vdObject, IIFCGlobalId
    {
        /// <summary>
        /// IFC files carry 22-character compressed GlobalIds; this stub gives each object a fresh
        /// Guid in its 36-character text form instead.
        /// </summary>
        public string IFCGlobalId { get; set; } = Guid.NewGuid().ToString();
        public string Name { get; set; }
        public string Description { get; set; }
        public vdIFCPropertiesGroup PropertiesGroup { get; } = new vdIFCPropertiesGroup();
        public bool Visible { get; set; } = true;
    }

    public class vdIFCProduct : vdIFCObject
    {
        public string IFCType { get; set; }
        public vdIFCProducts Connections { get; } = new vdIFCProducts();
    }

    public class vdIFCProducts : List<vdIFCProduct>
    {
    }

    public class vdIFCBuildingStorey : vdIFCObject
    {
        public vdIFCProducts Products { get; } = new vdIFCProducts();
    }

    public class vdIFCBuilding : vdIFCObject
    {
        public List<vdIFCBuildingStorey> BuildingStoreys { get; } = new List<vdIFCBuildingStorey>();
    }

    public class vdIFCSite : vdIFCObject
    {
        public List<vdIFCBuilding> Buildings { get; } = new List<vdIFCBuilding>();
        public vdIFCProducts Products { get; } = new vdIFCProducts();
    }

    public class vdIFCProject : vdIFCObject
    {
        public vdIFCSite Site { get; set; }
    }

    public class vdIFCDocument : vdObject
    {
        public vdIFCProject Project { get; set; }
        public string IFCFileName { get; set; }
        public LengthUnits LUnits { get; set; }
    }

    public class vdIFCProperties
    {
        public string Name { get; set; }
        public vdXProperties Properties { get; } = new vdXProperties();
    }

    public class vdIFCPropertiesGroup : List<vdIFCProperties>
    {
        public vdIFCProperties FindName(string name)
        {
            return Find(p => p.Name == name);
        }
    }

    public class vdIFCComponent : Component
    {
    }
}
