/*
 * Works on a street network held as an undirected graph of 2D points. It finds the dead-end edges
 * that cannot bound a block, picks the vertex shared by two edges, and turns a set of edges into
 * block polygons through NetTopologySuite polygonizing.
 */
using System;
using System.Collections.Generic;
using ZalmeVan.Geometry;
using OpenTK;
using System.Linq;
using QuickGraph;
using System.Collections;
using NetTopologySuite.IO;
using NetTopologySuite.Geometries;

namespace ZalmeVan.Optimization.ClusterAnalysis
{
    public class BlockAnalysis
    {
        const double Epsilon = 0.00001;

        /// <summary>
        /// Peels dangling branches off the graph, optionally only among edges whose two ends both
        /// lie in clusterVertex. A vertex with fewer than two edges left is a dead end. Its edge is
        /// marked skipped and the vertex at the far end is queued again. For example, with a path
        /// A-B-C hanging off a loop at C, A drops A-B, then B drops B-C, and C keeps its two loop
        /// edges. The loop is left for block finding.
        /// </summary>
        public HashSet<UndirectedEdge<Vector2d>> GetIgnoreEdges(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> streetNetwork, HashSet<Vector2d> clusterVertex = null)
        {
            HashSet<QuickGraph.UndirectedEdge<Vector2d>> skipEdges = new HashSet<UndirectedEdge<Vector2d>>();

            var queue = new Queue<Vector2d>(streetNetwork.Vertices);
            // A vertex may be queued several times. It is rechecked each time against the edges
            // not yet skipped.
            while (queue.Count > 0)
            {           
                var currentVertex = queue.Dequeue();            
                var adEdges = streetNetwork.AdjacentEdges(currentVertex).Where(e => (clusterVertex != null) ? clusterVertex.Contains(e.Source) && clusterVertex.Contains(e.Target) && !skipEdges.Contains(e) : !skipEdges.Contains(e)); 

                if (adEdges.Count() < 2)
                {
                    foreach (var edge in adEdges)
                    {                     
                        skipEdges.Add(edge);
                        Vector2d adVertex = (edge.Source == currentVertex) ? edge.Target : edge.Source;                       
                        queue.Enqueue(adVertex);
                    }
                }
            }
            return skipEdges;          

        }


        /// <summary>
        /// Returns the endpoint that the two edges have in common, testing edge1.Source before
        /// edge1.Target.
        /// </summary>
        public Vector2d GetCenter(UndirectedEdge<Vector2d> edge1, UndirectedEdge<Vector2d> edge2)
        {

            if (edge1.Source == edge2.Source || edge1.Source == edge2.Target)
            {
                return edge1.Source;
            }
            else if (edge1.Target == edge2.Target || edge1.Target == edge2.Source)
            {
                return edge1.Target;
            }
            else
            {             
                return new Vector2d(1, 0); 
            }
        }


        /// <summary>
        /// Turns each edge into a line string and parses it back from WKT into an NetTopologySuite
        /// geometry. The lines are noded into a graph and polygonized, and each resulting face
        /// becomes a Poly2D.
        /// </summary>
        public List<Poly2D> GetBlocks(IEnumerable<UndirectedEdge<Vector2d>> edges)
        {
            var materialList = new List<NetTopologySuite.Geometries.Geometry>();
            var wktReader = new WKTReader(new GeometryFactory());

            foreach (var edge in edges.Select(e => new Line2D(e.Source, e.Target)))
            {
                // Zero-length edges are dropped before they reach the polygonizer.
                if (edge.Start != edge.End)
                {
                    var lineString = GeometryConverter.ToLineString(edge, -1);
                    materialList.Add(wktReader.Read(lineString.ToString()));
                }          
            }
            ICollection<NetTopologySuite.Geometries.Geometry> result = GeoAlgorithms2D.Polygonize(GeoAlgorithms2D.Add_lines_to_graph(materialList));
            var returnList = new List<Poly2D>();

            foreach (var item in result)
            {
                Poly2D t = GeometryConverter.ToPoly2D(item.Coordinates);
                // Each face is offset by -1 and kept only when Offset reports success.
                if (t.Offset(-1))
                {
                    returnList.Add(t);
                }
            }

            return returnList;


        }
    }
}
