using System.Collections.Generic;
using FW_GPU_NET;
using OpenTK;
using QuickGraph;

namespace ZalmeVan.Evaluation
{
    /// <summary>Builds the graphs that the shortest-path analyses run on.</summary>
    public static class GraphTools
    {
        /// <summary>
        /// The street network as a graph of FW_GPU_NET: a node per vertex (its UserData the
        /// vertex), in Vertices order, and per street, in Edges order, an edge each way costing
        /// the street's length (their UserData the street).
        /// </summary>
        public static Graph GenerateFWGpuGraph(this UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> network)
        {
            var graph = new Graph();
            var nodes = new Dictionary<Vector2d, Node>();
            foreach (Vector2d vertex in network.Vertices)
            {
                Node node = graph.AddNode();
                node.UserData = vertex;
                nodes.Add(vertex, node);
            }
            foreach (UndirectedEdge<Vector2d> street in network.Edges)
            {
                float length = (float)(street.Target - street.Source).Length;
                graph.AddDirectedEdge(nodes[street.Source], nodes[street.Target], length).UserData = street;
                graph.AddDirectedEdge(nodes[street.Target], nodes[street.Source], length).UserData = street;
            }
            return graph;
        }

        /// <summary>
        /// The inverse (line) graph: a node per street, that is per pair of nodes joined by an edge
        /// in either direction, in the order the streets first appear among the edges; and an edge
        /// each way, costing one step, between every two streets that meet at a node.
        /// </summary>
        public static Graph GenerateInverseDoubleGraph(Graph graph)
        {
            var inverse = new Graph();
            var streetNodes = new Dictionary<KeyValuePair<Node, Node>, Node>();
            var streetsAt = new Dictionary<Node, List<Node>>();
            foreach (Edge edge in graph.Edges)
            {
                var key = edge.Start.ID < edge.End.ID
                    ? new KeyValuePair<Node, Node>(edge.Start, edge.End)
                    : new KeyValuePair<Node, Node>(edge.End, edge.Start);
                if (streetNodes.ContainsKey(key))
                    continue;
                Node street = inverse.AddNode();
                street.UserData = edge.UserData;
                streetNodes.Add(key, street);
                foreach (Node end in new[] { key.Key, key.Value })
                {
                    List<Node> streets;
                    if (!streetsAt.TryGetValue(end, out streets))
                        streetsAt.Add(end, streets = new List<Node>());
                    foreach (Node other in streets)
                    {
                        inverse.AddDirectedEdge(street, other, 1f);
                        inverse.AddDirectedEdge(other, street, 1f);
                    }
                    streets.Add(street);
                }
            }
            return inverse;
        }
    }
}
