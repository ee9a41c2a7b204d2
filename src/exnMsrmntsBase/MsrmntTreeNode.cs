/*
 * Tree-node data for the measurement trees. ParentId and Pos position a node among its siblings,
 * which MsrmntsTree.Renumber rewrites.
 */
using System;

namespace exnMsrmntsBase
{
    public class MsrmntTreeNodeBase
    {
        public Guid ParentId { get; set; }
        public int Pos { get; set; }
    }

    public class MsrmntTreeNode : MsrmntTreeNodeBase
    {
        public Guid Id { get; set; }
        public Guid OwnerId { get; set; }
        public string Code { get; set; }
        public string Descr { get; set; }
        public int NodeType { get; set; }
    }

    /// <summary>
    /// Node kinds for the drawing-based tree, starting at 0.
    /// </summary>
    public enum MeasurementTreeNodeTypes
    {
        Drawing,
        Measurement
    }

    /// <summary>
    /// Node kinds for the WBS-based tree: Group 0, WBS 1, Measurement 2.
    /// </summary>
    public enum WBSMeasurementTreeNodeTypes
    {
        Group,
        WBS,
        Measurement
    }
}
