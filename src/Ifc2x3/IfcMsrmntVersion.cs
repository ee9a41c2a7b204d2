/*
 * Plain data holder pairing a model id with a numeric value and a short flag.
 */
using System;

namespace evtaNor
{
    public class IfcMsrmntVersion
    {
        public Guid ModelId { get; set; }
        public double Value { get; set; }
        public short Flag { get; set; }
    }
}
