using System.Collections.Generic;
using OpenTK;
using QuickGraph;

namespace ZalmeVan.Optimization
{
    /// <summary>
    /// A street network as a tree of absolute-angle instructions, grown from its initial edge
    /// (TreeGenerator builds it, StreetPatternAbsoluteAngle grows it back).
    /// </summary>
    public class InstructionTreePisaAbs
    {
        private readonly List<InstructionNodeAbsolute> nodes = new List<InstructionNodeAbsolute>();

        public UndirectedEdge<Vector2d> InitalEdge { get; set; }

        public IEnumerable<InstructionNodeAbsolute> Nodes => nodes;

        public void AddNode(InstructionNodeAbsolute node)
        {
            nodes.Add(node);
        }
    }
}
