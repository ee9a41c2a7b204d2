/*
 * Enums describing IFC properties and measurement field names. Values are implicit ordinals
 * starting at 0, except for two aliases.
 */
namespace evtaNor
{
  public enum IfcObjectPropType
  {
    iptString,
    iptNumeric,
    iptArray,
    ListOfValues,
    ListOfValuesNumerOrGroup,
    /// <summary>
    /// These aliases share values: ListOfValuesNumber equals iptNumeric (1) and Group equals
    /// iptArray (2). A switch cannot list both names of a pair, and ToString may return either
    /// name.
    /// </summary>
    ListOfValuesNumber = iptNumeric,
    Group = iptArray
  }

  public enum IfcObjectPropSource
  {
    Object,
    Calculated
  }

  /// <summary>
  /// Ordinals run from 0 in this order, so inserting a member shifts every later value.
  /// </summary>
  public enum MsrmntIfcFields
  {
    MSRMNTIFCPROJGID,
    MSRMNTIFCGID,
    MSRMNTIFCMODELGID,
    MSRMNTIFCOWNERGID,
    MSRMNTIFCWBSGID,
    MSRMNTIFCDESCR,
    MSRMNTIFCELMNTSTYPE,
    MSRMNTIFCSHEETSFILTER,
    MSRMNTIFCELMNTSUNCHECKED,
    MSRMNTIFCVISIBLEPROPS,
    MSRMNTIFCELMNTLAYOUT,
    MSRMNTIFCEXPRESSION,
    IMVIFCPROJGID,
    IMVIFCIFCMSRMNTGID,
    IMVIFCMODELGID,
    IMVIFCVALUE,
    IMVIFCFLAG,
    miProjGuid,
    miMsrmntGuid,
    miDocGuid,
    miDescr,
    miFilterElmntsType,
    miFilterActiveStr,
    miOwnerGuid,
    miVisibleProps,
    miElmntsLayout
  }
}
