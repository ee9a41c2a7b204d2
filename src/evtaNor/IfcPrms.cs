/*
 * Parameter objects passed as the untyped prms of MdtrExec. Program.BuildModel fills every
 * BuildIfcModelPrms field for the BuildIfcModel action.
 */
using System;
using VectorDraw.Professional.vdObjects;
using vdIFC;

namespace evtaNor
{
  public class BuildIfcModelPrms
  {
    public vdDocument vdDoc { get; set; }
    public vdIFCComponent vdIfcComp { get; set; }
    public Guid ModelId { get; set; }
  }

  public class IfcCopyMsrmntsPrms
  {
    /// <summary>
    /// The copy needs both ids, the source and the destination model.
    /// </summary>
    public Guid SourceModelId { get; set; }
    public Guid DestinationModelId { get; set; }
  }
}
