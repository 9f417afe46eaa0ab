/*
 * Turns an undirected street graph into an InstructionTreePisaAbs by walking breadth-first out
 * from one start edge. TreeFromNetwork walks all edges, and TreeFromCluster only those with both
 * ends in the cluster. Both let FindCenterLine pick as start the edge nearest the mean of the edge
 * midpoints, then hand the edge set to CreateTreePisa. Each tree node records one edge's length
 * and its angle to the edge before it, and vertexDict maps node indices back to graph points
 * during the walk. A null graph yields an empty tree whose initial edge has zero length at the
 * origin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuickGraph;
using OpenTK;
using ZalmeVan.Geometry;

namespace ZalmeVan.Optimization.Chromosomes
{
    public class TreeGenerator
    {
        //z.B. hier ein ganzes Netz in Baumdarsteller verwandeln

        public InstructionTreePisaAbs TreeFromNetwork(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph)
        {
            if(graph == null)
                return new InstructionTreePisaAbs() { InitalEdge = new UndirectedEdge<Vector2d>(new Vector2d(0,0), new Vector2d(0,0)) };
            var lines = graph.Edges.Select(line => new Line2D(line.Source, line.Target));
            var centerLine = FindCenterLine(lines, (graph.Edges.Count()));
            return CreateTreePisa(centerLine, graph, graph.Edges, false);
        }

        public InstructionTreePisaAbs TreeFromCluster(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph, IEnumerable<Vector2d> cluster)
        {
            if (graph == null)
                return new InstructionTreePisaAbs() { InitalEdge = new UndirectedEdge<Vector2d>(new Vector2d(0, 0), new Vector2d(0, 0)) };
            var clusterPoints = new HashSet<Vector2d>(cluster);

            // The walk in CreateTreePisa still asks the whole graph for adjacent edges, but it
            // accepts only edges in this set.
            var edgesToSearch = graph.Edges.Where(edge => clusterPoints.Contains(edge.Source) && clusterPoints.Contains(edge.Target) );

            var lines = edgesToSearch.Select(line => new Line2D(line.Source, line.Target));
            var centerLine = FindCenterLine(lines, edgesToSearch.Count());

            // avoidMinima is true here, so when the cluster's edges fall into separate parts, the
            // walk may start over from an edge the first walk missed.
            return CreateTreePisa(centerLine, graph, edgesToSearch, true);
        }

        private UndirectedEdge<Vector2d> FindCenterLine(IEnumerable<Line2D> lines, int edgeCount)
        {
            Vector2d center = new Vector2d(0, 0);
            foreach (var l in lines)
            {
                center += l.Center;
            }
            // For midpoints (0,0), (2,0) and (4,0) the mean is (2,0), and the edge nearest that
            // point becomes the start edge.
            center = center / edgeCount;

            double dist;
            var centerLine = GeoAlgorithms2D.NearestLineToPoint(lines, center, out dist);
            return new UndirectedEdge<Vector2d>(centerLine.Start, centerLine.End);
        }

        public InstructionTreePisaAbs CreateTreePisa(UndirectedEdge<Vector2d> initEdge, UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> graph, IEnumerable<UndirectedEdge<Vector2d>> edgesToSearch, bool avoidMinima)
        {

            // Edges are kept as ordered point pairs, so each membership test below checks both
            // orders.
            var edges = edgesToSearch.Select(edge => new Tuple<Vector2d,Vector2d>(edge.Source, edge.Target));
            var edgeSet = new HashSet<Tuple<Vector2d, Vector2d>>(edges);
            var unvisitedEdges = new HashSet<Tuple<Vector2d, Vector2d>>(edges);
            unvisitedEdges.Remove(new Tuple<Vector2d, Vector2d>(initEdge.Source, initEdge.Target));
            unvisitedEdges.Remove(new Tuple<Vector2d, Vector2d>(initEdge.Target, initEdge.Source));

            var vertexDict = new Dictionary<long, Tuple<InstructionNodeAbsolute, Vector2d>>(graph.VertexCount);

            InstructionTreePisaAbs tree = new InstructionTreePisaAbs();
            tree.InitalEdge = initEdge;

            Queue<InstructionNodeAbsolute> queue = new Queue<InstructionNodeAbsolute>();

            //wurzelknoten
            int id = 0;
            // Two nodes stand for the start edge: the root at its Source with angle 180, and the
            // child at its Target with angle 0, both with the edge's length.
            InstructionNodeAbsolute iRoot = new InstructionNodeAbsolute(id++);
            iRoot.Angle = 180;
            iRoot.Length = (float) initEdge.Target.Distance(initEdge.Source);
            // The root first points to itself and is then pointed at the child, so each end of the
            // start edge treats the other as its parent and never walks back along it.
            iRoot.Parent = iRoot;
            tree.AddNode(iRoot);
            queue.Enqueue(iRoot);

            vertexDict[iRoot.Index] = new Tuple<InstructionNodeAbsolute, Vector2d>(iRoot, initEdge.Source);

            InstructionNodeAbsolute iChild = new InstructionNodeAbsolute(id++);
            iChild.Angle = 0;
            iChild.Length = (float)initEdge.Target.Distance(initEdge.Source);
            iChild.Parent = iRoot;
            tree.AddNode(iChild);
            queue.Enqueue(iChild);

            vertexDict[iChild.Index] = new Tuple<InstructionNodeAbsolute, Vector2d>(iChild, initEdge.Target);

            //parent aktualisieren
            iRoot.Parent = iChild;


            // An edge enters this set once it yields a node, and after that it is not taken again
            // from either end.
            HashSet<Tuple<Vector2d, Vector2d>> usedEdgeCombinations = new HashSet<Tuple<Vector2d, Vector2d>>();

            //bfs, verwirrend
            while (queue.Any())
            {
                var currentIndividual = queue.Dequeue();

                var currentVertex = vertexDict[currentIndividual.Index].Item2;

                var parentVertex = vertexDict[currentIndividual.Parent.Index];

                foreach (var edge in graph.AdjacentEdges(currentVertex))
                {
                    Vector2d adVertex = (vertexDict[currentIndividual.Index].Item2 == edge.Source) ? edge.Target : edge.Source;

                    var edgeCombi = new Tuple<Vector2d, Vector2d>(currentVertex, adVertex);
                    var edgeCombi2 = new Tuple<Vector2d, Vector2d>(adVertex, currentVertex);


                    if (!usedEdgeCombinations.Contains(edgeCombi) && !usedEdgeCombinations.Contains(edgeCombi2) && adVertex != parentVertex.Item2 && (edgeSet.Contains(edgeCombi) || edgeSet.Contains(edgeCombi2)))
                    {
                        InstructionNodeAbsolute iNode = new InstructionNodeAbsolute(id++);
                        // The turn at currentVertex from the parent's point to the next point,
                        // folded into [0, 360), so a result of -90 becomes 270.
                        var angle = GeoAlgorithms2D.AngleBetweenDegree(parentVertex.Item2, adVertex, currentVertex);
                        iNode.Angle = Convert.ToSingle((360 + angle) % 360);
                        iNode.Length = Convert.ToSingle(currentVertex.Distance(adVertex));
                        iNode.Parent = currentIndividual;
                        tree.AddNode(iNode);
                        queue.Enqueue(iNode);

                        vertexDict[iNode.Index] = new Tuple<InstructionNodeAbsolute, Vector2d>(iNode, adVertex);

                        usedEdgeCombinations.Add(edgeCombi);
                        unvisitedEdges.Remove(edgeCombi);
                        unvisitedEdges.Remove(edgeCombi2);

                    }

                }
            }
            // Edges left unvisited trigger one more walk from one of them, chosen in the hash
            // set's order, and the tree with more nodes wins, with ties keeping the first. For
            // example, with parts of 3 and 5 edges and a start in the first part, the trees have 4
            // and 6 nodes, so the second is returned.
            if (avoidMinima && unvisitedEdges.Count > 0)
            {
                var unvisitedEdge = unvisitedEdges.Select(f => new UndirectedEdge<Vector2d>(f.Item1, f.Item2)).First<UndirectedEdge<Vector2d>>();
                var newTree = CreateTreePisa(unvisitedEdge, graph, edgesToSearch, false);
                if (newTree.Nodes.Count() > tree.Nodes.Count())
                    return newTree;
            }

            return tree;
        }
    }
}
