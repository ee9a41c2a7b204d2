// Stand-in for VectorDraw Professional, the CAD system that holds the IFC model:
// a plain object model of the members the module calls, with no drawing.
using System.Collections.Generic;
using System.IO;

namespace VectorDraw.Professional.Constants
{
    public enum LengthUnits
    {
        Millimeters,
        Meters
    }
}

namespace VectorDraw.Professional.vdObjects
{
    using VectorDraw.Professional.vdCollections;

    public class vdObject
    {
        static ulong s_LastHandleId;

        public ulong HandleId { get; } = ++s_LastHandleId;
    }

    public class vdXProperty
    {
        public string Name { get; set; }
        public object PropValue { get; set; }
    }

    public class vdLayout
    {
        public vdEntities Entities { get; } = new vdEntities();
    }

    public class vdDocument
    {
        public vdLayout Model { get; } = new vdLayout();
    }
}

namespace VectorDraw.Professional.vdCollections
{
    using VectorDraw.Professional.vdObjects;

    public class vdEntities : List<vdObject>
    {
    }

    public class vdXProperties : List<vdXProperty>
    {
        public vdXProperty FindName(string name)
        {
            return Find(p => p.Name == name);
        }
    }
}

namespace VectorDraw.Professional.Utilities
{
    public static class vdGlobals
    {
        public static string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }
    }
}
