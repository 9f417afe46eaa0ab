/*
 * Builds a street network as an undirected graph of 2D points from a tree of instructions, each
 * giving a length and an angle. GrowStreetPattern first lays the tree out breadth-first from the
 * origin. It can then split crossing edges at new junction vertices, and after that merge vertices
 * that lie within SnappingDistance of each other. The junction and snapping passes are public
 * static and edit the graph in place, so they can run on any graph of this type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalmeVan.Geometry;
using OpenTK;
using QuickGraph;

namespace ZalmeVan.Optimization
{
    public class StreetPatternAbsoluteAngle
    {
        /// <summary>
        /// Points 0.1 or nearer apart count as one. DoSnap compares squared lengths, so no square
        /// root is taken.
        /// </summary>
        private const double SnappingDistance = 0.1;

        public UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> GrowStreetPattern(
           InstructionTreePisaAbs instructionTree, bool addJunctions = true, bool snapping = true)
        {
            var graph = Growing(instructionTree);
            // Junctions are added before snapping so that a crossing point landing near an
            // existing vertex can be merged with it afterwards.
            if (addJunctions) AddJunctions(graph);
            if (snapping) Snapping(graph);
            return graph;
        }


        private UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> Growing(
            InstructionTreePisaAbs instructionTree)
        {
            var graph = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>(false);

            // Prepare

            InstructionNodeAbsolute initialNode = null;

            foreach (var node in instructionTree.Nodes)
            {
                // Closed flags live on the nodes themselves, so they are cleared here in case an
                // earlier run on the same tree left them set.
                node.Closed = false;

                if (node.Index == 0) initialNode = node;
            }
            if (initialNode == null)
                throw new ArgumentException("instructionTree does not contain a node with index 0");



            // Groups each node under its parent's index, so the breadth-first pass finds children
            // without scanning the whole tree.
            var childrenMap =
                new Dictionary<long, List<InstructionNodeAbsolute>>(instructionTree.Nodes.Count());

            foreach (var node in instructionTree.Nodes)
            {
                if (!childrenMap.ContainsKey(node.Parent.Index))
                    childrenMap[node.Parent.Index] = new List<InstructionNodeAbsolute>();

                childrenMap[node.Parent.Index].Add(node);
            }

            //Init Queue
            var queue = new Queue<InstructionNodeAbsolute>();
            var map = new Dictionary<long, Tuple<double, Vector2d>>(instructionTree.Nodes.Count());

            map[initialNode.Index] = new Tuple<double, Vector2d>(initialNode.Angle, instructionTree.InitalEdge.Source);
            // The root edge starts at the origin and its angle is absolute, in degrees. For
            // example, angle 90 and length 10 give the point (0, 10), up to rounding.
            double newAngle = initialNode.Angle % 360;
            double angle = newAngle / 180d * Math.PI;
            Vector2d dir = new Vector2d(Math.Cos(angle), Math.Sin(angle));
            Vector2d newPoint = new Vector2d(0.0f, 0.0f) + dir * initialNode.Length;
            graph.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(new Vector2d(0.0, 0.0), newPoint));
            map[initialNode.Index] = new Tuple<double, Vector2d>(newAngle, newPoint);
            initialNode.Closed = true;
            foreach (var childNode in childrenMap[initialNode.Index])
            {
                queue.Enqueue(childNode);
            }

            while (queue.Count > 0)
            {
                var currentNode = queue.Dequeue();

                if (currentNode.Closed == false)
                {
                    if (map.ContainsKey(currentNode.Parent.Index))
                    {
                        Tuple<double, Vector2d> parentMap = map[currentNode.Parent.Index];

                        // Child angles are measured from the reversed parent direction. With the
                        // parent at 90 degrees, a child angle of 180 gives (360 - 90 + 180) % 360
                        // = 90, so the street goes straight on, while a child angle of 90 gives 0,
                        // a right-angle turn.
                        double newAngles = (360 + (parentMap.Item1 - 180) + currentNode.Angle) % 360;
                        double angles = newAngles / 180d * Math.PI;
                        Vector2d dirc = new Vector2d(Math.Cos(angles), Math.Sin(angles));
                        // Each child edge starts at its parent's end point, which map stores along
                        // with the parent's absolute angle.
                        Vector2d newPoints = parentMap.Item2 + dirc * currentNode.Length;
                        graph.AddVerticesAndEdge(new UndirectedEdge<Vector2d>(parentMap.Item2, newPoints));
                        map[currentNode.Index] = new Tuple<double, Vector2d>(newAngles, newPoints);
                        if (childrenMap.ContainsKey(currentNode.Index))
                        {
                            foreach (var childNode in childrenMap[currentNode.Index])
                            {
                                queue.Enqueue(childNode);
                            }
                        }
                    }


                    // A node whose parent was never placed is still closed here. Its children are
                    // never enqueued, so that whole subtree gets no edges.
                    currentNode.Closed = true;

                }

            }
            return graph;
        }

        private static bool DoSnap(Vector2d a, Vector2d b)
        {
            return (a - b).LengthSquared <= SnappingDistance * SnappingDistance;
        }

        public static void AddJunctions(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph)
        {
            // An edge popped without finding a crossing was already tested against every edge
            // still on the stack, so the new pieces only need testing against the stack.
            var stack = new Stack<UndirectedEdge<Vector2d>>(graph.Edges);
            var deleted = new HashSet<UndirectedEdge<Vector2d>>();

            while (stack.Any())
            {
                var current = stack.Pop();

                // An edge that was split while still on the stack was marked deleted. When it is
                // popped, it is dropped and its mark is cleared.
                if (deleted.Contains(current))
                {
                    deleted.Remove(current);
                    continue;
                }

                // Edges sharing an endpoint within snapping distance are skipped, so streets
                // meeting at a vertex do not count as crossings. The first edge with any
                // intersection type other than None is taken.
                var t = stack.Where(edge => !deleted.Contains(edge) && !DoSnap(current.Source, edge.Source) &&
                                            !DoSnap(current.Source, edge.Target) &&
                                            !DoSnap(current.Target, edge.Source) &&
                                            !DoSnap(current.Target, edge.Target))
                    .Select(edge => Tuple.Create(edge,
                        GeoAlgorithms2D.LineIntersection(current.Source, current.Target, edge.Source, edge.Target,
                            type => type != GeoAlgorithms2D.IntersectionType.None))).FirstOrDefault(i => i.Item2 != null);

                if (t != null)
                {
                    graph.RemoveEdge(current);
                    graph.RemoveEdge(t.Item1);
                    deleted.Add(t.Item1);

                    graph.AddVertex(t.Item2.Value);

                    // Both edges are replaced by up to four pieces through the crossing point.
                    // Pieces no longer than SnappingDistance are dropped, and the rest are pushed
                    // so they are checked again for further crossings.
                    foreach (
                        var edge in
                            new[]
                            {
                                new UndirectedEdge<Vector2d>(current.Source, t.Item2.Value),
                                new UndirectedEdge<Vector2d>(t.Item2.Value, current.Target),
                                new UndirectedEdge<Vector2d>(t.Item1.Source, t.Item2.Value),
                                new UndirectedEdge<Vector2d>(t.Item2.Value, t.Item1.Target)
                            }.Where(edge => (edge.Target - edge.Source).LengthSquared > SnappingDistance * SnappingDistance))
                    {
                        graph.AddEdge(edge);
                        stack.Push(edge);
                    }
                }
            }
        }

        public static void Snapping(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph)
        {
            var stack = new Stack<Vector2d>(graph.Vertices);
            var deleted = new HashSet<Vector2d>();

            while (stack.Any())
            {
                var current = stack.Pop();

                if (deleted.Contains(current))
                {
                    deleted.Remove(current);
                    continue;
                }

                // Each later vertex within snapping distance of current is merged into it. Every
                // edge of that vertex is rewired to current unless the result would be zero-length
                // or a duplicate, and then the vertex and its old edges are removed.
                foreach (var node in stack.Where(node => !deleted.Contains(node) && DoSnap(current, node)))
                {
                    deleted.Add(node);

                    foreach (var edge in graph.AdjacentEdges(node))
                    {
                        var newEdge = edge.Source == node
                            ? new UndirectedEdge<Vector2d>(current, edge.Target)
                            : new UndirectedEdge<Vector2d>(edge.Source, current);
                        if (DoSnap(newEdge.Source, newEdge.Target) || graph.ContainsEdge(newEdge.Source, newEdge.Target) || graph.ContainsEdge(newEdge.Target, newEdge.Source)) continue;
                        graph.AddEdge(newEdge);
                    }
                    graph.RemoveVertex(node);
                }
            }
        }
    }
}
