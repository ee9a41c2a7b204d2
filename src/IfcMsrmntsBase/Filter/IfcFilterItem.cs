/*
 * Describes one filter condition: the property it tests, the operator, the comparison value, and
 * its place in a tree through Id and ParentId.
 */
namespace evtaNor
{
    public class IfcFilterItem
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public int OperatorType { get; set; }
        public int Operator { get; set; }
        public string IfcType { get; set; }
        public string PropertyGroup { get; set; }
        public string PropertyName { get; set; }
        /// <summary>
        /// Joins the three parts with dots, so IfcWall, Pset and Width give "IfcWall.Pset.Width".
        /// </summary>
        public string Name { get { return IfcType + "." + PropertyGroup + "." + PropertyName; } }
        public FilterValueTypes FilterValueType { get; set; }
        public string Value { get; set; }
    }
}
