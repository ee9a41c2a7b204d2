/*
 * Parameter objects that the host's LoadData takes, one per requested table: measurement and model
 * ids, a group id with a type list for measurements, and operation modes for drawings.
 */
using System;

namespace HostServices
{
    public class MsrmntsLoadParams
    {
        public Guid MsrmntId { get; set; }
        public Guid ModelId { get; set; }
        public int MsrmntsGroupId { get; set; }
        public int[] MsrmntType { get; set; }
    }

    public class IfcModelVersionsLoadParams
    {
        public Guid MsrmntId { get; set; }
        public Guid ModelId { get; set; }
    }

    public class DrawingsLoadParams
    {
        public int[] OperationMode { get; set; }
    }
}
