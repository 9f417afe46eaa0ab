/*
 * Subdivides urban blocks into plots, building one binary tree per block. Each block polygon from
 * the input subdivision is offset by the street offset, and its edges that lie along the given
 * boundary lines are marked. The block is then rotated about the origin so that the longest side
 * of its minimal bounding rectangle is axis-aligned. Each rotated block becomes the root of a tree
 * whose nodes are cut in two by horizontal or vertical lines until a part can no longer hold
 * buildings along a street edge; the leaves are rotated back, given buildings, and merged with the
 * input graph. The Root field holds the block being split and must be set before any node is
 * defined, since edge classification compares every node against it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.IO;
using OpenTK;
using Tektosyne.Geometry;
using Subdivision = ZalmeVan.Geometry.ReversedRTree.Subdivision;

using Vector2d = OpenTK.Vector2d;
using System.Security.Cryptography;

namespace ZalmeVan.Geometry.PlotGeneration
{
    /// <summary>
    /// Construction runs Initialize at once, so the trees, leaves, syntax strings and merged graph
    /// are ready when a constructor returns. Initialize2 can later rebuild the leaves from
    /// OriginalGraph with strips sized to the building width. DefineLeavesSiblings must run before
    /// PrintLeaveClusters because it assigns the LeafIdx values and siblings that the file lists.
    /// </summary>
    public class STree
    {
        /// <summary>
        /// An object for storing the design parameters.
        /// </summary>
        public Parameter LayoutParameters { get; set; }

        /// <summary>
        /// Static, so one value is shared by every instance. CreateSubdivision passes it to the
        /// node's split calculation and checkBuildingPlacement uses it to take half of an edge's
        /// length, so changing it alters both where a cut falls and the minimum edge length that
        /// still allows a cut.
        /// </summary>
        private static double _splitRate = 0.5;

        /// <summary>
        /// Depth of the node being built. Each recursion step increments it before building
        /// children and decrements it afterwards, and DefineNewNode passes it into the new Node, so
        /// it returns to its starting value once a tree is complete.
        /// </summary>
        private int _levelCounter;

        private int cnt;

        /// <summary>
        /// Returns the counter as it stands; after a finished build it is back at the value set
        /// before that build rather than holding the tree's depth.
        /// </summary>
        public int getLevels() { return _levelCounter; }

        /// <summary>
        /// The root node of the single subtree.
        /// </summary>
        private Node rootNode;

        /// <summary>
        /// Every leaf is one plot/parcel. 
        /// </summary>
        public List<Node> Leaves { get; private set; }

        //These are the nodes from second level out to the last level
        public List<Node> Nodes { get; private set; }

        /// <summary>
        /// Number of plots (leaves)
        /// </summary>
        public int NoOfLeaves { get; set; }

        /// <summary>
        /// Generated subdivision by SubdivisionTree as an array of vertices
        /// </summary>
        public List<Polygon> Polygons { get; private set; }

        /// <summary>
        /// Generated subdivision by SubdivisionTree as an array of buildings' footprints
        /// </summary>
        public Polygon[] BuildingBlocks { get; private set; }

        /// <summary>
        /// The array of regions generated from the unbounded urban block
        /// </summary>
        /// <value>
        /// The array of offseted polygons
        /// </value>
        public Polygon[] Regions { get; private set; }

        /// <summary>
        /// The root node of the subtree.
        /// Subtree is a polygon which contains all edges of the geo-conext
        /// </summary>
        private Node Root { get; set; }
        /// <summary>
        /// One tree per entry of Regions, at the same index; Initialize fills it only on a run
        /// where Syntaxes is still null.
        /// </summary>
        public Node[] Roots { get; private set; }

        /// <summary>
        /// The generated subdivision includes all leaves nodes together
        /// </summary>
        public Subdivision Graph { get; private set; }

        /// <summary>
        /// The subdivision passed to the constructor, kept because Graph is replaced during
        /// Initialize; Initialize2 starts from it, and Merge adds its polygons to the generated
        /// ones.
        /// </summary>
        private Subdivision OriginalGraph { get; set; }

        /// <summary>
        /// One single-polygon subdivision per rotated region, indexed like Regions and handed to
        /// that region's root node as its RootGraph.
        /// </summary>
        private Subdivision[] subGraphs { get; set; }

        /// <summary>
        /// The syntax of the subdivision operations
        /// </summary>
        private string Syntax { get; set; }

        /// <summary>
        /// All different syntaxes including all iterations
        /// </summary>
        public string[] Syntaxes { get; set; }

        /// <summary>
        /// Index 0 ('H') makes CreateSubdivision and SplitBisectPolygon cut with a line of constant
        /// y; any other operator gives a line of constant x.
        /// </summary>
        private char[] operators = { 'H', 'V' };
        /// <summary>
        /// Operator of nodes that are not split further; the tree builders treat it as the leaf
        /// marker and it appears as the leaf symbol in Syntax strings.
        /// </summary>
        private char terminal = 'o';

        private System.Random rand = new System.Random(RandomNumberGenerator.Create().GetHashCode());

        /// <summary>
        /// Starts empty and is replaced only by the constructor taking a Parameter, so with the
        /// other constructors the boundary detection in Initialize marks no edges.
        /// </summary>
        public List<Line2D> boundaryEdges { get; set; } = new List<Line2D>();

        /// <summary>
        /// Angle tolerance in radians: rotations no larger than this are skipped, and the same
        /// value decides when an angle counts as close enough to 0, 45, 90 or 135 degrees in the
        /// rotation choice.
        /// </summary>
        private double rotationEpsilon = 0.01;

        public Node firstLevelNode { get; set; }

        public List<Node> firstLevelNodes { get; set; }

        /// <summary>
        /// Stores the input as both Graph and OriginalGraph, fills a fresh Parameter with the given
        /// values and a building width of 20, and builds everything through Initialize.
        /// </summary>
        public STree(Subdivision _graph, double _maxArea, double _connectionDist, double _offset, double _density)
        {
            Graph = _graph;
            OriginalGraph = _graph;
            LayoutParameters = new Parameter();
            LayoutParameters.MaxAreaValue = _maxArea;
            LayoutParameters.ConnectionDistance = _connectionDist;
            LayoutParameters.StreetOffset = _offset;
            LayoutParameters.Density = _density;
            LayoutParameters.buildingWidth = 20;
            Initialize();
        }

        /// <summary>
        /// Same as the five-value constructor except that the caller supplies the building width,
        /// which decides how long a street edge must be before a node is split.
        /// </summary>
        public STree(Subdivision _graph, double _maxArea, double _connectionDist, double _offset, double _density, double _buidlingWidth)
        {
            Graph = _graph;
            OriginalGraph = _graph;
            LayoutParameters = new Parameter();
            LayoutParameters.MaxAreaValue = _maxArea;
            LayoutParameters.ConnectionDistance = _connectionDist;
            LayoutParameters.StreetOffset = _offset;
            LayoutParameters.Density = _density;
            LayoutParameters.buildingWidth = _buidlingWidth;
            Initialize();
        }

        /// <summary>
        /// Fills the remaining values with connection distance 5, street offset 3 and density 0.30.
        /// </summary>
        public STree(Subdivision _graph, double _maxArea) : this(_graph, _maxArea, 5, 3, 0.30)
        {
        }

        /// <summary>
        /// Takes the caller's Parameter as LayoutParameters and its specifiedBorder list as
        /// boundaryEdges; this is the only constructor that gives Initialize boundary lines to
        /// detect.
        /// </summary>
        public STree(Subdivision _graph, Parameter _param)
        {
            Graph = _graph;
            OriginalGraph = _graph;
            LayoutParameters = _param;
            boundaryEdges = LayoutParameters.specifiedBorder;
            Initialize();
        }

        /// <summary>
        /// Recreates the working lists, then runs offset, boundary marking, rotation, per-region
        /// subgraphs, buildable blocks, tree construction and the final graph merge. Tree
        /// construction and everything after it run only while Syntaxes is null, so a second call
        /// recomputes Regions and Graph but leaves Leaves and Polygons empty.
        /// </summary>
        public void Initialize()
        {
            Leaves = new List<Node>();
            Nodes = new List<Node>();
            Polygons = new List<Polygon>();
            firstLevelNodes = new List<Node>();
            //First offset the unbounded urban block
            var polyRegions = Polygon.ToPolygonArrayFromVector2dArray(this.Graph.ToPolygons());
            Regions = Polygon.OffsetPolygons2(polyRegions, this.LayoutParameters.StreetOffset);

            // Detect which edge is on the geo-context boundary
            for (int i = 0; i < Regions.Length; i++)
            {
                for (int j = 0; j < Regions[i].Edges.Length; j++)
                {
                    Line2D l1 = Regions[i].Edges[j];
                    for (int k = 0; k < boundaryEdges.Count; k++)
                    {
                        // The distance tolerance adds StreetOffset because the region edge was
                        // moved by that offset away from the line it came from; the 1 radian angle
                        // tolerance is loose. An edge that matches several boundary lines has its
                        // index added once per match.
                        if (checkQuasiCollinear(l1, boundaryEdges[k], 2 * LayoutParameters.scalingFactor + LayoutParameters.StreetOffset, 1))
                        {
                            Regions[i].edgesOnBoundaryIdx.Add(j);
                        }
                    }
                }
            }


            // This graph holds the offset regions before rotation; it remains the final Graph only
            // when tree construction below is skipped.
            Graph = Subdivision.FromPolygons(Polygon.ToListVector2dArray(Regions), 0);

            // Rotate polygon 
            for (int i = 0; i < Regions.Length; i++)
            {
                // Caclute the longest edge on min bound
                double maxLengthMinBound = 0;
                int longestEdgeIdx = 0;
                // Finds the longest side of the minimal bounding rectangle; on equal lengths the
                // first one wins because the comparison is strict.
                for (int j = 0; j < Regions[i].minBounds.Edges.Count; j++)
                {
                    if (Regions[i].minBounds.Edges[j].Length > maxLengthMinBound)
                    {
                        maxLengthMinBound = Regions[i].minBounds.Edges[j].Length;
                        longestEdgeIdx = j;
                    }
                }

                // Calculate the angle of the longest edge and limit between (0, PI)
                double angle = Regions[i].minBounds.Edges[longestEdgeIdx].Angle;
                // Folds the angle into the range 0 to PI, since a direction and its reverse
                // describe the same line; for example, -PI/3 becomes 2PI/3.
                if (angle > Math.PI)
                {
                    angle -= (Math.PI * 2);
                }

                if (angle < 0)
                {
                    angle += Math.PI;
                }

                // If not too close to 90 degree
                if (angle - Math.PI / 2 > this.rotationEpsilon)
                {
                    //angle should be the targeted rotateAngle
                    //PI - angle or PI/2 - angle
                    if (angle - Math.PI * 3 / 4 > this.rotationEpsilon)
                    {
                        // Angles clearly above 3PI/4 turn the long side to PI, which is
                        // horizontal; angles between PI/2 and 3PI/4 turn it to PI/2, which is
                        // vertical. Example: 2PI/3 is not above 3PI/4, so rotatedAngle becomes
                        // PI/2 - 2PI/3 = -PI/6.
                        Regions[i].rotatedAngle = Math.PI - angle;
                    }
                    else
                    {
                        Regions[i].rotatedAngle = Math.PI / 2 - angle;
                    }
                }
                // Not too close to 0 degree
                else if (Math.PI / 2 - angle > this.rotationEpsilon)
                {
                    // PI/2 - angle or -angle
                    if (angle - Math.PI / 4 > this.rotationEpsilon)
                    {
                        // Angles clearly between PI/4 and PI/2 are turned up to vertical, and
                        // smaller ones down to 0; for 0.3 rad the result is -0.3, so the long side
                        // becomes horizontal. An angle within rotationEpsilon of PI/2 matches
                        // neither branch and leaves rotatedAngle as it was.
                        Regions[i].rotatedAngle = Math.PI / 2 - angle;
                    }
                    else
                    {
                        Regions[i].rotatedAngle = -angle;
                    }
                }

                // Rotates each vertex about the origin, not about the region's centre, with the
                // standard counterclockwise rotation matrix. Bounds and Edges are rebuilt from the
                // new vertices because the later cuts measure against them.
                if (Math.Abs(Regions[i].rotatedAngle) > this.rotationEpsilon)
                {
                    for (int j = 0; j < Regions[i].Vertices.Length; j++)
                    {
                        Vector2d posVector = Regions[i].Vertices[j];
                        double rotated_x = posVector.X * Math.Cos(Regions[i].rotatedAngle) - posVector.Y * Math.Sin(Regions[i].rotatedAngle);
                        double rotated_y = posVector.X * Math.Sin(Regions[i].rotatedAngle) + posVector.Y * Math.Cos(Regions[i].rotatedAngle);
                        Regions[i].Vertices[j] = new Vector2d(rotated_x, rotated_y);
                    }

                    Regions[i].Bounds = GeoAlgorithms2D.BoundingBoxAdjusted(Regions[i].Vertices);
                    Regions[i].Edges = GeoAlgorithms2D.ConnectPoints(true, Regions[i].Vertices);
                }
                else
                {
                    // Tiny angles are zeroed so that rotateRegionBack later treats the region as
                    // unrotated.
                    Regions[i].rotatedAngle = 0;
                }
            }

            //Now rotate unbounded urban block to south-north dominant direction
            subGraphs = new Subdivision[Regions.Length];
            // Each subgraph is built from the rotated vertices, so it shares the frame in which
            // the tree is cut.
            for (int i = 0; i < Regions.Length; i++)
            {
                IList<OpenTK.Vector2d[]> list = new List<OpenTK.Vector2d[]>();
                list.Add(Regions[i].Vertices);
                subGraphs[i] = Subdivision.FromPolygons(list, 0);
            }

            //re-create region using buildBlocks
            //First second level nodes, then build the unbounded blocks
            if (LayoutParameters.FrontageLine != 0)
            {
                // With a non-zero FrontageLine the regions are offset a second time by
                // StreetOffset to get the buildable area; otherwise BuildingBlocks is the same
                // array object as Regions.
                BuildingBlocks = Polygon.OffsetPolygons2(Regions, LayoutParameters.StreetOffset);
            }
            else
            {
                BuildingBlocks = Regions;
            }


            //Create a binary tree for each unbounded blocks
            #region for region in regions
            Roots = new Node[Regions.Length];
            _levelCounter = 0;
            // Syntaxes is null only until a run fills it, so this block, which also fills Leaves
            // and Polygons, runs once per instance unless Syntaxes is cleared through its setter.
            if (Syntaxes == null)
            {
                Syntaxes = new string[Regions.Length];
                //this will only skip in the case of running thi sonly once cause
                // mySubdivisionTree.ToList will generate more outputs
                for (int i = 0; i < Regions.Length; i++)
                {
                    _levelCounter = 0;
                    // Root must point at the current region before CreateTreeAndSyntax runs,
                    // because DefineNewNode and DetermineOperation read its region and boundary
                    // indices for every node of this tree.
                    Root = new Node(Regions[i]);
                    Root.RootGraph = subGraphs[i];
                    // A missing entry in BuildingBlocks falls back to Polygon.Empty, which guards
                    // against BuildingBlocks having fewer polygons than Regions.
                    if (BuildingBlocks.Length > i)
                    {
                        Root.Buildable = BuildingBlocks[i];
                    }
                    else
                    {
                        Root.Buildable = Polygon.Empty;
                    }

                    //Create another recursive tree
                    Roots[i] = CreateTreeAndSyntax(Regions[i]);
                    if (BuildingBlocks.Length > i)
                    {
                        Roots[i].Buildable = BuildingBlocks[i];
                    }
                    else
                    {
                        Roots[i].Buildable = Polygon.Empty;
                    }


                    // Syntax is an accumulator that SetSyntax appends to, so it is cleared before
                    // each tree.
                    Syntax = string.Empty;
                    SetSyntax(Roots[i]);
                    Syntaxes[i] = Syntax;
                }

                // Leaves holds the terminal nodes of all trees in the order the recursion reached
                // them, left before right.
                foreach (var leaf in Leaves)
                {
                    Polygons.Add(leaf.Region);

                    if (leaf.IsLeaf())
                    {
                        // rotateRegionBack changes the polygon in place and zeroes its
                        // rotatedAngle. The root region is shared by all nodes of a tree, so the
                        // first leaf turns it back and the later leaves pass an angle of 0 and
                        // leave it alone.
                        if (leaf.Region != leaf.RootRegion)
                        {
                            leaf.RootRegion = rotateRegionBack(leaf.RootRegion.rotatedAngle, leaf.RootRegion, this.rotationEpsilon);
                        }
                        // Runs after the root region is rotated back, because CalculateBuildings
                        // compares the leaf's edges with the root region's edges.
                        CalculateBuildings(leaf);
                    }
                }

                // Put each region polygons together, and generate a new graph with all of them.
                var polys = Polygons.ToArray();
                // Rebuilds Graph from the leaf polygons and then appends the polygons of the input
                // graph, so the result holds both the original blocks and the plots.
                Graph = Subdivision.FromPolygons(Polygon.ToListVector2dArray(polys), 0);
                Graph = Merge(OriginalGraph, Graph);
            }
            #endregion
        }

        /// <summary>
        /// Alternative build that starts from OriginalGraph on every call, so it can run after
        /// Initialize has replaced Graph. BisectionBlocks first cuts each region in two. Each half
        /// is then sliced into strips whose cumulative widths are power-of-two multiples of
        /// buildingWidth, and each strip becomes its own tree through CreateTree2. Unlike
        /// Initialize, it writes neither Roots nor Syntaxes.
        /// </summary>
        public void Initialize2()
        {
            Leaves = new List<Node>();
            Nodes = new List<Node>();
            Polygons = new List<Polygon>();
            firstLevelNodes = new List<Node>();
            //First offset the unbounded urban block
            var polyRegions = Polygon.ToPolygonArrayFromVector2dArray(this.OriginalGraph.ToPolygons());
            Regions = Polygon.OffsetPolygons2(polyRegions, this.LayoutParameters.StreetOffset);

            // Detect which edge is on the geo-context boundary
            for (int i = 0; i < Regions.Length; i++)
            {
                for (int j = 0; j < Regions[i].Edges.Length; j++)
                {
                    Line2D l1 = Regions[i].Edges[j];
                    for (int k = 0; k < boundaryEdges.Count; k++)
                    {
                        if (checkQuasiCollinear(l1, boundaryEdges[k], 2 * LayoutParameters.scalingFactor + LayoutParameters.StreetOffset, 1))
                        {
                            Regions[i].edgesOnBoundaryIdx.Add(j);
                        }
                    }
                }
            }


            Graph = Subdivision.FromPolygons(Polygon.ToListVector2dArray(Regions), 0);

            // Rotate polygon 
            for (int i = 0; i < Regions.Length; i++)
            {
                // Caclute the longest edge on min bound
                double maxLengthMinBound = 0;
                int longestEdgeIdx = 0;
                for (int j = 0; j < Regions[i].minBounds.Edges.Count; j++)
                {
                    if (Regions[i].minBounds.Edges[j].Length > maxLengthMinBound)
                    {
                        maxLengthMinBound = Regions[i].minBounds.Edges[j].Length;
                        longestEdgeIdx = j;
                    }
                }

                // Calculate the angle of the longest edge and limit between (0, PI)
                double angle = Regions[i].minBounds.Edges[longestEdgeIdx].Angle;
                if (angle > Math.PI)
                {
                    angle -= (Math.PI * 2);
                }

                if (angle < 0)
                {
                    angle += Math.PI;
                }

                // If not too close to 90 degree
                if (angle - Math.PI / 2 > this.rotationEpsilon)
                {
                    //angle should be the targeted rotateAngle
                    //PI - angle or PI/2 - angle
                    if (angle - Math.PI * 3 / 4 > this.rotationEpsilon)
                    {
                        Regions[i].rotatedAngle = Math.PI - angle;
                    }
                    else
                    {
                        Regions[i].rotatedAngle = Math.PI / 2 - angle;
                    }
                }
                // Not too close to 0 degree
                else if (Math.PI / 2 - angle > this.rotationEpsilon)
                {
                    // PI/2 - angle or -angle
                    if (angle - Math.PI / 4 > this.rotationEpsilon)
                    {
                        Regions[i].rotatedAngle = Math.PI / 2 - angle;
                    }
                    else
                    {
                        Regions[i].rotatedAngle = -angle;
                    }
                }

                if (Math.Abs(Regions[i].rotatedAngle) > this.rotationEpsilon)
                {
                    for (int j = 0; j < Regions[i].Vertices.Length; j++)
                    {
                        Vector2d posVector = Regions[i].Vertices[j];
                        double rotated_x = posVector.X * Math.Cos(Regions[i].rotatedAngle) - posVector.Y * Math.Sin(Regions[i].rotatedAngle);
                        double rotated_y = posVector.X * Math.Sin(Regions[i].rotatedAngle) + posVector.Y * Math.Cos(Regions[i].rotatedAngle);
                        Regions[i].Vertices[j] = new Vector2d(rotated_x, rotated_y);
                    }

                    Regions[i].Bounds = GeoAlgorithms2D.BoundingBoxAdjusted(Regions[i].Vertices);
                    Regions[i].Edges = GeoAlgorithms2D.ConnectPoints(true, Regions[i].Vertices);
                }
                else
                {
                    Regions[i].rotatedAngle = 0;
                }
            }

            //Now rotate unbounded urban block to south-north dominant direction
            subGraphs = new Subdivision[Regions.Length];
            for (int i = 0; i < Regions.Length; i++)
            {
                IList<OpenTK.Vector2d[]> list = new List<OpenTK.Vector2d[]>();
                list.Add(Regions[i].Vertices);
                subGraphs[i] = Subdivision.FromPolygons(list, 0);
            }

            //re-create region using buildBlocks
            //First second level nodes, then build the unbounded blocks
            if (LayoutParameters.FrontageLine != 0)
            {
                BuildingBlocks = Polygon.OffsetPolygons2(Regions, LayoutParameters.StreetOffset);
            }
            else
            {
                BuildingBlocks = Regions;
            }

            //Create a binary tree for each unbounded blocks

            for (int i = 0; i < Regions.Length; i++)
            {
                // Root is set for every region because BisectionBlocks and CreateTree2 classify
                // edges against it.
                Root = new Node(Regions[i]);
                Root.RootGraph = subGraphs[i];
                if (BuildingBlocks.Length > i)
                {
                    Root.Buildable = BuildingBlocks[i];
                }
                else
                {
                    Root.Buildable = Polygon.Empty;
                }

                // Each half comes back as a new Polygon built from the vertices of a cut piece, or
                // as a copy of the whole region when it is not cut.
                List<Polygon> polyBlocks = BisectionBlocks(Regions[i]);
                List<Node> temp = new List<Node>();
                for (int j = 0; j < polyBlocks.Count; j++)
                {
                    // Reset before each half; the half's own node and the strip roots built from
                    // it are created at this level, and CreateTree2 counts up from it for deeper
                    // nodes.
                    _levelCounter = -1;
                    Node currentNode = DefineNewNode2(polyBlocks[j]);
                    // Number of whole building widths along the half's longest street edge,
                    // truncated. LongestEdgeOnStreetIdx is set by DefineNewNode2 just above, but
                    // only when the half has a street edge.
                    int numOfBuilding = (int)(currentNode.Region.Edges[currentNode.LongestEdgeOnStreetIdx].Length / this.LayoutParameters.buildingWidth);
                    List<int> level = new List<int>();
                    List<double> lengthValues = new List<double>();
                    int prevVal = 0;
                    double curVal = 0;
                    // Splits the building count into descending powers of two. Each pass removes
                    // the previous chunk, takes the largest power of two not above the remainder
                    // (curLevel is its exponent minus one), and adds that many widths to the
                    // running length. With 13 buildings and width w, the first three passes give
                    // levels 2, 1 and -1 and lengths 8w, 12w and 13w. A count of zero adds no
                    // lengths, so that half yields no strips.
                    while (numOfBuilding > 0)
                    {
                        numOfBuilding -= prevVal;
                        int curLevel = (int)Math.Floor(Math.Log(numOfBuilding, 2)) - 1;
                        prevVal = (int)Math.Pow(2, curLevel + 1);
                        level.Add(curLevel);
                        double curLen = curVal + this.LayoutParameters.buildingWidth * Math.Pow(2, curLevel + 1);
                        lengthValues.Add(curLen);
                        curVal = curLen;
                    }
                    // The lengths are cumulative, so each value is a cut position measured by the
                    // node rather than a strip width.
                    List<Polygon> leafPolys = SplitBisectPolygon(currentNode, lengthValues);
                    for (int k = 0; k < leafPolys.Count; k++)
                    {
                        // Each strip becomes a new tree, and CreateTree2 appends that tree's
                        // leaves to Leaves.
                        temp.Add(CreateTree2(leafPolys[k]));
                    }
                }
            }

            // Put each region polygons together, and generate a new graph with all of them.
            int count = 0;
            // Each leaf is rotated back by its root region's angle before buildings are placed.
            // Graph is rebuilt and merged with OriginalGraph after every leaf, so the final Graph
            // covers all leaves once the loop ends.
            foreach (var leaf in Leaves)
            {
                Polygons.Add(leaf.Region);

                if (leaf.IsLeaf())
                {
                    leaf.Region = rotateRegionBack(leaf.RootRegion.rotatedAngle, leaf.Region, this.rotationEpsilon);
                    CalculateBuildings(leaf);
                }
                var polys = Polygons.ToArray();
                Graph = Subdivision.FromPolygons(Polygon.ToListVector2dArray(polys), 0);
                Graph = Merge(OriginalGraph, Graph);
                count++;
            }
        }

        /// <summary>
        /// Cuts a region once, across the direction DetermineOperation2 would choose, by swapping H
        /// and V, and returns the pieces as new polygons. A region whose node is terminal, or whose
        /// shortest minimal-bounds side is under twice buildingLength, comes back whole as a single
        /// copy. Root must already hold the region's root node, and DefineNewNode2 may add boundary
        /// indices to the region.
        /// </summary>
        public List<Polygon> BisectionBlocks(Polygon region)
        {
            List<Polygon> bisecPolys = new List<Polygon>();
            Node curNode = DefineNewNode2(region);

            bool triFlag = false;
            if (curNode.Operator == 'H')
            {
                curNode.Operator = 'V';
            }
            else if (curNode.Operator == 'V')
            {
                curNode.Operator = 'H';
            }
            else
            {
                triFlag = true;
            }

            if (!triFlag)
            {
                List<Line2D> edges = region.minBounds.Edges;
                // Sorts the region's own minBounds edge list in place, so later readers see it in
                // length order.
                edges.Sort((Line2D l1, Line2D l2) => Comparer<double>.Default.Compare(l1.Length, l2.Length));
                if (edges.First().Length >= LayoutParameters.buildingLength * 2)
                {
                    // The line at the split coordinate is stretched 0.1 past the bounds on both
                    // ends so that it still crosses the outline where the region touches its
                    // bounds.
                    double split_dist = curNode.CalculateSplitValue(0.5);
                    Line2D subDLine;
                    if (curNode.Operator == 'H')
                    {
                        // split for horizontally
                        subDLine = new Line2D(curNode.Region.Bounds.TopLeft.X - 0.1, split_dist,
                                                                    curNode.Region.Bounds.BottomRight.X + 0.1, split_dist);
                    }
                    else
                    {
                        subDLine = new Line2D(split_dist, curNode.Region.Bounds.TopLeft.Y - 0.1, split_dist,
                                                            curNode.Region.Bounds.BottomRight.Y + 0.1);
                    }

                    if (subDLine.Length == 0)
                    {
                        bisecPolys.Add(new Polygon(region.Vertices));
                    }
                    else
                    {
                        Line2D[] intersectingLines;
                        subDLine = curNode.Region.IntersectsWith(subDLine, out intersectingLines);
                        Polygon[] polys = curNode.Region.CalculateSplitPolygons(intersectingLines);

                        for (int i = 0; i < polys.Length; i++)
                        {
                            bisecPolys.Add(new Polygon(polys[i].Vertices));
                        }
                    }
                }
                else
                {
                    bisecPolys.Add(new Polygon(region.Vertices));
                }
            }
            else
            {
                bisecPolys.Add(new Polygon(region.Vertices));
            }
            return bisecPolys;
        }

        /// <summary>
        /// Concatenates the polygons of both subdivisions, those of the first graph first, and
        /// builds a new subdivision from them.
        /// </summary>
        private Subdivision Merge(Subdivision _graph1, Subdivision _graph2)
        {
            var polys1 = _graph1.ToPolygons();
            var polys2 = _graph2.ToPolygons();
            var _poly = polys1.Concat(polys2);
            return Subdivision.FromPolygons(_poly.ToList(), 0);
        }

        /// <summary>
        /// Creates a node at the current depth for a region and chooses its operator. A region with
        /// no marked boundary edges inherits marks from Root: each of its edges lying within
        /// scalingFactor and 0.01 rad of a root boundary edge is added, which changes the region
        /// passed in. Root must already be set.
        /// </summary>
        private Node DefineNewNode(Polygon _region)
        {
            char _operator;

            Node newChild = new Node(_levelCounter);
            newChild.Region = _region;
            newChild.angle = _region.rotatedAngle;

            // In the geo-context regions the edgesOnBound is empty, and Root.Region won't have a edge on boundary
            if (newChild.Region.edgesOnBoundaryIdx.Count == 0)
            {
                for (int i = 0; i < newChild.Region.Edges.Length; i++)
                {
                    for (int j = 0; j < Root.Region.edgesOnBoundaryIdx.Count; j++)
                    {
                        int rootBoundEdgeIdx = Root.Region.edgesOnBoundaryIdx[j];
                        if (checkQuasiCollinear(newChild.Region.Edges[i], Root.Region.Edges[rootBoundEdgeIdx], 1 * LayoutParameters.scalingFactor, 0.0100))
                        {
                            newChild.Region.edgesOnBoundaryIdx.Add(i);
                        }
                    }
                }
            }

            _operator = DetermineOperation(newChild);
            newChild.Operator = _operator;

            return newChild;
        }

        /// <summary>
        /// Recursively builds the subtree for a region and returns its node. A node is split
        /// through CreateSubdivision unless its operator is terminal; when the cut fails and the
        /// first piece is the region itself, the node becomes a leaf instead. Leaves are added to
        /// Leaves from left to right, split nodes are added to Nodes after their children, and
        /// every node records Root's region and buildable.
        /// </summary>
        private Node CreateTreeAndSyntax(Polygon _region)
        {
            Node currentNode = DefineNewNode(_region);
            currentNode.RootGraph = this.Root.RootGraph;

            if (currentNode.Operator != terminal)
            {
                Polygon[] childRegions = CreateSubdivision(currentNode);
                // CreateSubdivision returns the node's own region when the cut line is degenerate
                // or yields no pieces; treating that as a leaf stops endless recursion on the same
                // polygon.
                if (childRegions[0] == currentNode.Region)
                {
                    currentNode.Operator = terminal;
                    currentNode.NoOfLeaves = 1;
                    currentNode.rotateBack(this.rotationEpsilon);
                    Leaves.Add(currentNode);
                }
                else
                {
                    // Raised only around the child calls, so children get one more level than this
                    // node and the counter is back where it was on return.
                    _levelCounter++;
                    Node newChild = new Node();
                    newChild.Parent = currentNode;
                    newChild.RootGraph = currentNode.RootGraph;
                    newChild = CreateTreeAndSyntax(childRegions[0]);

                    // Parent is set only after the recursive call returns, so it is not available
                    // while the child's own subtree is being built.
                    newChild.Parent = currentNode;
                    currentNode.LeftChild = newChild;

                    // A terminal child counts as one plot; a split child contributes the total it
                    // already summed from its own children.
                    if (newChild.Operator != terminal)
                    {
                        currentNode.NoOfLeaves += newChild.NoOfLeaves;
                    }
                    else
                    {
                        currentNode.NoOfLeaves += 1;
                    }

                    // A cut that yields a single piece different from the region gives the node
                    // only a left child.
                    if (childRegions.Length > 1)
                    {
                        Node newChild1 = new Node();
                        newChild1.Parent = currentNode;
                        newChild1.RootGraph = currentNode.RootGraph;
                        newChild1 = CreateTreeAndSyntax(childRegions[1]);
                        newChild1.Parent = currentNode;
                        currentNode.RightChild = newChild1;

                        if (newChild1.Operator != terminal)
                        {
                            currentNode.NoOfLeaves += newChild1.NoOfLeaves;
                        }
                        else
                        {
                            currentNode.NoOfLeaves += 1;
                        }
                    }

                    _levelCounter--;
                }
                Nodes.Add(currentNode);
            }
            else
            {
                currentNode.NoOfLeaves = 1;
                currentNode.rotateBack(this.rotationEpsilon);
                Leaves.Add(currentNode);
            }

            // All nodes of one tree share Root's region object as RootRegion, so rotating it back
            // in place affects what every node of that tree sees.
            currentNode.RootRegion = this.Root.Region;
            currentNode.RootBuildable = this.Root.Buildable;
            return currentNode;
        }

        /// <summary>
        /// Same recursion as CreateTreeAndSyntax, but the operators come from DefineNewNode2, which
        /// splits only while the longest street edge is clearly longer than buildingWidth.
        /// </summary>
        private Node CreateTree2(Polygon _region)
        {
            Node currentNode = DefineNewNode2(_region);
            currentNode.RootGraph = this.Root.RootGraph;

            if (currentNode.Operator != terminal)
            {
                Polygon[] childRegions = CreateSubdivision(currentNode);
                if (childRegions[0] == currentNode.Region)
                {
                    currentNode.Operator = terminal;
                    currentNode.NoOfLeaves = 1;
                    currentNode.rotateBack(this.rotationEpsilon);
                    Leaves.Add(currentNode);
                }
                else
                {
                    _levelCounter++;
                    Node newChild = new Node();
                    newChild.Parent = currentNode;
                    newChild.RootGraph = currentNode.RootGraph;
                    newChild = CreateTree2(childRegions[0]);

                    newChild.Parent = currentNode;
                    currentNode.LeftChild = newChild;

                    if (newChild.Operator != terminal)
                    {
                        currentNode.NoOfLeaves += newChild.NoOfLeaves;
                    }
                    else
                    {
                        currentNode.NoOfLeaves += 1;
                    }

                    if (childRegions.Length > 1)
                    {
                        Node newChild1 = new Node();
                        newChild1.Parent = currentNode;
                        newChild1.RootGraph = currentNode.RootGraph;
                        newChild1 = CreateTree2(childRegions[1]);
                        newChild1.Parent = currentNode;
                        currentNode.RightChild = newChild1;

                        if (newChild1.Operator != terminal)
                        {
                            currentNode.NoOfLeaves += newChild1.NoOfLeaves;
                        }
                        else
                        {
                            currentNode.NoOfLeaves += 1;
                        }
                    }

                    _levelCounter--;
                }
                Nodes.Add(currentNode);
            }
            else
            {
                currentNode.NoOfLeaves = 1;
                currentNode.rotateBack(this.rotationEpsilon);
                Leaves.Add(currentNode);
            }
            currentNode.RootRegion = this.Root.Region;
            currentNode.RootBuildable = this.Root.Buildable;
            return currentNode;
        }

        /// <summary>
        /// Same as DefineNewNode except that the operator comes from DetermineOperation2, which
        /// also stores the index of the longest street edge on the node.
        /// </summary>
        private Node DefineNewNode2(Polygon _region)
        {
            char _operator;

            Node newChild = new Node(_levelCounter);
            newChild.Region = _region;
            newChild.angle = _region.rotatedAngle;

            // In the geo-context regions the edgesOnBound is empty, and Root.Region won't have a edge on boundary
            if (newChild.Region.edgesOnBoundaryIdx.Count == 0)
            {
                for (int i = 0; i < newChild.Region.Edges.Length; i++)
                {
                    for (int j = 0; j < Root.Region.edgesOnBoundaryIdx.Count; j++)
                    {
                        int rootBoundEdgeIdx = Root.Region.edgesOnBoundaryIdx[j];
                        if (checkQuasiCollinear(newChild.Region.Edges[i], Root.Region.Edges[rootBoundEdgeIdx], 1 * LayoutParameters.scalingFactor, 0.0100))
                        {
                            newChild.Region.edgesOnBoundaryIdx.Add(i);
                        }
                    }
                }
            }

            _operator = DetermineOperation2(newChild);
            newChild.Operator = _operator;

            return newChild;
        }

        /// <summary>
        /// Classifies the node's edges against every edge of Root. An edge lying along a root edge
        /// (within scalingFactor and 0.01 rad) and not marked as boundary is a street edge. Each
        /// pairing with a root edge it does not follow adds it to parcelEdges, so both lists can
        /// hold the same edge several times. Without street edges the node is terminal; otherwise
        /// checkEdge4Slicing tries the street edges from the longest down.
        /// </summary>
        private char DetermineOperation(Node _curNode)
        {
            List<Line2D> streetEdges = new List<Line2D>();
            List<Line2D> parcelEdges = new List<Line2D>();


            for (int i = 0; i < Root.Region.Edges.Length; i++)
            {
                for (int j = 0; j < _curNode.Region.Edges.Length; j++)
                {
                    // Check if parallel edges go with root region and they are collinear
                    bool qCollinear = checkQuasiCollinear(Root.Region.Edges[i], _curNode.Region.Edges[j], 1 * LayoutParameters.scalingFactor, 0.0100);
                    bool boundaryEdge = false;

                    // If parallel and collinear
                    if (qCollinear)
                    {
                        // Check if _curNode has a boundary edge, that is parallel with a boundary edge of root
                        for (int k = 0; k < _curNode.Region.edgesOnBoundaryIdx.Count; k++)
                        {
                            if (_curNode.Region.edgesOnBoundaryIdx[k] == j)
                            {
                                boundaryEdge = true;
                            }

                            if (boundaryEdge == true)
                            {
                                break;
                            }
                        }

                        if (boundaryEdge == false)
                        {
                            streetEdges.Add(_curNode.Region.Edges[j]);
                        }

                    }

                    if (boundaryEdge == false && qCollinear == false)
                    {

                        parcelEdges.Add(_curNode.Region.Edges[j]);
                    }

                }
            }

            if (streetEdges.Count == 0)
            {
                return terminal;
            }

            streetEdges.Sort((Line2D l1, Line2D l2) => Comparer<double>.Default.Compare(l1.Length, l2.Length));
            parcelEdges.Sort((Line2D l1, Line2D l2) => Comparer<double>.Default.Compare(l1.Length, l2.Length));

            // Applies when checkQuasiParallelStreets accepts the two longest parcel edges, some
            // other street edge does not intersect the longest one, and the longest parcel edge
            // exceeds twice buildingWidth. The two parcel edges are then appended, so the longest
            // of them is the first one checkEdge4Slicing tries.
            if (streetEdges.Count >= 2 && parcelEdges.Count >= 2)
            {
                Line2D l1 = parcelEdges.Last();
                Line2D l2 = parcelEdges[parcelEdges.Count - 2];
                Line2D l3 = streetEdges.Last();
                bool check1 = checkQuasiParallelStreets(l1, l2, LayoutParameters.buildingWidth, 0.1);


                bool check2 = false;
                for (int i = 0; i < streetEdges.Count - 1; i++)
                {
                    if (!streetEdges[i].Intersect(l3))
                    {
                        check2 = true;
                        break;
                    }
                }


                if (check2 == true && check1 == true && l1.Length > LayoutParameters.buildingWidth * 2)
                {
                    streetEdges.Add(l2);
                    streetEdges.Add(l1);
                }
            }

            return checkEdge4Slicing(streetEdges);
        }

        /// <summary>
        /// Like DetermineOperation, but edges are compared only with the two longest edges of
        /// Root's region, so that region needs at least two edges. The longest resulting street
        /// edge decides the operator through SplitBasedOnExactLength, and its index is stored in
        /// LongestEdgeOnStreetIdx. Without street edges the node is terminal and the index is not
        /// touched.
        /// </summary>
        private char DetermineOperation2(Node _curNode)
        {
            List<Line2D> streetEdges = new List<Line2D>();
            List<Line2D> parcelEdges = new List<Line2D>();
            List<Line2D> rootBoundList = new List<Line2D>(Root.Region.Edges);
            rootBoundList.Sort((Line2D l1, Line2D l2) => Comparer<double>.Default.Compare(l1.Length, l2.Length));


            Line2D[] maxLines = new Line2D[2] { rootBoundList.Last(), rootBoundList[rootBoundList.Count - 2] };
            for (int j = 0; j < maxLines.Length; j++)
            {
                for (int i = 0; i < _curNode.Region.Edges.Length; i++)
                {
                    // Check if parallel edges go with two longest edge form the whole region and they are collinear
                    bool qCollinear = checkQuasiCollinear(maxLines[j], _curNode.Region.Edges[i], 1 * LayoutParameters.scalingFactor, 0.0100);
                    bool boundaryEdge = false;

                    // If parallel and collinear
                    if (qCollinear)
                    {
                        // Check if _curNode has a boundary edge, that is parallel with a boundary edge of root
                        for (int k = 0; k < _curNode.Region.edgesOnBoundaryIdx.Count; k++)
                        {
                            if (_curNode.Region.edgesOnBoundaryIdx[k] == i)
                            {
                                boundaryEdge = true;
                            }

                            if (boundaryEdge == true)
                            {
                                break;
                            }
                        }

                        if (boundaryEdge == false)
                        {
                            streetEdges.Add(_curNode.Region.Edges[i]);
                        }

                    }

                    if (boundaryEdge == false && qCollinear == false)
                    {

                        parcelEdges.Add(_curNode.Region.Edges[i]);
                    }

                }
            }

            if (streetEdges.Count == 0)
            {
                return terminal;
            }

            streetEdges.Sort((Line2D l1, Line2D l2) => Comparer<double>.Default.Compare(l1.Length, l2.Length));
            // Index on the longest edge of the current node
            for (int i = 0; i < _curNode.Region.Edges.Length; i++)
            {
                // streetEdges holds edges taken from this region's own Edges, so the longest of
                // them is found here.
                if (_curNode.Region.Edges[i] == streetEdges.Last())
                {
                    _curNode.LongestEdgeOnStreetIdx = i;
                    break;
                }
            }

            return SplitBasedOnExactLength(streetEdges.Last(), this.LayoutParameters.buildingWidth);
        }

        /// <summary>
        /// Gathers the distinct endpoints of the given lines, compared exactly, and measures the
        /// bounding box of the polygon they form. If the shorter box side is under 0.75 of the
        /// longer, the longer side is returned as a new line; otherwise the longest input line is
        /// returned and the input list is left sorted. Example: a box 40 wide and 100 tall gives a
        /// ratio of 0.4, so the side from TopLeft to BottomLeft comes back.
        /// </summary>
        private Line2D CheckProportion(List<Line2D> _boundaries)
        {
            List<Vector2d> pointList = new List<Vector2d>();
            for (int i = 0; i < _boundaries.Count; i++)
            {
                Vector2d tl = _boundaries[i].Start;
                Vector2d br = _boundaries[i].End;
                bool addTL = false;
                bool addBR = false;

                if (pointList.Count >= 1)
                {
                    for (int j = 0; j < pointList.Count; j++)
                    {
                        if (tl == pointList[j])
                        {
                            addTL = true;
                        }

                        if (br == pointList[j])
                        {
                            addBR = true;
                        }
                    }

                    if (addTL == false)
                    {
                        pointList.Add(tl);
                    }

                    if (addBR == false)
                    {
                        pointList.Add(br);
                    }
                }

                else
                {
                    pointList.Add(tl);
                    pointList.Add(br);
                }
            }
            Polygon pol = new Polygon(pointList.ToArray());

            Line2D lenX = new Line2D(pol.Bounds.TopLeft, pol.Bounds.BottomLeft);
            Line2D lenY = new Line2D(pol.Bounds.TopLeft, pol.Bounds.TopRight);

            if (((lenY.Length < lenX.Length) ? lenY.Length / lenX.Length : lenX.Length / lenY.Length) < 0.75)
            {
                return (lenY.Length < lenX.Length) ? lenX : lenY;
            }
            else
            {
                _boundaries.Sort((Line2D l1, Line2D l2) => Comparer<double>.Default.Compare(l1.Length, l2.Length));
                return _boundaries[_boundaries.Count - 1];
            }
        }

        /// <summary>
        /// Cuts a node's region at the value its CalculateSplitValue gives for _splitRate, using a
        /// line that spans exactly the region's bounds. A NaN or zero-length line, or a cut that
        /// yields no pieces, returns the node's own region, which the tree builders take as the
        /// signal to stop. The pieces inherit the node's rotation angle.
        /// </summary>
        public Polygon[] CreateSubdivision(Node _curNode)
        {
            // find split direction
            int _splitDirection = (_curNode.Operator == operators[0]) ? 1 : 0;
            Polygon[] polyRegions;

            Line2D subDLine;

            var split_dist = _curNode.CalculateSplitValue(_splitRate);
            if (1 == _splitDirection)
            {
                // split for vertically
                subDLine = new Line2D(   _curNode.Region.Bounds.TopLeft.X, split_dist,
                                                             _curNode.Region.Bounds.BottomRight.X, split_dist);
            }
            else
            {
                subDLine = new Line2D(   split_dist,  _curNode.Region.Bounds.TopLeft.Y,
                                                               split_dist,  _curNode.Region.Bounds.BottomRight.Y);
            }

            if (double.IsNaN(subDLine.Length) || subDLine.Length == 0)
            {
                polyRegions = new[] { _curNode.Region };
            }
            else
            {
                Line2D[] intersectLines;
                subDLine = _curNode.Region.IntersectsWith(subDLine, out intersectLines);

                // split the polygon
                polyRegions = _curNode.Region.CalculateSplitPolygons(intersectLines);
                if (polyRegions.Length < 1)
                {
                    polyRegions = new Polygon[1];
                    polyRegions[0] = (_curNode.Region);
                }

                polyRegions[0].rotatedAngle = _curNode.angle;
                if (polyRegions.Length > 1)
                {
                    polyRegions[1].rotatedAngle = _curNode.angle;
                }
            }
            return polyRegions;
        }

        /// <summary>
        /// Floor of log2 of how many building widths fit along the edge; a 130-long edge with width
        /// 20 gives log2(6.5) ≈ 2.70, so 2.
        /// </summary>
        public int GetTreeDepthNumWithSpecWidth(Line2D longestEdge)
        {
            return (int)Math.Floor(Math.Log(longestEdge.Length / LayoutParameters.buildingWidth, 2));
        }

        /// <summary>
        /// Cuts the node's region in turn at each length in subBlockWidth. Each cut line spans the
        /// node's original bounds but is applied to the part still remaining. The first piece of
        /// each cut goes into the result, and the second, when there is one, becomes the part cut
        /// next. A degenerate line adds the remaining part unchanged.
        /// </summary>
        public List<Polygon> SplitBisectPolygon(Node _curNode, List<double> subBlockWidth)
        {
            int _splitDirection = (_curNode.Operator == operators[0]) ? 1 : 0;
            Polygon[] polyRegions;
            List<Polygon> resultList = new List<Polygon>();
            Line2D subDLine;
            Polygon currentRegion = new Polygon(_curNode.Region.Vertices);

            for (int i = 0; i < subBlockWidth.Count; i++)
            {
                // The split value is always computed from the node, not from the shrinking
                // remainder, which is why the lengths passed in are cumulative.
                var split_dist = _curNode.CalculateSplitValueWithLength(subBlockWidth[i]);
                if (1 == _splitDirection)
                {
                    // split for vertically
                    subDLine = new Line2D(_curNode.Region.Bounds.TopLeft.X, split_dist,
                                                                 _curNode.Region.Bounds.BottomRight.X, split_dist);
                }
                else
                {
                    subDLine = new Line2D(split_dist, _curNode.Region.Bounds.TopLeft.Y,
                                                                    split_dist, _curNode.Region.Bounds.BottomRight.Y);
                }

                if (double.IsNaN(subDLine.Length) || subDLine.Length == 0)
                {
                    polyRegions = new[] { currentRegion };

                    if (polyRegions.Length > 1)
                    {
                        currentRegion = polyRegions[1];
                    }
                    else
                    {
                        currentRegion = polyRegions[0];
                    }
                }
                else
                {
                    Line2D[] intersectLines;
                    //Why wouldn't the subLine = intersectingLines[0]? 
                    //Answer: Because the division line at this time is first cut later will be second one, so it has to be replaced
                    subDLine = currentRegion.IntersectsWith(subDLine, out intersectLines);

                    // split the polygon
                    polyRegions = currentRegion.CalculateSplitPolygons(intersectLines);
                    // When the cut yields nothing, the node's whole region is used as the piece.
                    if (polyRegions.Length < 1)
                    {
                        polyRegions = new Polygon[1];
                        polyRegions[0] = (_curNode.Region);
                    }

                    polyRegions[0].rotatedAngle = _curNode.Region.rotatedAngle;
                    // The remaining part is rebuilt as a new Polygon from the piece's vertices, so
                    // the next cut works on a separate object from the piece added to the result.
                    currentRegion = new Polygon(polyRegions[0].Vertices);

                    if (polyRegions.Length > 1)
                    {
                        polyRegions[1].rotatedAngle = _curNode.Region.rotatedAngle;
                        currentRegion = new Polygon(polyRegions[1].Vertices);
                    }
                }
                resultList.Add(polyRegions[0]);
            }
            return resultList;
        }

        /// <summary>
        /// Collects the leaf's street edges by comparing its edges with every edge of its root
        /// region. An edge that follows a root edge counts as a street edge unless it also follows
        /// one of the root's marked boundary edges, and it is added again for each further root
        /// edge it follows. The node places buildings inside RootBuildable only when at least one
        /// street edge is found.
        /// </summary>
        private void CalculateBuildings(Node _curNode)
        {
            List<Line2D> streetEdges = new List<Line2D>();
            List<Line2D> parcelEdges = new List<Line2D>();

            for (int i = 0; i < _curNode.RootRegion.Edges.Length; i++)
            {
                for (int j = 0; j < _curNode.Region.Edges.Length; j++)
                {
                    if (checkQuasiCollinear(_curNode.RootRegion.Edges[i], _curNode.Region.Edges[j], 1 * LayoutParameters.scalingFactor, 0.0100))
                    {
                        bool boundaryEdge = false;
                        for (int k = 0; k < _curNode.RootRegion.edgesOnBoundaryIdx.Count; k++)
                        {
                            boundaryEdge = checkQuasiCollinear(_curNode.RootRegion.Edges[_curNode.RootRegion.edgesOnBoundaryIdx[k]], _curNode.Region.Edges[j], 1 * LayoutParameters.scalingFactor, 0.0100);

                            if (boundaryEdge == true)
                            {
                                break;
                            }
                        }

                        if (boundaryEdge == false)
                        {
                            streetEdges.Add(_curNode.Region.Edges[j]);
                        }
                    }
                    else
                    {
                        parcelEdges.Add(_curNode.Region.Edges[j]);
                    }
                }
            }

            if (streetEdges.Count > 0)
            {
                _curNode.CalculateBuildings(streetEdges, this.LayoutParameters, _curNode.RootBuildable);
            }
        }

        /// <summary>
        /// Writes the tree in prefix form: a node with both children as operator(left)(right), any
        /// other node as its operator alone. Example: an 'H' root over two leaves gives H(o)(o); a
        /// node with only a left child is written without that child's subtree.
        /// </summary>
        private void SetSyntax(Node _curNode)
        {
            if (_curNode.LeftChild != null && _curNode.RightChild != null)
            {
                Syntax += _curNode.Operator + "(";
                SetSyntax(_curNode.LeftChild);
                Syntax += ")(";
                SetSyntax(_curNode.RightChild);
                Syntax += ")";
            }
            else
            {
                Syntax += _curNode.Operator;
            }
        }

        /// <summary>
        /// Returns the vertex arrays of Polygons in order; each entry is the polygon's own Vertices
        /// array, so changes to an entry show up in the polygon.
        /// </summary>
        public OpenTK.Vector2d[][] ToPolygons()
        {
            OpenTK.Vector2d[][] polygons = new Vector2d[this.Polygons.Count][];
            for (int i = 0; i < this.Polygons.Count; i++)
            {
                polygons[i] = Polygons[i].Vertices;
            }
            return polygons;
        }

        /// <summary>
        /// Undoes a rotation by turning every vertex about the origin by -angle, in place on the
        /// given polygon, which is also the return value. Its rotatedAngle is set to 0 and Edges
        /// and Bounds are rebuilt. An angle within rotationEpsilon leaves the polygon untouched.
        /// Example: a region rotated by -PI/6 is turned by +PI/6.
        /// </summary>
        public Polygon rotateRegionBack(double angle, Polygon _region, double rotationEpsilon)
        {
            Polygon result = _region;
            var _angle = angle;
            if (Math.Abs(_angle) > rotationEpsilon)
            {
                double rotateAngle = -_angle;
                for (int j = 0; j < result.Vertices.Length; j++)
                {
                    Vector2d posVector = result.Vertices[j];
                    double rotated_x = posVector.X * Math.Cos(rotateAngle) - posVector.Y * Math.Sin(rotateAngle);
                    double rotated_y = posVector.X * Math.Sin(rotateAngle) + posVector.Y * Math.Cos(rotateAngle);

                    result.Vertices[j] = new Vector2d(rotated_x, rotated_y);
                    result.rotatedAngle = 0;

                }

                result.Edges = GeoAlgorithms2D.ConnectPoints(true, result.Vertices);
                result.Bounds = GeoAlgorithms2D.BoundingBoxAdjusted(result.Vertices);

            }

            return result;
        }

        /// <summary>
        /// Chooses the cut for a street edge. When half its length is at least buildingWidth, an
        /// edge pointing between 45 and 135 degrees up or down gets 'H' and any other edge gets
        /// 'V', so the cut runs across the edge and each half keeps frontage on it; shorter edges
        /// give terminal. Example: with width 20, a vertical edge of length 50 has half 25, so 'H';
        /// a length of 30 gives 15, so terminal.
        /// </summary>
        public char checkBuildingPlacement(Line2D subDLine)
        {
            double halfLength = subDLine.Length * _splitRate;
            double minAngle1 = -Math.PI * 3 / 4;
            double maxAngle1 = -Math.PI / 4;
            double minAngle2 = Math.PI / 4;
            double maxAngle2 = Math.PI * 3 / 4;
            double minWidth = LayoutParameters.buildingWidth;

            for (int i = 0; i < Root.Region.Edges.Length; i++)
            {
                if (checkQuasiCollinear(subDLine, Root.Region.Edges[i], LayoutParameters.StreetOffset, 0.01))
                {
                    break;
                }
            }

            if (halfLength >= minWidth)
            {
                if ((subDLine.Angle > minAngle1 && subDLine.Angle < maxAngle1) || (subDLine.Angle > minAngle2 && subDLine.Angle < maxAngle2))
                {
                    return operators[0];
                }
                return operators[1];
            }
            return terminal;
        }

        /// <summary>
        /// Same angle rule as checkBuildingPlacement, but the edge must be strictly longer than the
        /// given length and not approximately equal to it; with width 20, an edge of 20 is terminal
        /// and one of 40 is split.
        /// </summary>
        public char SplitBasedOnExactLength(Line2D subDLine, double splittedSubDLineLength)
        {
            double minAngle1 = -Math.PI * 3 / 4;
            double maxAngle1 = -Math.PI / 4;
            double minAngle2 = Math.PI / 4;
            double maxAngle2 = Math.PI * 3 / 4;

            if (splittedSubDLineLength < subDLine.Length && !Approximately.Equal(splittedSubDLineLength, subDLine.Length))
            {
                if ((subDLine.Angle > minAngle1 && subDLine.Angle < maxAngle1) || (subDLine.Angle > minAngle2 && subDLine.Angle < maxAngle2))
                {
                    return operators[0];
                }
                return operators[1];
            }
            return terminal;
        }

        /// <summary>
        /// Two lines count as lying along each other when their intersection relation is Collinear,
        /// or when their directions agree within epsilon_angle and their distance is below
        /// epsilon_dist. The direction difference is absolute, so near PI means opposite directions
        /// and near 2PI means the same direction across the angle wrap: -3.14 and 3.14 differ by
        /// 6.28, which is within 0.01 of 2PI.
        /// </summary>
        private bool checkQuasiCollinear(Line2D line1, Line2D line2, double epsilon_dist, double epsilon_angle)
        {
            Line2DRelation _rel = line1.getLine2DIntersection(line2).Relation;

            double angle = Math.Abs(line1.Angle - line2.Angle);
            bool parallel = false;
            if (angle > Math.PI / 2)
            {
                if (Math.Abs(angle - Math.PI) < epsilon_angle || 2 * Math.PI - angle < epsilon_angle)
                {
                    parallel = true;
                }
            }

            else
            {
                if (angle < epsilon_angle)
                {
                    parallel = true;
                }
            }

            if (_rel == Line2DRelation.Collinear || (parallel == true && (line1.DistanceToLine(line2)) < epsilon_dist))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same parallel test as checkQuasiCollinear, but it accepts lines at least
        /// min_epsilon_dist apart; an intersection relation of Parallel or Collinear is accepted
        /// with no distance check at all.
        /// </summary>
        private bool checkQuasiParallelStreets(Line2D line1, Line2D line2, double min_epsilon_dist, double epsilon_angle)
        {
            Line2DRelation _rel = line1.getLine2DIntersection(line2).Relation;

            double angle = Math.Abs(line1.Angle - line2.Angle);
            bool parallel = false;
            if (angle > Math.PI / 2)
            {
                if (Math.Abs(angle - Math.PI) < epsilon_angle || 2 * Math.PI - angle < epsilon_angle)
                {
                    parallel = true;
                }
            }

            else
            {
                if (angle < epsilon_angle)
                {
                    parallel = true;
                }
            }

            if (_rel == Line2DRelation.Parallel || _rel == Line2DRelation.Collinear || (parallel == true && (line1.DistanceToLine(line2)) >= min_epsilon_dist))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Tries the last street edge with checkBuildingPlacement; when that gives terminal, it
        /// removes the edge from the caller's list and tries the new last one, returning terminal
        /// once the list is used up. The list must not be empty on entry, and it is shortened in
        /// place.
        /// </summary>
        private char checkEdge4Slicing(List<Line2D> streetEdges)
        {
            // if f(prevBlock.LongestEdge) == "empty" then subD along to prevBlock.shotEdge direction
            char slicingDirection = checkBuildingPlacement(streetEdges.Last());
            if (slicingDirection == terminal)
            {
                streetEdges.RemoveAt(streetEdges.Count - 1);
                if (streetEdges.Count > 0)
                {
                    slicingDirection = checkEdge4Slicing(streetEdges);
                    return slicingDirection;
                }
                else
                {
                    return slicingDirection;
                }
            }
            return slicingDirection;
        }

        // This is a preperation for further optimization.
        public void ParcelShapeRectification(Node parcel)
        {
            if (parcel.IsLeaf()) // Only modified while the plot is a leaf
            {
                List<Line2D> minEdges = parcel.Region.minBounds.Edges;
                if (minEdges[0].Length > minEdges[1].Length)
                {
                    double width = minEdges[0].Length;
                    _ = 2 * this.LayoutParameters.buildingWidth;
                }
                else
                {
                    double width = minEdges[1].Length;
                    _ = 2 * this.LayoutParameters.buildingWidth;
                }

            }
        }

        /// <summary>
        /// Numbers the leaves by list position and links, in both directions, each leaf with
        /// another leaf that shares its parent. A leaf left without such a partner gets a one-way
        /// link instead: a left child is linked to the leftmost leaf under its parent's right
        /// child, and a right child to the rightmost leaf under its parent's left child.
        /// </summary>
        public void DefineLeavesSiblings()
        {
            for (int i = 0; i < Leaves.Count; i++)
            {
                Leaves[i].LeafIdx = i;
            }

            List<Node> leaves1 = new List<Node>(Leaves);
            for (int i = 0; i < Leaves.Count; i++)
            {
                if (!Leaves[i].Paired)
                {
                    int curIdx = -1;
                    // The leaf is taken out of the search list before searching so that it cannot
                    // pair with itself; if no partner turns up, it is put back at the end so it
                    // reaches the fallback pass.
                    leaves1.Remove(Leaves[i]);
                    for (int j = 0; j < leaves1.Count; j++)
                    {
                        if (Leaves[i].Parent == leaves1[j].Parent)
                        {
                            Leaves[i].Sibling = leaves1[j];
                            // Leaves is indexed by LeafIdx, which equals the list position
                            // assigned above, so this reaches the partner's entry in Leaves.
                            Leaves[leaves1[j].LeafIdx].Sibling = Leaves[i];
                            Leaves[i].Paired = true;
                            Leaves[leaves1[j].LeafIdx].Paired = true;
                            curIdx = j;
                            break;
                        }
                    }

                    if (curIdx < 0)
                    {
                        leaves1.Add(Leaves[i]);
                        continue;
                    }

                    // The partner is removed as well; it is already marked Paired, so the outer
                    // loop skips it.
                    leaves1.RemoveAt(curIdx);
                }
            }
            if (leaves1.Count > 0)
            {
                foreach (var item in leaves1)
                {
                    // Each fallback leaf needs a parent whose other child exists, and descending
                    // through LeftChild or RightChild expects every non-leaf on the way to have
                    // that child.
                    if (item == item.Parent.LeftChild)
                    {
                        Node curNode = item.Parent.RightChild;
                        while (curNode.IsLeaf() == false)
                        {
                            curNode = curNode.LeftChild;
                        }

                        Leaves[item.LeafIdx].Sibling = curNode;
                        Leaves[item.LeafIdx].Paired = true;
                    }
                    else
                    {
                        Node curNode = item.Parent.LeftChild;
                        while (curNode.IsLeaf() == false)
                        {
                            curNode = curNode.RightChild;
                        }

                        Leaves[item.LeafIdx].Sibling = curNode;
                        Leaves[item.LeafIdx].Paired = true;
                    }
                }            
            }
        }

        /// <summary>
        /// Writes one tab-separated line per leaf, with its LeafIdx and, when set, its sibling's
        /// LeafIdx, to parcel_clusters.txt in the desktop folder, replacing any earlier file. Run
        /// DefineLeavesSiblings first so that the indices and siblings exist.
        /// </summary>
        public void PrintLeaveClusters()
        {
            using (System.IO.StreamWriter file = new System.IO.StreamWriter(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + @"\parcel_clusters.txt", false))
            {
                file.WriteLine("LeafIdx" + "\t" + "siblingIdx");
                foreach (Node node in Leaves)
                {
                    file.Write(node.LeafIdx + "\t");
                    if (node.Sibling != null)
                    {
                        file.Write(node.Sibling.LeafIdx + "\t");
                    }
                    file.WriteLine();
                }
            }
        }
    }
}
