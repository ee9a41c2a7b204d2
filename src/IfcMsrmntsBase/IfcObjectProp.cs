/*
 * Describes one property available on an IFC type, named as group dot property, together with its
 * value type, its source and a sort key.
 */
using bririzoLib;
using System;
using System.Collections.Generic;
using ILVSLib;

namespace evtaNor
{
    public class IfcObjectProp: IIfcObjectProp
    {
        /// <summary>
        /// A value is numeric when IsNumber accepts it, or when its trimmed text starts with + or -
        /// and IsNumeric accepts that text. Anything else, including blank text, is a string.
        /// </summary>
        public static IfcObjectPropType GetPropType(object propValue)
        {
            if (propValue.IsNumber()) return IfcObjectPropType.iptNumeric;
            else if(propValue != null && !String.IsNullOrWhiteSpace(propValue.ToString()))
            {
                if(("+-").IndexOf(propValue.ToString().Trim()[0]) >= 0)
                {
                    if (propValue.ToString().Trim().IsNumeric()) return IfcObjectPropType.iptNumeric;
                }
            }
            return IfcObjectPropType.iptString;
        }
        public string IfcType { get; set; }
        public string Name { get; set; }
        public IfcObjectPropType Type { get; set; }
        public IfcObjectPropSource PropSource { get; set; }
        /// <summary>
        /// Non-array names must contain a dot, so "Pset.Width" gives group "Pset" and name "Width";
        /// without a dot, Substring receives length -1 and throws.
        /// </summary>
        public string PropGroup { get { return Type == IfcObjectPropType.iptArray ? String.Empty : this.Name.Substring(0, this.Name.IndexOf(".")); } }
        public string PropName { get { return Type == IfcObjectPropType.iptArray ? this.Name : this.Name.Remove(0, this.Name.IndexOf(".") + 1); } }
        /// <summary>
        /// Prefixes the numeric PropSource to the name so that sorting groups properties by source
        /// first.
        /// </summary>
        public string PropOrder { get { return ((int)this.PropSource).ToString() + this.Name; } }
        public IfcObjectProp(string ifcType, IfcObjectPropType type, IfcObjectPropSource propSource, string name)
        {
            IfcType = ifcType;
            Name = name;
            Type = type;
            PropSource = propSource;
        }
        
    }
}
