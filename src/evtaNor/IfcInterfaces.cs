/*
 * Contracts for IFC model content: the objects, their properties, the per-type counts and the
 * model itself. Program reads IfcType and Count from the IIfcObjectType items that GroupByType
 * returns.
 */
using System;
using System.ComponentModel;
using vdIFC;

namespace evtaNor
{
  public interface IIfcObject
  {
    /// <summary>
    /// Id and ParentId place the object in a tree.
    /// </summary>
    ulong Id { get; set; }
    ulong ParentId { get; set; }
    string IfcType { get; }
    string Name { get; }
    /// <summary>
    /// Nullable, so an object can be checked, unchecked or neither (null).
    /// </summary>
    bool? Checked { get; set; }
    bool IsChecked { get; }
    bool IsElement { get; }
    bool IsFilterHidden { get; }
    string IfcGlobalId { get; }
    IIfcObject Clone();
  }

  public interface IIfcObjectProp
  {
    string IfcType { get; }
    string Name { get; }
    IfcObjectPropType Type { get; }
    IfcObjectPropSource PropSource { get; set; }
  }

  public interface IIfcObjectType
  {
    string IfcType { get; }
    int Count { get; }
    int FilteredCount { get; }
    bool IsSelected { get; }
  }

  public interface IIfcModel
  {
    Guid ModelId { get; }
    void Load(vdIFCComponent vdIfcComp);
    /// <summary>
    /// A BindingList, which raises list-changed events for bound controls.
    /// </summary>
    BindingList<IIfcObject> GetIfcTypeTree(string ifcType);
    string GetPropValue(IIfcObject obj, string grpName, string propName);
    bool PropIsCalculated(string propName, string ifcType);
  }
}
