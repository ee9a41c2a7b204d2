/*
 * Plain data holder for a product's IFC global id, type, name, description and vdIFC property
 * group.
 */
using vdIFC;

namespace evtaNor
{
    public class IfcProduct
    {
        public string IFCGlobalId { get; set; }
        public string IFCType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public vdIFCPropertiesGroup PropertiesGroup { get; set; }
    }
}
