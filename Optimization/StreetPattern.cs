/*
 * Grows street networks as planar line graphs, either as a QuickGraph undirected graph of Vector2d
 * points (QGraph) driven by an instruction tree, or as a Tektosyne Subdivision (Graph) driven by
 * the instruction tree or by per-vertex DataNode growth values kept in _refNodes. Each growth step
 * picks a parent vertex, bisects the widest free angle between its existing streets and places a
 * new endpoint. It then snaps that endpoint to nearby vertices or edges within _minDist, splits
 * crossed edges, clips to the border polygons and can test slope against a height grid. The
 * cleanup methods merge vertex clusters, drop dead ends that nearly touch an edge and fold
 * junctions lying close to an edge into it, rebuilding the Subdivision from its lines where
 * topology changes. QGraph must be filled by SubdivisionToQGraph or a QuickGraph growth method
 * before CleanUp runs, and the first constructor writes the static ControlParameters.MaxChilds and
 * MaxSlope that all growth code reads.
 */
using ZalmeVan.Evaluation;
using ZalmeVan.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Tektosyne.Collections;
using Tektosyne.Geometry;
using QuickGraph;
using OpenTK;
using System.Diagnostics;
using Tektosyne;
using ZalmeVan.UrbanPattern;

namespace ZalmeVan.Optimization
{
    /// <summary>
    /// Holds the growth settings, the border polygons, the optional height grid and both graph
    /// forms. The Subdivision methods also keep _refNodes keyed by the exact coordinates of Graph
    /// vertices, so any code that moves, merges or rebuilds vertices must move or add the matching
    /// DataNode entries the way the methods below do.
    /// </summary>
    [Serializable]
    public class StreetPattern
    {
        /// <summary>
        /// Together with _rotSymmetryR, picks how GrowStreetPatternBasic mixes a random share of a
        /// vertex's AngleToGrow into the growth direction; when both are false the full AngleToGrow
        /// is added.
        /// </summary>
        private bool _rotSymmetryL;
        private bool _rotSymmetryR;
        /// <summary>
        /// Snapping radius in coordinate units: endpoints closer than this to a vertex or edge are
        /// moved onto it, and cleanup merges points within it. The QuickGraph growth methods lower
        /// it to 1 while seeding and restore it afterwards.
        /// </summary>
        private double _minDist = ControlParameters.MinDistance;
        /// <summary>
        /// Smallest free angular gap, in degrees, at a parent vertex that still allows a new
        /// branch; with the default of 80, a vertex whose streets leave no gap of at least 80
        /// degrees gets no new street.
        /// </summary>
        private double _minAngle = 80;
        /// <summary>
        /// Growth boundary: AddGraphElements refuses endpoints outside it, and AddGraphElement
        /// seeds its edges into the graph and clips segments at them.
        /// </summary>
        private Poly2D _border;
        /// <summary>
        /// Slightly wider polygon that snapped positions must fall inside; when it is null the
        /// snapping passes in AddGraphElement move nothing and the outside-border clipping is
        /// skipped.
        /// </summary>
        private Poly2D _outerBorder;
        /// <summary>
        /// Growth data per Subdivision vertex, found by exact PointD equality, so a vertex moved by
        /// even a tiny amount loses its entry unless it is re-keyed.
        /// </summary>
        private Dictionary<PointD, DataNode> _refNodes;
        /// <summary>
        /// Height grid indexed [row, column], with the row following Y and the column following X;
        /// the cell spacing is read from entries [0,0] and [1,1], so the grid needs at least two
        /// rows and two columns.
        /// </summary>
        private Vector3d[,] _topoPoints;
        /// <summary>
        /// Point filters that AddGraphElement runs in list order on each proposed endpoint, each
        /// receiving the parent point and the previous filter's result.
        /// </summary>
        List<Func<Vector2d, Vector2d, Vector2d>> _customFunctions;
        /// <summary>
        /// Subdivision used by GrowStreetPatternSubdiv, GrowStreetPatternBasic, ConnectNew and the
        /// Subdivision cleanup; several methods replace it with a new instance rebuilt from its
        /// lines, so references to an older instance go stale.
        /// </summary>
        public Subdivision Graph { get; set; }
        /// <summary>
        /// QuickGraph form of the network, set by SubdivisionToQGraph or by the two
        /// instruction-driven QuickGraph methods and edited in place by CleanUp.
        /// </summary>
        public UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> QGraph { get; set; }



        /// <summary>
        /// Sets every growth parameter, including the static ControlParameters.MaxChilds and
        /// MaxSlope, which all StreetPattern instances share. A null border leaves both border
        /// polygons null, and a null outer border becomes the border grown by Offset(1). The
        /// default maxHighDiff of Int32.MaxValue turns the slope test off, because both slope
        /// checks require MaxSlope to be below that value.
        /// </summary>
        public StreetPattern(int mE, int rA, double mD, double mA, int maxL, int minL, bool rSL, bool rSR, Poly2D bord, Poly2D outerBorder = null, 
            int maxHighDiff = Int32.MaxValue, Vector3d[,] topoPoints = null, List<Func<Vector2d, Vector2d, Vector2d>> customFunctions = null){
            ControlParameters.MaxChilds = mE;
            _minDist = mD;
            _minAngle = mA;
            _rotSymmetryL = rSL;
            _rotSymmetryR = rSR;

            if (bord != null){
                _border = bord;
                if(outerBorder != null){
                    _outerBorder = outerBorder;
                }
                else{
                    // Offset is applied to the clone, so _border itself keeps its shape.
                    _outerBorder = _border.Clone();
                    _outerBorder.Offset(1);
                }
            }
            Graph = new Subdivision();
            // Starts empty; AddEdge, SetNextDataNode, ConnectNew and the cleanup methods fill it.
            _refNodes = new Dictionary<PointD, DataNode>();
            _topoPoints = topoPoints;
            ControlParameters.MaxSlope = maxHighDiff;
            _customFunctions = customFunctions;
        }

        /// <summary>
        /// Lighter constructor that leaves _minDist at ControlParameters.MinDistance, _minAngle at
        /// 80, both symmetry flags false and the static ControlParameters values unchanged.
        /// </summary>
        public StreetPattern(Poly2D bord, Poly2D outerBorder = null, Vector3d[,] topoPoints = null, List<Func<Vector2d, Vector2d, Vector2d>> customFunctions = null){
            if (bord != null){
                _border = bord;
                if (outerBorder != null){
                    _outerBorder = outerBorder;
                }
                else{
                    _outerBorder = _border.Clone();
                    _outerBorder.Offset(1);
                }
            }
            Graph = new Subdivision();
            _refNodes = new Dictionary<PointD, DataNode>();
            _topoPoints = topoPoints;
            _customFunctions = customFunctions;
        }

        /// <summary>
        /// Replaces QGraph with a graph holding one edge per line of Graph, converting Tektosyne
        /// points to OpenTK vectors. AddVerticesAndEdge adds endpoints that are not yet vertices,
        /// so line ends become shared vertices where their coordinates match exactly.
        /// </summary>
        public void SubdivisionToQGraph(){
            QGraph = new UndirectedGraph<Vector2d,UndirectedEdge<Vector2d>>();
            LineD[] lines = Graph.ToLines();
            for(int i =0; i < lines.ToArray().Count(); i++){
                UndirectedEdge<Vector2d> curEdge = new UndirectedEdge<Vector2d>(lines[i].Start.ToVector2D(), lines[i].End.ToVector2D());
                QGraph.AddVerticesAndEdge(curEdge);
            }
        }

        /// <summary>
        /// Builds a new QuickGraph network in QGraph. Border edges and initial streets are seeded
        /// first, then the instruction nodes are processed once, in list order, each growing at
        /// most one new street from its parent's current Position. Because a child reads its
        /// parent's Closed flag and Position, which AddGraphElement updates, parents have to come
        /// before their children in instructTree.Nodes. Graph and _refNodes are not touched.
        /// </summary>
        public void GrowStreetPatternNew(InstructionTreePisa instructTree, UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> iniStreets){
            // The false argument disallows parallel edges between the same two vertices.
            UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> curGraph = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>(false);
            // Clearing Closed lets the same tree be grown again; Divider values are kept, so
            // earlier random quarter-turn choices repeat.
            foreach(InstructionNodeAbsolute curInstructNode in instructTree.Nodes){
                curInstructNode.Closed = false;
            }
            // Seed geometry is inserted with a snapping radius of 1 so it is barely moved; the
            // real radius is put back before any instruction node grows.
            double curMinDist = _minDist;
            _minDist = 1;
            if(_border != null){
                foreach(Line2D edge in _border.Edges){
                    UndirectedEdge<Vector2d> curEdge = new UndirectedEdge<Vector2d>(edge.Start, edge.End);
                    // isBorderEdge set to true keeps the custom functions and the slope test from
                    // altering or rejecting border edges.
                    AddGraphElement(edge.Start, edge.End, null, curGraph, true);
                }
            }

            foreach(UndirectedEdge<Vector2d> streetEdge in iniStreets.Edges){
                // If the edge count did not change, nothing new was added, so the edge is tried
                // once more with its ends swapped, making the other end the anchor that is snapped
                // onto existing edges first.
                int currCnt = curGraph.EdgeCount;
                AddGraphElement(streetEdge.Source, streetEdge.Target, null, curGraph);
                if(currCnt == curGraph.EdgeCount){
                    AddGraphElement(streetEdge.Target, streetEdge.Source, null, curGraph);
                }
            }
            _minDist = curMinDist;
            for (int l = 0; l < (instructTree.Nodes).Count; l++){
                bool nodeAdded = true;
                InstructionNodeAbsolute curInstructNode = instructTree.Nodes[l];
                InstructionNodeAbsolute parentInstructNode = instructTree.Nodes.Find(InstructionNodeAbsolute =>
                    InstructionNodeAbsolute.Index == curInstructNode.ParentIndex);
                // The non-short-circuit | admits roots and nodes whose parent exists. Roots then
                // match neither branch below, so they never grow and only serve as anchors whose
                // Position their children read. A node whose ParentIndex names no node is skipped
                // and stays open.
                if (curInstructNode.ParentIndex < 0 | parentInstructNode != null){
                    // A closed parent closes the child, so a stopped branch stops its whole
                    // subtree as the loop moves forward.
                    if (curInstructNode.ParentIndex >= 0 && parentInstructNode.Closed == true){
                        curInstructNode.Closed = true;
                    }
                    else if (curInstructNode.ParentIndex >= 0 && parentInstructNode.Closed == false){
                        Vector2d parentPt = parentInstructNode.Position;
                        int conn = 0;
                        // Degree of the parent's point in the graph built so far, or 0 when the
                        // point is not a vertex yet.
                        if (curGraph.ContainsVertex(parentPt)){
                            conn = curGraph.AdjacentDegree(parentPt);
                        }
                        // A parent that already has MaxConnectivity streets is closed together
                        // with this child.
                        if (conn >= parentInstructNode.MaxConnectivity){
                            parentInstructNode.Closed = true;
                            curInstructNode.Closed = true;
                        }
                        else{
                            double maxAngle = 0; 
                            double angleToGrow = 0;
                            List<double> angles = new List<double>();
                            Vector2d lastPt = new Vector2d();
                            // lastPt is the reference direction that all angles are measured from.
                            // For a child of a root it is the parent's first neighbour in the
                            // graph, and a parent with no neighbours makes the node be skipped
                            // while staying open; otherwise it is the grandparent's current
                            // Position, the point the branch came from.
                            if (parentInstructNode.ParentIndex == -1)
                            {
                                List<Vector2d> parSuc = curGraph.GetNeighbors(parentPt);
                                if (parSuc.Count == 0) { continue; }
                                lastPt = parSuc[0];
                            }
                            else
                            {
                                lastPt = instructTree.Nodes.Find(InstructionNodeAbsolute =>
                                    InstructionNodeAbsolute.Index == parentInstructNode.ParentIndex).Position;
                            }

                            List<Vector2d> neighbours = curGraph.GetNeighbors(parentPt);
                            int nC = neighbours.Count;

                            // With one street at the parent, the new street continues straight
                            // ahead, 180 degrees from lastPt.
                            if (nC == 1){
                                angleToGrow = 180;
                            }
                            else{
                                // Angles from lastPt to every neighbour except the first are
                                // turned from radians into degrees and moved into the range 0 to
                                // 360.
                                for (int i = 1; i < nC; i++){
                                    Vector2d curNode = neighbours[i];
                                    double clockWiseAng = GeoAlgorithms2D.AngleBetween(lastPt, curNode, parentPt);
                                    clockWiseAng = 180 / Math.PI * clockWiseAng;
                                    if (clockWiseAng < 0){
                                        clockWiseAng = 360 + clockWiseAng;
                                    }
                                    angles.Add(clockWiseAng);
                                    if (clockWiseAng > maxAngle){
                                        maxAngle = clockWiseAng;
                                    }
                                }
                                // Adding 0 and 360 as bounds lets the gaps on both sides of lastPt
                                // take part, so the sorted list describes every free sector around
                                // the parent.
                                angles.Add(0);
                                angles.Add(360);
                                angles.Sort((y, x) => y.CompareTo(x));

                                // Finds the widest gap between consecutive sorted angles and the
                                // index of its lower bound. Example: neighbours at 90 and 200 give
                                // [0, 90, 200, 360] with gaps 90, 110 and 160, so curMaxAng is 160
                                // with curMaxAngIdx 2, and angleToGrow below becomes 160 / 2 + 200
                                // = 280.
                                double curMaxAng = angles[1];
                                int curMaxAngIdx = 0;
                                for (int i = 2; i < angles.Count; i++){
                                    double tmpAng = angles[i] - angles[i - 1];
                                    if (curMaxAng < tmpAng){
                                        curMaxAng = tmpAng;
                                        curMaxAngIdx = i - 1;
                                    }
                                }

                                // A widest gap below _minAngle leaves no room, and the node is
                                // closed further down.
                                if (curMaxAng < _minAngle){
                                    nodeAdded = false;
                                }
                                // A gap of 260 degrees or more is not simply bisected; instead a
                                // random count of quarter turns is drawn once per node and stored
                                // in Divider. Example: a 300 degree gap gives a divider of
                                // Ceiling(300 / 90) = 4, and Next(4) returns 0 to 3. curMaxAng
                                // then becomes 90, 180, 270 or 360, so the street leaves 45, 90,
                                // 135 or 180 degrees past the gap's lower bound.
                                if (curMaxAng >= 260){
                                    short divider = Convert.ToInt16(Math.Ceiling(curMaxAng / 90));
                                    if (curInstructNode.Divider == -1){
                                        curInstructNode.Divider = InstructionTreePisa.Rnd.Next(divider);
                                    }
                                    curMaxAng = 90 + curInstructNode.Divider * 90;
                                }
                                angleToGrow = (curMaxAng / 2) + angles[curMaxAngIdx];
                            }

                            if (nodeAdded){
                                // lastPt is rotated around the parent by the bisector plus the
                                // node's own Angle offset to give the direction, and Move with the
                                // node's Length sets how far along it the new point lies.
                                // AddGraphElement then snaps, clips and inserts the point, and on
                                // success records it in the node's Position.
                                Vector2d newPt = GeoAlgorithms2D.RotatePoint(parentPt, lastPt, 
                                    GeoAlgorithms2D.DegreeToRadian(angleToGrow + curInstructNode.Angle));
                                newPt = parentPt.Move(newPt, curInstructNode.Length);
                                AddGraphElement(newPt, parentPt, curInstructNode, curGraph);
                            }
                            else{
                                curInstructNode.Closed = true;
                            }
                        }
                    }
                }
            }
            // The grown graph replaces QGraph.
            QGraph = curGraph;
            List<UndirectedEdge<Vector2d>> testEdges = curGraph.Edges.ToList();
            List<Line2D> testEdgesL = new List<Line2D>();
            foreach(UndirectedEdge<Vector2d> edge in testEdges){
                testEdgesL.Add(new Line2D(edge.Source, edge.Target));
            }
            for (int i = 0; i < testEdges.Count; i++){
                UndirectedEdge<Vector2d> testEdge = testEdges[i];
                bool doNotAdd = false;
                if(GeoAlgorithms2D.IntersectLines(new Line2D(testEdge.Source, testEdge.Target), testEdgesL.ToArray()).Count != 0){
                    doNotAdd = true;
                }
                if (!curGraph.ContainsVertex(testEdge.Source) | !curGraph.ContainsVertex(testEdge.Target)){
                    doNotAdd = true;
                }
                var otherDir = curGraph.Edges.ToList().Find(x => x.Source == testEdge.Target && x.Target == testEdge.Source);
                if (otherDir != null){
                    doNotAdd = true;
                }
            }
        }

        /// <summary>
        /// Function to compute line subdivisions based on a pre-defined parent network
        /// and a starting point.
        /// </summary>
        /// <param name="instructTree">The line subdivision tree/networks.</param>
        /// <param name="iniStreets">The initial starting network.</param>
        public void GrowStreetPatternWithParcels(InstructionTreePisa instructTree, UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> iniStreets){
            // Runs the same seeding and per-node growth as GrowStreetPatternNew on a fresh graph
            // that forbids parallel edges, and likewise leaves its result in QGraph.
            UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> curGraph = new UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>>(false);
            foreach (InstructionNodeAbsolute curInstructNode in instructTree.Nodes){
                curInstructNode.Closed = false;
            }
            double curMinDist = _minDist;
            // The seed border and streets are inserted with a radius of 1, and the configured
            // radius returns before growth, so instruction nodes snap with the full _minDist.
            _minDist = 1;
            if (_border != null){
                foreach (Line2D edge in _border.Edges){
                    UndirectedEdge<Vector2d> curEdge = new UndirectedEdge<Vector2d>(edge.Start, edge.End);
                    AddGraphElement(edge.Start, edge.End, null, curGraph, true);
                }
            }

            foreach (UndirectedEdge<Vector2d> streetEdge in iniStreets.Edges){
                int currCnt = curGraph.EdgeCount;
                AddGraphElement(streetEdge.Source, streetEdge.Target, null, curGraph);
                // An unchanged count means the first orientation added nothing; swapping Source
                // and Target makes the call snap the other end first.
                if (currCnt == curGraph.EdgeCount){
                    AddGraphElement(streetEdge.Target, streetEdge.Source, null, curGraph);
                }
            }
            _minDist = curMinDist;
            for (int l = 0; l < (instructTree.Nodes).Count; l++){
                bool nodeAdded = true;
                InstructionNodeAbsolute curInstructNode = instructTree.Nodes[l];
                InstructionNodeAbsolute parentInstructNode = instructTree.Nodes.Find(InstructionNodeAbsolute =>
                    InstructionNodeAbsolute.Index == curInstructNode.ParentIndex);
                // Roots and nodes with a found parent get here; roots fall through both branches
                // below, and nodes with a missing parent are skipped.
                if (curInstructNode.ParentIndex < 0 | parentInstructNode != null)
                {
                    if (curInstructNode.ParentIndex >= 0 && parentInstructNode.Closed == true)
                    {
                        curInstructNode.Closed = true;
                    }
                    else if (curInstructNode.ParentIndex >= 0 && parentInstructNode.Closed == false)
                    {
                        Vector2d parentPt = parentInstructNode.Position;
                        int conn = 0;
                        if (curGraph.ContainsVertex(parentPt))
                        {
                            conn = curGraph.AdjacentDegree(parentPt);
                        }
                        // Reaching the parent's MaxConnectivity stops both the parent and this
                        // child for the rest of the pass.
                        if (conn >= parentInstructNode.MaxConnectivity)
                        {
                            parentInstructNode.Closed = true;
                            curInstructNode.Closed = true;
                        }
                        else
                        {
                            double maxAngle = 0;
                            double angleToGrow = 0;
                            List<double> angles = new List<double>();
                            Vector2d lastPt = new Vector2d();
                            if (parentInstructNode.ParentIndex == -1)
                            {
                                List<Vector2d> parSuc = curGraph.GetNeighbors(parentPt);
                                // continue skips the node without closing it; since the loop only
                                // moves forward, the node is not retried in this pass.
                                if (parSuc.Count == 0) { continue; }
                                lastPt = parSuc[0];
                            }
                            else
                            {
                                lastPt = instructTree.Nodes.Find(InstructionNodeAbsolute =>
                                    InstructionNodeAbsolute.Index == parentInstructNode.ParentIndex).Position;
                            }

                            List<Vector2d> neighbours = curGraph.GetNeighbors(parentPt);
                            int nC = neighbours.Count;

                            if (nC == 1)
                            {
                                angleToGrow = 180;
                            }
                            else
                            {
                                for (int i = 1; i < nC; i++)
                                {
                                    Vector2d curNode = neighbours[i];
                                    double clockWiseAng = GeoAlgorithms2D.AngleBetween(lastPt, curNode, parentPt);
                                    clockWiseAng = 180 / Math.PI * clockWiseAng;
                                    if (clockWiseAng < 0)
                                    {
                                        clockWiseAng = 360 + clockWiseAng;
                                    }
                                    angles.Add(clockWiseAng);
                                    if (clockWiseAng > maxAngle)
                                    {
                                        maxAngle = clockWiseAng;
                                    }
                                }
                                // Example: a parent whose other neighbour sits at 270 degrees
                                // gives [0, 270, 360] and a widest gap of 270 from index 0, which
                                // triggers the quarter-turn rule below instead of a 135 degree
                                // bisector.
                                angles.Add(0);
                                angles.Add(360);
                                angles.Sort((y, x) => y.CompareTo(x));

                                double curMaxAng = angles[1];
                                int curMaxAngIdx = 0;
                                for (int i = 2; i < angles.Count; i++)
                                {
                                    double tmpAng = angles[i] - angles[i - 1];
                                    if (curMaxAng < tmpAng)
                                    {
                                        curMaxAng = tmpAng;
                                        curMaxAngIdx = i - 1;
                                    }
                                }

                                if (curMaxAng < _minAngle)
                                {
                                    nodeAdded = false;
                                }
                                // Divider is drawn only while it is -1, so repeated runs of the
                                // same tree reuse the same quarter-turn choice.
                                if (curMaxAng >= 260)
                                {
                                    short divider = Convert.ToInt16(Math.Ceiling(curMaxAng / 90));
                                    if (curInstructNode.Divider == -1)
                                    {
                                        curInstructNode.Divider = InstructionTreePisa.Rnd.Next(divider);
                                    }
                                    curMaxAng = 90 + curInstructNode.Divider * 90;
                                }
                                angleToGrow = (curMaxAng / 2) + angles[curMaxAngIdx];
                            }

                            if (nodeAdded)
                            {
                                // Rotating lastPt about the parent makes the direction relative to
                                // where the branch came from, not to the coordinate axes.
                                Vector2d newPt = GeoAlgorithms2D.RotatePoint(parentPt, lastPt,
                                    GeoAlgorithms2D.DegreeToRadian(angleToGrow + curInstructNode.Angle));
                                newPt = parentPt.Move(newPt, curInstructNode.Length);
                                AddGraphElement(newPt, parentPt, curInstructNode, curGraph);
                            }
                            else
                            {
                                curInstructNode.Closed = true;
                            }
                        }
                    }
                }
            }
            // QGraph receives the grown graph.
            QGraph = curGraph;
            List<UndirectedEdge<Vector2d>> testEdges = curGraph.Edges.ToList();
            List<Line2D> testEdgesL = new List<Line2D>();
            foreach (UndirectedEdge<Vector2d> edge in testEdges)
            {
                testEdgesL.Add(new Line2D(edge.Source, edge.Target));
            }
            for (int i = 0; i < testEdges.Count; i++)
            {
                UndirectedEdge<Vector2d> testEdge = testEdges[i];
                bool doNotAdd = false;
                if (GeoAlgorithms2D.IntersectLines(new Line2D(testEdge.Source, testEdge.Target), testEdgesL.ToArray()).Count != 0)
                {
                    doNotAdd = true;
                }
                if (!curGraph.ContainsVertex(testEdge.Source) | !curGraph.ContainsVertex(testEdge.Target))
                {
                    doNotAdd = true;
                }
                var otherDir = curGraph.Edges.ToList().Find(x => x.Source == testEdge.Target && x.Target == testEdge.Source);
                if (otherDir != null)
                {
                    doNotAdd = true;
                }
            }
        }

        /// <summary>
        /// Inserts a proposed segment from parentPt to newPt into curGraph after adjusting it. An
        /// unknown parentPt within _minDist of an edge is moved onto that edge. newPt goes through
        /// the custom functions, is cut at the nearest crossing, is snapped in three bounded passes
        /// to a nearby edge, to a vertex near the segment and to the nearest vertex, and is checked
        /// for slope. An endpoint outside the outer border is cut back to the border. On success
        /// the edge is added, a touched edge is split at newPt and the node's Position becomes
        /// newPt; on rejection the node is closed.
        /// </summary>
        private void AddGraphElement(Vector2d newPt, Vector2d parentPt, InstructionNodeAbsolute curInstructNode, UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> curGraph, bool isBorderEdge = false){
            bool nodeAdded = true;
            bool hasIntersect = false;
            Line2D toSplitEdge = null;
            double nearestDist = 0;

            // A parent that is not yet a vertex, as with seed edges, may lie close to an existing
            // edge. It is then pulled onto that edge, the edge is remembered for splitting, and
            // the segment is cut where it first crosses the graph.
            if (!curGraph.ContainsVertex(parentPt)){
                var GraphEdges = curGraph.Edges.ToArray();
                var CurLines = new List<Line2D>();
                foreach (var e in GraphEdges){
                    CurLines.Add(new Line2D(e.Source, e.Target));
                }
                var NearestLine = GeoAlgorithms2D.NearestLineToPoint(CurLines.ToArray(), parentPt, out nearestDist);
                // Only a line found within _minDist moves the parent; otherwise the parent is
                // added where it is.
                if (nearestDist < _minDist && NearestLine != null)
                {
                    var newVert = NearestLine.Intersect(parentPt);
                    parentPt = newVert;
                    hasIntersect = true;
                    toSplitEdge = NearestLine;
                    Line2D splitEdge = null;
                    bool criticaleEdges = false;
                    Line2D tmpLine = new Line2D(parentPt, newPt);
                    if (IntersectionTest(curGraph, tmpLine, out splitEdge, out criticaleEdges, out var intersectionPt))
                    {
                        newPt = intersectionPt;
                    }
                    if (criticaleEdges)
                    {
                        toSplitEdge = splitEdge;
                    }
                }
                curGraph.AddVertex(parentPt);
            }

            // Custom functions run only for grown segments, not border edges. A result equal to
            // the sentinel coordinates checked below makes the method return at once, adding no
            // edge and leaving the instruction node open.
            if(_customFunctions != null && _customFunctions.Count > 0 && !isBorderEdge){
                foreach(Func<Vector2d, Vector2d,Vector2d> cF in _customFunctions){
                    newPt = cF(parentPt, newPt);
                }
                if(newPt.X == -1.1111 && newPt.Y == -1.1111){
                    nodeAdded = false;
                    return;
                }
            }

            Line2D tmpLineN = new Line2D(parentPt, newPt);
            // Cuts the segment at its first crossing with an existing edge. The out values replace
            // whatever the parent step set: toSplitEdge becomes the crossed edge or null, and
            // hasIntersect is true only when a crossing was found.
            if(IntersectionTest(curGraph, tmpLineN, out toSplitEdge, out hasIntersect, out var intersectionPtC)){
                newPt = intersectionPtC;
            }

            // The edge list is taken once, and the first snapping pass below measures against this
            // snapshot.
            var AllEdges = curGraph.Edges.ToArray();
            List<Line2D> AllEdgesAsLines = new List<Line2D>();
            foreach (var e in AllEdges){
                AllEdgesAsLines.Add(new Line2D(e.Source, e.Target));
            }

            bool otherDirAvailable = false;

            // First pass, at most six rounds: while newPt lies within _minDist of an edge but not
            // exactly on one, it is moved to the point Intersect gives on that edge if that point
            // is inside the outer border, and the segment is cut again at its first crossing. A
            // point outside the outer border ends the pass.
            int cleanIt = 0;
            while (!otherDirAvailable & cleanIt <= 5){
                var nextNearestLine = GeoAlgorithms2D.NearestLineToPoint(AllEdgesAsLines.ToArray(), newPt, out nearestDist);
                if (nearestDist > 0 && nearestDist < _minDist){
                    if (nextNearestLine != null && _outerBorder != null){
                        Vector2d newIntersectPt = nextNearestLine.Intersect(newPt);
                        if (_outerBorder.ContainsPoint(newIntersectPt)){
                            newPt = newIntersectPt;
                        }
                        else{
                            otherDirAvailable = true;
                        }
                        hasIntersect = true;
                        toSplitEdge = nextNearestLine;
                        Line2D splitEdge = null;
                        bool criticaleEdges = false;
                        Line2D tmpLine = new Line2D(parentPt, newPt);
                        var splitToIntersectPt = IntersectionTest(curGraph, tmpLine, out splitEdge, out criticaleEdges, out Vector2d conIntersectPt);
                        if (splitToIntersectPt){
                            if (_outerBorder.ContainsPoint(conIntersectPt)){
                                newPt = conIntersectPt;
                            }
                            else{
                                otherDirAvailable = true;
                            }
                        }
                        if (criticaleEdges){
                            toSplitEdge = splitEdge;
                        }
                    }
                }
                else{
                    otherDirAvailable = true;
                }
                cleanIt++;
            }

            // Second pass, also at most six rounds: a vertex within _minDist that
            // NearestPointToLine finds for the segment replaces newPt when it lies inside the
            // outer border. The segment is then cut again, which resets the split edge and the
            // flag from the new test.
            otherDirAvailable = false;
            cleanIt = 0;
            while (!otherDirAvailable & cleanIt <= 5){
                var newPtCntLine = GeoAlgorithms2D.NearestPointToLine(curGraph.Vertices.ToArray(), tmpLineN, parentPt, ref nearestDist);
                if (nearestDist > 0 && nearestDist < _minDist){
                    if (_outerBorder != null){
                        if (_outerBorder.ContainsPoint(newPtCntLine)){
                            newPt = newPtCntLine;
                        }
                        else{
                            otherDirAvailable = true;
                        }
                        hasIntersect = false;
                        tmpLineN = new Line2D(parentPt, newPt);
                        var splitToIntersectPt = IntersectionTest(curGraph, tmpLineN, out toSplitEdge, out hasIntersect, out var curInterPt);
                        if (splitToIntersectPt){
                            if (_outerBorder.ContainsPoint(curInterPt)){
                                newPt = curInterPt;
                            }
                            else{
                                otherDirAvailable = true;
                            }
                        }
                    }
                }
                else{
                    otherDirAvailable = true;
                }
                cleanIt++;
            }

            // Third pass: newPt snaps to the nearest vertex when it lies within _minDist of it. If
            // that vertex already has ControlParameters.MaxChilds edges, or is the parent itself,
            // the segment is marked for rejection, but the loop still moves newPt and cuts the
            // segment again. A distance of exactly 0 means newPt already is that vertex, which
            // ends the pass.
            otherDirAvailable = false;
            cleanIt = 0;
            while (!otherDirAvailable & cleanIt <= 5){
                var newPtConn = GeoAlgorithms2D.NearestNeighbour(curGraph.Vertices.ToArray(), newPt);
                nearestDist = GeoAlgorithms2D.DistancePoints(newPtConn, newPt);
                if (nearestDist > 0 && nearestDist < _minDist){
                    if (_outerBorder != null){
                        if (curGraph.AdjacentDegree(newPtConn) >= ControlParameters.MaxChilds || newPtConn == parentPt)
                        {
                            nodeAdded = false;
                        }
                        if (_outerBorder.ContainsPoint(newPtConn))
                        {
                            newPt = newPtConn;
                        }
                        else{
                            otherDirAvailable = true;
                        }
                        hasIntersect = false;
                        tmpLineN = new Line2D(parentPt, newPt);
                        var splitToIntersectPt = IntersectionTest(curGraph, tmpLineN, out toSplitEdge, out hasIntersect, out var curInterPt);
                        if (splitToIntersectPt){
                            if (_outerBorder.ContainsPoint(curInterPt)){
                                newPt = curInterPt;
                            }
                            else{
                                otherDirAvailable = true;
                            }
                        }
                    }
                }
                else{
                    otherDirAvailable = true;
                }
                cleanIt++;
            }

            // Slope test, applied only with a height grid, no custom functions, a non-border edge
            // and MaxSlope below Int32.MaxValue. The slope is atan(height difference / length) in
            // degrees. Example: a rise of 5 over a 10-unit segment gives atan(0.5), about 26.6
            // degrees, which a MaxSlope of 20 rejects. A zero-length segment skips the test.
            if (_topoPoints != null && (_customFunctions == null || _customFunctions.Count == 0) && !isBorderEdge && ControlParameters.MaxSlope < Int32.MaxValue){
                double hDiff = ComputeHeightDifference(parentPt, newPt);
                double curDist = GeoAlgorithms2D.DistancePoints(parentPt, newPt);
                if (curDist>0 && Math.Abs(GeoAlgorithms2D.RadianToDegree(Math.Atan(hDiff / curDist))) > ControlParameters.MaxSlope){
                    nodeAdded = false;
                }
            }
            if (nodeAdded){
                if (isBorderEdge && curInstructNode != null)
                {
                    curInstructNode.Closed = true;
                }
                bool outsideOuterBorder = false;
                Line2D tmpLine;
                // An endpoint outside the outer border is cut where the segment crosses the border
                // edges, and with several crossings the last border edge in order wins. If no
                // border edge is crossed the segment is dropped. Either way the node is closed, so
                // a branch that reaches the border stops.
                if (_outerBorder != null && !_outerBorder.ContainsPoint(newPt)){
                    outsideOuterBorder = true;
                    bool ptsAreParallel = false, segIntersect = false;
                    Vector2d intersectPt1 = new Vector2d();
                    Vector2d intersectPt2 = new Vector2d();
                    for (int i = 0; i < _border.Edges.Count; i++)
                    {
                        tmpLine = _border.Edges[i];
                        Vector2d intersectPt3 = new Vector2d();
                        GeoAlgorithms2D.LineIntersection(tmpLine.Start, tmpLine.End, parentPt, newPt,
                                               ref ptsAreParallel, ref segIntersect, ref intersectPt1, ref intersectPt2, ref intersectPt3);
                        if (segIntersect)
                        {
                            outsideOuterBorder = false;
                            newPt = intersectPt1;
                        }
                    }
                    if(curInstructNode != null){
                        curInstructNode.Closed = true; 
                    }
                }
                if (!outsideOuterBorder)
                {
                    // When both ends are already in the graph, only the edge is added, and only if
                    // no edge stored as newPt to parentPt exists.
                    UndirectedEdge<Vector2d> toAddEdge = new UndirectedEdge<Vector2d>(parentPt, newPt);
                    var curEdge = curGraph.Edges.ToList().Find(x => x.Source == newPt && x.Target == parentPt);
                    if (curGraph.ContainsVertex(newPt) && curGraph.ContainsVertex(parentPt))
                    {
                        if (curEdge == null)
                        {
                            curGraph.AddEdge(toAddEdge);
                        }
                    }
                    else{
                        // newPt is new, so it is added with the edge. When newPt landed on an
                        // existing edge, that edge is replaced by two edges joining its ends to
                        // newPt, which forms a T-junction.
                        if (curEdge == null)
                        {
                            curGraph.AddVerticesAndEdge(toAddEdge);
                        }
                        if(hasIntersect){
                            Vector2d existVertiA = toSplitEdge.Start;
                            Vector2d existVertiB = toSplitEdge.End;
                            UndirectedEdge<Vector2d> newEdgeA = new UndirectedEdge<Vector2d>(existVertiA, newPt);
                            //Attention - for our purpose we dont need do check for both sides
                            var curEdgeSplit = curGraph.Edges.ToList().Find(x => x.Source == newPt && x.Target == existVertiA);
                            UndirectedEdge<Vector2d> newEdgeB = new UndirectedEdge<Vector2d>(existVertiB, newPt);
                            var curEdgeSplit1 = curGraph.Edges.ToList().Find(x => x.Source == newPt && x.Target == existVertiB);
                            if (curEdgeSplit == null){
                                curGraph.AddEdge(newEdgeA);
                            }
                            if (curEdgeSplit1 == null){
                                curGraph.AddEdge(newEdgeB);
                            }
                            // The replaced edge is removed in whichever orientation it was stored,
                            // as long as both of its ends are still vertices.
                            if (curGraph.ContainsVertex(toSplitEdge.Start) && curGraph.ContainsVertex(toSplitEdge.End))
                            {
                                var prevEdge = curGraph.Edges.ToList().Find(x => x.Source == toSplitEdge.Start && x.Target == toSplitEdge.End);
                                if (curGraph.ContainsEdge(prevEdge)){
                                    curGraph.RemoveEdge(prevEdge);
                                }
                                prevEdge = curGraph.Edges.ToList().Find(x => x.Source == toSplitEdge.End && x.Target == toSplitEdge.Start);
                                if (prevEdge != null && curGraph.ContainsEdge(prevEdge)){
                                    curGraph.RemoveEdge(prevEdge);
                                }
                            }
                        }
                    }
                    // Children read this Position as their parent point, so they grow from the
                    // snapped and clipped end.
                    if(curInstructNode != null){
                        curInstructNode.Position = newPt;
                    }
                }
                else{
                    if(curInstructNode != null){
                        curInstructNode.Closed = true;
                    }
                }
            }
            else{
                if (curInstructNode != null){
                    curInstructNode.Closed = true;
                }
            }
        }

        /// <summary>
        /// Intersects testLine with every edge of qGraph and reports the crossing nearest
        /// testLine.Start, together with the edge it lies on; crossed lines are read at the same
        /// index as the crossing points. With at least one crossing, the method returns true and
        /// splitEdge is also true. With none, toSplitEdge is null and intersectionPt keeps its
        /// default vector. Example: crossings 4 and 7 units from the start yield the one at 4.
        /// </summary>
        public bool IntersectionTest(UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> qGraph, Line2D testLine, out Line2D toSplitEdge, out bool splitEdge, out Vector2d intersectionPt){
            bool criticalIntersect = false;
            toSplitEdge = null;
            splitEdge = false;
            intersectionPt = new Vector2d();
            var AllEdges = qGraph.Edges.ToArray();
            List<Line2D> AllEdgesAsLines = new List<Line2D>();
            foreach (var e in AllEdges){
                AllEdgesAsLines.Add(new Line2D(e.Source, e.Target));
            }
            List<Line2D> IntersectionLines = new List<Line2D>();
            List<Vector2d> intersectPts = GeoAlgorithms2D.IntersectLines(testLine, AllEdgesAsLines.ToArray(), IntersectionLines);
            double minDist = Double.MaxValue;
            Vector2d newPointToBeAdd = new Vector2d();
            if (intersectPts.Count > 1){
                for (int interCntPos = 0; interCntPos < intersectPts.Count; interCntPos++){
                    Vector2d curIntersectPt = intersectPts[interCntPos];
                    double curDist = GeoAlgorithms2D.DistancePoints(testLine.Start, curIntersectPt);
                    if (minDist > curDist){
                        minDist = curDist;
                        newPointToBeAdd = curIntersectPt;
                        toSplitEdge = IntersectionLines[interCntPos];
                    }
                }
                criticalIntersect = true;
                splitEdge = true;
                intersectionPt = newPointToBeAdd;
            }
            else if (intersectPts.Count == 1){
                newPointToBeAdd = intersectPts[0];
                toSplitEdge = IntersectionLines[0];
                criticalIntersect = true;
                splitEdge = true;
                intersectionPt = newPointToBeAdd;
            }
            return criticalIntersect;
        }


        /// <summary>
        /// Grows the Subdivision Graph from the instruction tree. The initial network goes in
        /// through AddEdge, which also gives each seed point a DataNode, and each instruction node
        /// then grows at most one new street from its parent's Position through AddGraphElements or
        /// ConnectNew. A node grows only from a parent point that has a DataNode. Closed branches
        /// longer than 30 nodes are trimmed from instructTree as they are met, which shortens Nodes
        /// during the loop.
        /// </summary>
        public void GrowStreetPatternSubdiv(InstructionTreePisa instructTree, Subdivision iniStreets){
            foreach (InstructionNodeAbsolute curInstructNode in instructTree.Nodes){
                curInstructNode.Closed = false;
            }
            var iniNetworkAsLines = iniStreets.ToLines().ToList();
            foreach(var l in iniNetworkAsLines){
                AddEdge(l.Start, l.End);
            }
            for (int l = 0; l < (instructTree.Nodes).Count ; l++){
                bool nodeAdded = true;
                InstructionNodeAbsolute curInstructNode = instructTree.Nodes[l];
                InstructionNodeAbsolute parentInstructNode = instructTree.Nodes.Find(InstructionNodeAbsolute => InstructionNodeAbsolute.Index == curInstructNode.ParentIndex);
                if (curInstructNode.ParentIndex < 0 | parentInstructNode != null){
                    if (curInstructNode.ParentIndex >= 0 && parentInstructNode.Closed == true){
                        curInstructNode.Closed = true;
                        //cut off branch to avoid history grows long
                        List<InstructionNodeAbsolute> tmpNodes = new List<InstructionNodeAbsolute>();
                        long nodeIdx = curInstructNode.Index;
                        // FindBranch collects the nodes for this index, and all but the first 30
                        // of them are removed from the tree; the loop condition re-reads
                        // Nodes.Count, so the shorter list takes effect at once.
                        tmpNodes = instructTree.FindBranch(tmpNodes, nodeIdx);
                        if (tmpNodes.Count > 30)
                        {
                            tmpNodes.RemoveRange(0, 30);
                            foreach (var node in tmpNodes)
                            {
                                instructTree.Nodes.Remove(node);
                            }
                        }
                    }
                    else if (curInstructNode.ParentIndex >= 0 && parentInstructNode.Closed == false)
                    {
                        PointD parentPt = parentInstructNode.Position.ToPointD();
                        // The parent's degree in Graph is compared with its MaxConnectivity, and a
                        // full parent closes both nodes.
                        if (Graph.GetNeighbors(parentPt).Count >= parentInstructNode.MaxConnectivity)
                        {
                            nodeAdded = false;
                            parentInstructNode.Closed = true;
                            curInstructNode.Closed = true;
                        }
                        else
                        {
                            // Neighbour lists are rebuilt for every instruction node, because each
                            // added edge, and each rebuild of Graph in ConnectNew, changes them.
                            List<GNode> allNodes = new List<GNode>();
                            List<PointD> tmpAllPts = Graph.Nodes.ToList();
                            for (int tmpIdx = 0; tmpIdx < tmpAllPts.Count; tmpIdx++)
                            {
                                allNodes.Add(new GNode(tmpAllPts[tmpIdx], true));
                                IList<PointD> curNeighbours = Graph.GetNeighbors(allNodes[tmpIdx].Point);
                                allNodes[tmpIdx].Connectivity = curNeighbours.Count;
                                allNodes[tmpIdx].Neighbours = curNeighbours;
                            }
                            double maxAngle = 0;
                            double angleToGrow = 0;
                            List<double> angles = new List<double>();
                            GNode curGNode = allNodes.Find(Node => Node.Point == parentPt);
                            if(curGNode!=null){
                                // The first neighbour is the reference direction; unlike in the
                                // QuickGraph methods, no grandparent Position is used here.
                                PointD lastPt = curGNode.Neighbours[0];
                                if (curGNode.Connectivity == 1)
                                {
                                    angleToGrow = 180;
                                }
                                else
                                {
                                    for (int i = 1; i < curGNode.Neighbours.Count; i++)
                                    {
                                        PointD curNode = curGNode.Neighbours[i];
                                        double clockWiseAng;
                                        clockWiseAng = curGNode.Point.AngleBetween(lastPt, curNode);
                                        clockWiseAng = 180 / Math.PI * clockWiseAng;
                                        if (clockWiseAng < 0)
                                        {
                                            clockWiseAng = 360 + clockWiseAng;
                                        }
                                        angles.Add(clockWiseAng);
                                        if (clockWiseAng > maxAngle)
                                        {
                                            maxAngle = clockWiseAng;
                                        }
                                    }
                                    angles.Add(0);
                                    angles.Add(360);
                                    angles.Sort((y, x) => y.CompareTo(x));
                                    // This is the same widest-gap bisector and stored quarter-turn
                                    // rule as in GrowStreetPatternNew, computed here with
                                    // PointD.AngleBetween on the Subdivision neighbours.
                                    double curMaxAng = angles[1];
                                    int curMaxAngIdx = 0;
                                    for (int i = 2; i < angles.Count; i++)
                                    {
                                        double tmpAng = angles[i] - angles[i - 1];
                                        if (curMaxAng < tmpAng)
                                        {
                                            curMaxAng = tmpAng;
                                            curMaxAngIdx = i - 1;
                                        }
                                    }

                                    if (curMaxAng < _minAngle)
                                    {
                                        nodeAdded = false;
                                    }
                                    if (curMaxAng >= 260)
                                    {
                                        short divider = Convert.ToInt16(Math.Ceiling(curMaxAng / 90));
                                        if (curInstructNode.Divider == -1)
                                        {
                                            curInstructNode.Divider = InstructionTreePisa.Rnd.Next(divider);
                                        }
                                        curMaxAng = 90 + curInstructNode.Divider * 90;
                                    }
                                    angleToGrow = (curMaxAng / 2) + angles[curMaxAngIdx];
                                }
                                if (nodeAdded)
                                {
                                    // A parent point without a DataNode is skipped, and its node
                                    // stays open.
                                    if(!_refNodes.ContainsKey(parentPt)){
                                        continue;
                                    }
                                    // The rotation converts to radians with DegreeToRadian, and
                                    // Move then applies the node's Length, as in the QuickGraph
                                    // methods.
                                    PointD newPt = GeoAlgorithms2D.RotatePoint(parentPt.ToVector2D(), lastPt.ToVector2D(), 
                                        GeoAlgorithms2D.DegreeToRadian(angleToGrow + curInstructNode.Angle)).ToPointD();
                                    newPt = parentPt.Move(newPt, curInstructNode.Length);
                                    PointD newClosestPt = Graph.GetNearestNode(newPt);
                                    List<PointD> intersectingNodes = new List<PointD>();
                                    //test if new location is existing point 
                                    double dist = Graph.GetDistance(newPt, newClosestPt);
                                    // A point within _minDist of an existing vertex is merged into
                                    // that vertex, unless the vertex already has
                                    // ControlParameters.MaxChilds neighbours, in which case
                                    // nothing is added.
                                    if (dist < _minDist)
                                    {
                                        if (Graph.GetNeighbors(newClosestPt).Count >= ControlParameters.MaxChilds)
                                        {
                                            nodeAdded = false;
                                        }
                                        else
                                        {
                                            newPt = newClosestPt;
                                        }
                                    }
                                    else
                                    {
                                        //test if there is an linesegmt that cross the new location
                                        SubdivisionEdge closestEdge = Graph.FindNearestEdge(newPt, out dist);
                                        // Otherwise, a point within _minDist of an edge is moved
                                        // onto that edge and kept as a candidate for ConnectNew.
                                        if (dist < _minDist)
                                        {
                                            LineD curLine0 = new LineD(closestEdge.Origin, closestEdge.Destination);
                                            newPt = curLine0.Intersect(newPt);
                                            intersectingNodes.Add(newPt);
                                        }
                                    }
                                    if (nodeAdded)
                                    {
                                        // AddGraphElements succeeds only inside _border and only
                                        // with an edge the Subdivision accepts; on success the
                                        // node's Position follows newPt.
                                        if (AddGraphElements(parentPt, newPt))
                                        {
                                            curInstructNode.Position = newPt.ToVector2D();
                                        }
                                        else
                                        {
                                            // On failure, every existing line that line0 meets at
                                            // line0's End point, as Tektosyne classifies it, adds
                                            // a candidate.
                                            LineD line0 = new LineD(parentPt, newPt);
                                            foreach (LineD l0 in Graph.ToLines())
                                            {
                                                LineIntersection result = line0.Intersect(l0);
                                                if (result.Exists == true && result.First == LineLocation.End)
                                                {
                                                    intersectingNodes.Add(result.Shared.Value);
                                                }
                                            }
                                            PointD existPt = new PointD();
                                            double minSegDist = double.MaxValue;
                                            // The candidate nearest the parent is chosen. Example:
                                            // candidates 12 and 5 units from the parent give the
                                            // one at 5.
                                            if (intersectingNodes.Count == 1)
                                            {
                                                existPt = intersectingNodes[0];
                                            }
                                            else if (intersectingNodes.Count > 1)
                                            {
                                                foreach (PointD curIntPt in intersectingNodes)
                                                {
                                                    dist = Graph.GetDistance(parentPt, curIntPt);
                                                    if (dist < minSegDist)
                                                    {
                                                        minSegDist = dist;
                                                        existPt = curIntPt;
                                                    }
                                                }
                                            }
                                            // existPt keeps its default coordinates when there is
                                            // no candidate, and this test treats that default as
                                            // no candidate.
                                            if(existPt.X != 0 || existPt.Y != 0){
                                                // ConnectNew may change existPt by reference to a
                                                // snapped vertex, so the node's Position takes the
                                                // value it returns.
                                                if (ConnectNew(parentPt, ref existPt))
                                                {
                                                    curInstructNode.Position = existPt.ToVector2D();
                                                }
                                                else
                                                {
                                                    curInstructNode.Closed = true;
                                                }
                                            }
                                            else{
                                                curInstructNode.Closed = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        curInstructNode.Closed = true;
                                    }
                                }
                                else
                                {
                                    curInstructNode.Closed = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Performs one random growth step on Graph without an instruction tree and returns whether
        /// a new edge or connection was made. A vertex is picked with weight 1 / degree^5, where
        /// isolated vertices and those with ControlParameters.MaxChilds neighbours get weight 0.
        /// Direction and length come from the vertex's DataNode in _refNodes. The new end is then
        /// snapped, checked for slope and added through AddGraphElements or ConnectNew.
        /// </summary>
        public bool GrowStreetPatternBasic(){
            bool addGraphElement = false;
            bool nodeAdded = true;
            List<GNode> allNodes = new List<GNode>();

            List<PointD> allPts = Graph.Nodes.ToList();
            for(int i =0; i < allPts.Count; i++){
                allNodes.Add(new GNode(allPts[i], true));
                IList<PointD> curNeighbours = Graph.GetNeighbors(allNodes[i].Point);
                allNodes[i].Connectivity = curNeighbours.Count;
                allNodes[i].Neighbours = curNeighbours;
            }
         
            List<GNode> options = new List<GNode>();
            List<double> w = new List<double>();
            foreach (GNode curNode in allNodes){
                if (curNode.Active){
                    options.Add(curNode);
                    // Weights fall steeply with degree. Example: degrees 1, 2 and 3 give 1, 1/32
                    // and 1/243, which normalise to about 0.966, 0.030 and 0.004, so dead ends are
                    // extended far more often than junctions.
                    if(curNode.Connectivity == 0 | curNode.Connectivity >= ControlParameters.MaxChilds){
                        w.Add(0);
                    }
                    else{
                        w.Add(1 / Math.Pow(curNode.Connectivity, 5));
                    }
                }
            }
            double[] wArray = w.ToArray();
            MathUtility.Normalize(wArray);
            // Roulette selection: the first vertex whose running weight sum reaches the random
            // number is taken; if none does, no step is made and false is returned.
            double rndNum = RndGlobal.Rnd.NextDouble();
            GNode pNode = null;
            double sum = 0;
            for (int i = 0; i < options.Count; i++){
                sum += wArray[i];
                if (sum >= rndNum){
                    pNode = options[i];
                    break;
                }
            }
            if (pNode == null){
                return false;
            }

            double maxAngle = 0;
            double angleToGrow = 0;
            PointD parentPt = pNode.Point;
            if(Graph.GetNeighbors(parentPt).Count >= ControlParameters.MaxChilds){
                nodeAdded = false;
            }

            List<double> angles = new List<double>();
            PointD lastPt = pNode.Neighbours[0];
            if (pNode.Connectivity == 1){
                angleToGrow = 180;
            }
            else{
                for (int i = 1; i < pNode.Neighbours.Count; i++){
                    PointD curNode = pNode.Neighbours[i];
                    double clockWiseAng;
                    clockWiseAng = pNode.Point.AngleBetween(lastPt, curNode);
                    clockWiseAng = 180 / Math.PI * clockWiseAng;
                    if (clockWiseAng < 0){
                        clockWiseAng = 360 + clockWiseAng;
                    }
                    angles.Add(clockWiseAng);
                    if (clockWiseAng > maxAngle){
                        maxAngle = clockWiseAng;
                    }
                }
                angles.Add(0);
                angles.Add(360);
                angles.Sort((y, x) => y.CompareTo(x));
                double curMaxAng = angles[1];
                int curMaxAngIdx = 0;
                for (int i = 2; i < angles.Count; i++){
                    double tmpAng = angles[i] - angles[i - 1];  
                    if (curMaxAng < tmpAng){
                        curMaxAng = tmpAng;
                        curMaxAngIdx = i - 1;
                    }
                }

                if (curMaxAng < _minAngle){
                    nodeAdded = false;
                }
                // The quarter-turn count is drawn anew on every call, because no instruction node
                // stores it here.
                if (curMaxAng >= 260){
                    short divider = Convert.ToInt16(Math.Ceiling(curMaxAng / 90));
                    curMaxAng = 90 + (InstructionTreePisa.Rnd.Next(divider) * 90);
                }
                angleToGrow = (curMaxAng / 2) + angles[curMaxAngIdx];
            }
            if (nodeAdded){
                if (!_refNodes.ContainsKey(parentPt)){
                    return false;
                }
                // AngleToGrow is an integer in degrees. With _rotSymmetryR, a random integer from
                // the range between 0 and AngleToGrow, excluding the upper bound, is added to the
                // bisector. With _rotSymmetryL, the direction is AngleToGrow minus such a value,
                // leaving out the bisector. Otherwise the full AngleToGrow is added. Example: a
                // bisector of 180, an AngleToGrow of 20 and a draw of 7 give 187 degrees with
                // _rotSymmetryR. The result is converted to radians here.
                int rotRad = _refNodes[parentPt].AngleToGrow;
                if (_rotSymmetryR){
                    angleToGrow = Math.PI / 180 * (angleToGrow + InstructionTreePisa.Rnd.Next(Math.Min(0, rotRad), Math.Max(0, rotRad)));
                }
                else if (_rotSymmetryL){
                    angleToGrow = Math.PI / 180 * (rotRad - InstructionTreePisa.Rnd.Next(Math.Min(0, rotRad), Math.Max(0, rotRad)));
                }
                else{
                    angleToGrow = Math.PI / 180 * (angleToGrow + rotRad);
                }
                
                PointD newPt = GeoAlgorithms2D.RotatePoint(parentPt.ToVector2D(), lastPt.ToVector2D(), angleToGrow).ToPointD();
                // LengthToGrow from the parent's DataNode sets the segment length; SetNextDataNode
                // gives each new point a length 10 larger, so streets lengthen as they grow
                // outward.
                double dist2Grow = _refNodes[parentPt].LengthToGrow;
                newPt = parentPt.Move(newPt, dist2Grow);
                PointD newClosestPt = Graph.GetNearestNode(newPt);
                List<PointD> intersectingNodes = new List<PointD>();
                //test if new location is existing point 
                dist2Grow = Graph.GetDistance(newPt, newClosestPt);
                // The point snaps to a vertex within _minDist unless that vertex is full, and
                // otherwise onto an edge within _minDist, as in GrowStreetPatternSubdiv.
                if (dist2Grow < _minDist){
                    if (Graph.GetNeighbors(newClosestPt).Count >= ControlParameters.MaxChilds){
                        nodeAdded = false;
                    }
                    else{
                        newPt = newClosestPt;
                    }
                }
                else{
                    //test if there is an linesegmt that cross the new location
                    SubdivisionEdge closestEdge = Graph.FindNearestEdge(newPt, out dist2Grow);
                    if (dist2Grow < _minDist){
                        LineD curLine0 = new LineD(closestEdge.Origin, closestEdge.Destination);
                        newPt = curLine0.Intersect(newPt);
                        intersectingNodes.Add(newPt);
                    }
                }
                // This is the same slope limit as in AddGraphElement, without the border-edge
                // exception.
                if (_topoPoints != null && (_customFunctions == null || _customFunctions.Count == 0) && ControlParameters.MaxSlope < Int32.MaxValue)
                {
                    double hDiff = ComputeHeightDifference(parentPt.ToVector2D(), newPt.ToVector2D());
                    double curDist = GeoAlgorithms2D.DistancePoints(parentPt.ToVector2D(), newPt.ToVector2D());
                    if (curDist > 0 && Math.Abs(GeoAlgorithms2D.RadianToDegree(Math.Atan(hDiff / curDist))) > ControlParameters.MaxSlope)
                    {
                        nodeAdded = false;
                    }
                }

                if (nodeAdded){
                    addGraphElement = AddGraphElements(parentPt, newPt);
                    // On failure, the nearest End-point contact with an existing line, or the
                    // point snapped onto an edge above, is handed to ConnectNew.
                    if (!addGraphElement){
                        LineD line0 = new LineD(parentPt, newPt);
                        foreach (LineD l0 in Graph.ToLines()){
                            LineIntersection result = line0.Intersect(l0);
                            if (result.Exists == true && result.First == LineLocation.End){
                                intersectingNodes.Add(result.Shared.Value);
                            }
                        }
                        PointD existPt = new PointD();
                        double minSegDist = double.MaxValue;
                        if (intersectingNodes.Count == 1){
                            existPt = intersectingNodes[0];
                        }
                        else if (intersectingNodes.Count > 1){
                            foreach (PointD curIntPt in intersectingNodes){
                                dist2Grow = Graph.GetDistance(parentPt, curIntPt);
                                if (dist2Grow < minSegDist){
                                    minSegDist = dist2Grow;
                                    existPt = curIntPt;
                                }
                            }
                        }
                        if(existPt.X != 0 || existPt.Y != 0){
                            addGraphElement = ConnectNew(parentPt, ref existPt);
                        }
                    }
                }
            }
            return addGraphElement;
        }

        /// <summary>
        /// Connects origPt to curPt, a point on or near an existing edge, and returns whether an
        /// edge was added. When an end of the nearest edge lies within _minDist of curPt, curPt
        /// snaps to the closer end. Then either a plain edge is added or, if that end is within
        /// _minDist of origPt, the vertex at origPt is moved onto it and its DataNode re-keyed,
        /// which adds no edge and returns false. Otherwise the nearest edge is split at curPt by
        /// rebuilding Graph from its lines.
        /// </summary>
        private bool ConnectNew(PointD origPt, ref PointD curPt){

            bool addGraphElement = false;
            bool nodeAdded = true;

            SubdivisionEdge splitEdge;
            double dist2Grow;
            splitEdge = Graph.FindNearestEdge(curPt, out dist2Grow);
            // With no edge near curPt there is nothing to connect to.
            if(splitEdge == null){
                return false;
            }
            PointD splitPt1 = splitEdge.Origin;
            PointD splitPt2 = splitEdge.Destination;
            double distToSplit1 = Graph.GetDistance(curPt, splitPt1);
            double distToSplit2 = Graph.GetDistance(curPt, splitPt2);
            // Example: with a _minDist of 10, a curPt 3 units from the edge's origin and 40 from
            // its destination snaps to the origin; at 12 and 40 neither end is close, and the edge
            // is split instead.
            if (distToSplit1 < _minDist | distToSplit2 < _minDist){
                if (distToSplit1 < distToSplit2){
                    curPt = splitPt1;
                }
                else{
                    curPt = splitPt2;
                }
                // A full end vertex refuses the connection.
                if (Graph.GetNeighbors(curPt).Count >= ControlParameters.MaxChilds){
                    nodeAdded = false;
                }
                if(nodeAdded){
                    dist2Grow = Graph.GetDistance(curPt, origPt);
                    if (dist2Grow < _minDist) {
                        //just move node to new position
                        int closestVertIdx = Graph.FindNearestVertex(origPt);
                        // Moving the existing vertex avoids a second vertex within _minDist of
                        // curPt; its DataNode is re-keyed because _refNodes is looked up by exact
                        // coordinates.
                        if (Graph.MoveVertex(closestVertIdx, curPt)){
                            //move existing reference datanode
                            DataNode newProps = _refNodes[origPt];
                            _refNodes.Remove(origPt);
                            if (!_refNodes.ContainsKey(curPt)){
                                _refNodes.Add(curPt, newProps);
                            }
                        }
                    }
                    else{
                        addGraphElement = AddGraphElements(origPt, curPt);
                    }
                }
            }
            else{ //create X-Intersection
                // The edge is removed first, so the rebuilt Subdivision holds its two halves
                // through curPt instead of the whole edge.
                int edgeAKey = splitEdge.Key;
                if (Graph.RemoveEdge(edgeAKey)){ //remove edge
                    bool addX = true;

                    dist2Grow = Graph.GetDistance(curPt, origPt);
                    if(dist2Grow < _minDist){
                        int closestVertIdx = Graph.FindNearestVertex(origPt);
                        if (Graph.MoveVertex(closestVertIdx, curPt)){
                            //move existing reference datanode
                            DataNode newProps = _refNodes[origPt];
                            _refNodes.Remove(origPt);
                            if (!_refNodes.ContainsKey(curPt)){
                                _refNodes.Add(curPt, newProps);
                            }
                        }
                        addX = false;
                    }

                    // The lines origPt to curPt, splitPt1 to curPt and splitPt2 to curPt are added
                    // unless already present in either direction; the origPt line is left out when
                    // origPt was moved onto curPt.
                    LineD[] tmpLines = Graph.ToLines();
                    List<LineD> tmpGraphLines = tmpLines.ToList();
                    if(addX && !tmpGraphLines.Contains(new LineD(origPt, curPt)) && !tmpGraphLines.Contains(new LineD(curPt, origPt))){
                        tmpGraphLines.Add(new LineD(origPt, curPt));
                    }
                    if (!tmpGraphLines.Contains(new LineD(splitPt1, curPt)) && !tmpGraphLines.Contains(new LineD(curPt, splitPt1))){
                        tmpGraphLines.Add(new LineD(splitPt1, curPt));
                    }
                    if (!tmpGraphLines.Contains(new LineD(splitPt2, curPt)) && !tmpGraphLines.Contains(new LineD(curPt, splitPt2))){
                        tmpGraphLines.Add(new LineD(splitPt2, curPt));
                    }
                    tmpLines = tmpGraphLines.ToArray();
                    Graph = new Subdivision();
                    // curPt gets a default DataNode if it has none, so it can grow later.
                    if(!_refNodes.ContainsKey(curPt)){
                        _refNodes.Add(curPt, new DataNode());
                    }
                    // FromLines with a tolerance of 0 joins line ends only where coordinates match
                    // exactly, which is why the same curPt is used in all three new lines; the
                    // return value reports whether curPt became a vertex.
                    Graph = Subdivision.FromLines(tmpLines, 0);
                    addGraphElement = Graph.Contains(curPt);
                }
            }
            return addGraphElement;
        }

        /// <summary>
        /// Returns the absolute height difference between the grid cells holding the two points,
        /// without interpolation. The cell size comes from the spacing between entries [0,0] and
        /// [1,1], and the grid origin is moved back half a cell so each point falls into the cell
        /// whose sample is nearest. Example: a first sample at X 0 with spacing 10 puts the origin
        /// at -5, so X 12 gives Floor(17 / 10) = 1, the column sampled at 10. Indices outside the
        /// grid are clamped to its edge.
        /// </summary>
        private double ComputeHeightDifference(OpenTK.Vector2d origPt, OpenTK.Vector2d newPt){
            double tExtendX = Math.Abs(_topoPoints[1, 1].X - _topoPoints[0, 0].X);
            double tExtendY = Math.Abs(_topoPoints[1, 1].Y - _topoPoints[0, 0].Y);
            double TWorldX = _topoPoints[0, 0].X - 0.5 * tExtendX;
            double TWorldY = _topoPoints[0, 0].Y - 0.5 * tExtendY;
            //first pt
            int tIndexX = Convert.ToInt32(Math.Floor((origPt.X - TWorldX) / tExtendX));
            int tIndexY = Convert.ToInt32(Math.Floor((origPt.Y - TWorldY) / tExtendY));
            if (tIndexX < 0) { tIndexX = 0; }
            if (tIndexX > _topoPoints.GetLength(1) - 1) { tIndexX = _topoPoints.GetLength(1) - 1; }
            if (tIndexY < 0) { tIndexY = 0; }
            if (tIndexY > _topoPoints.GetLength(0) - 1) { tIndexY = _topoPoints.GetLength(0) - 1; }
            // The row index follows Y and the column index follows X, matching the GetLength(0)
            // and GetLength(1) clamps.
            double originHeight = _topoPoints[tIndexY, tIndexX].Z;
            //sec pt
            tIndexX = Convert.ToInt32(Math.Floor((newPt.X - TWorldX) / tExtendX));
            tIndexY = Convert.ToInt32(Math.Floor((newPt.Y - TWorldY) / tExtendY));
            if (tIndexX < 0) { tIndexX = 0; }
            if (tIndexX > _topoPoints.GetLength(1) - 1) { tIndexX = _topoPoints.GetLength(1) - 1; }
            if (tIndexY < 0) { tIndexY = 0; }
            if (tIndexY > _topoPoints.GetLength(0) - 1) { tIndexY = _topoPoints.GetLength(0) - 1; }
            double newHeight = _topoPoints[tIndexY, tIndexX].Z;
            return Math.Abs(originHeight - newHeight);
        }

        /// <summary>
        /// Gives newPtKey a DataNode built from oldPtKey's, with LengthToGrow raised by 10 and,
        /// with probability 0.1, AngleToGrow shifted by a random whole number from -5 to 4. An
        /// existing entry for newPtKey is kept. Example: lengths run 30, 40, 50 along a chain of
        /// newly grown points.
        /// </summary>
        private void SetNextDataNode(PointD oldPtKey, PointD newPtKey){
            DataNode newProperties = new DataNode(_refNodes[oldPtKey]);
            newProperties.LengthToGrow = (newProperties.LengthToGrow) + 10; 
            if (RndGlobal.Rnd.NextDouble() < 0.1){
                newProperties.AngleToGrow = (newProperties.AngleToGrow + RndGlobal.Rnd.Next(10) - 5);
            }
            if (!_refNodes.ContainsKey(newPtKey)){
                _refNodes.Add(newPtKey, newProperties);
            }
        }
        /// <summary>
        /// Adds the edge from oldPt to newPt to Graph only when newPt lies inside _border or no
        /// border is set. A non-negative key from Subdivision.AddEdge means the edge was added, and
        /// newPt then inherits growth data through SetNextDataNode. Exceptions from AddEdge are
        /// logged to the console and rethrown.
        /// </summary>
        private bool AddGraphElements(PointD oldPt, PointD newPt){
            bool added = false;
            int key, edgeId;
            bool outBorder = false;
            if (_border != null && !_border.ContainsPoint(newPt.ToVector2D())){
                outBorder = true;
            }
            if (!outBorder){
                try{
                    Graph.AddEdge(oldPt, newPt, out key, out edgeId);
                }
                catch (Exception){
                    Console.WriteLine("Add element failed");
                    throw;
                }
                
                if (key >= 0){
                    added = true;
                    SetNextDataNode(oldPt, newPt);
                }
            }
            return added;
        }

        /// <summary>
        /// Adds a seed edge to Graph and gives default DataNodes to endpoints that have none. The
        /// second endpoint's AngleToGrow has its sign flipped, so the two ends of a seed edge turn
        /// in opposite senses.
        /// </summary>
        public void AddEdge(PointD pt1, PointD pt2){
            Graph.AddEdge(pt1, pt2);
            if(!_refNodes.ContainsKey(pt1))
            {
                DataNode curData = new DataNode();
                _refNodes.Add(pt1, curData);
            }
            if (!_refNodes.ContainsKey(pt2))
            {
                DataNode curData = new DataNode();
                curData.AngleToGrow *= -1;
                _refNodes.Add(pt2, curData);
            }
        }

        /// <summary>
        /// Repeats the three cleanup steps, at most 10 rounds, until a round reports no change. The
        /// first two steps work on QGraph and the third on Graph, so QGraph must be set first, and
        /// the two forms are not brought back in line here.
        /// </summary>
        public void CleanUp(){
            bool changed = true;
            int it = 0;
            while (changed & it < 10){
                it++;
                int changedPtCnt = CleanNearPointsToPoints() ? 1 : 0;
                bool changedLine = CleanNearPointsToLine();
                bool changedLines = CleanNearLinesToLine();

                // Each step's change flag counts as one, and any nonzero total starts another
                // round.
                if (changedPtCnt + (changedLine ? 1 : 0) + (changedLines ? 1 : 0) != 0){
                    changed = true;
                }
                else
                {
                    changed = false;
                }
            }
        }

        /// <summary>
        /// Removes dead-end vertices of QGraph that come within _minDist - 1 of the inside of
        /// another edge: for each such vertex, the edge nearest to it is removed in whichever
        /// orientation it is stored. After each edge is checked, vertices left with no edges are
        /// deleted. Example: with a _minDist of 10, a dead end 8 units from the middle of an edge
        /// qualifies, and one 9.5 units away does not.
        /// </summary>
        private bool CleanNearPointsToLine()
        {
            UndirectedEdge<Vector2d>[] tmpEdges = QGraph.Edges.ToArray();
            List<Line2D> allEdges = new List<Line2D>();
            foreach (UndirectedEdge<Vector2d> e in tmpEdges)
            {
                allEdges.Add(new Line2D(e.Source, e.Target));
            }
            List<Vector2d> allPts = QGraph.Vertices.ToList();
            Line2D curEdge;
            bool foundnear = false;
            for (int i = 0; i < allEdges.Count; i++)
            {
                Vector2d intersectionPtTMP = new Vector2d();
                curEdge = allEdges[i];
                foreach (Vector2d otherPt in allPts)
                {
                    bool sharedDriection = false;
                    if (otherPt == curEdge.Start | otherPt == curEdge.End)
                    {
                        sharedDriection = true;
                    }
                    if (!sharedDriection)
                    {
                        double nearestDist = GeoAlgorithms2D.DistancePointToSegment(otherPt, curEdge.Start, curEdge.End, ref intersectionPtTMP);
                        // The foot point must not be an end of the edge, so points that are only
                        // near a corner are left to the point-merging step.
                        if (intersectionPtTMP != curEdge.Start & intersectionPtTMP != curEdge.End & nearestDist < _minDist - 1 && QGraph.ContainsVertex(otherPt) && QGraph.AdjacentDegree(otherPt) == 1)
                        {
                            var curEdgeL = GeoAlgorithms2D.NearestLineToPoint(allEdges.ToArray(), otherPt, out nearestDist);
                            var cutEdge = QGraph.Edges.ToList().Find(x => x.Source == curEdgeL.Start && x.Target == curEdgeL.End);
                            if (cutEdge != null)
                            {
                                QGraph.RemoveEdge(cutEdge);
                            }
                            else
                            {
                                var cutEdgeB = QGraph.Edges.ToList().Find(x => x.Source == curEdgeL.End && x.Target == curEdgeL.Start);
                                if (cutEdgeB != null)
                                {
                                    QGraph.RemoveEdge(cutEdgeB);
                                }
                            }
                        }
                    }
                }
                allPts = QGraph.Vertices.ToList();
                foreach(Vector2d curPt in allPts){
                    if(QGraph.AdjacentDegree(curPt) == 0){
                        QGraph.RemoveVertex(curPt); 
                    }
                }
            }
            return foundnear;
        }

        /// <summary>
        /// Merges clusters of QGraph vertices. For each vertex in turn, all other vertices closer
        /// than _minDist to it form a cluster with it; every edge at those vertices is removed, and
        /// their outside neighbours are joined to the cluster's centroid. Vertices left without
        /// edges are deleted at the end. Returns true when any edge was removed. Example: (0,0),
        /// (2,0) and (0,2) with a _minDist of 5 merge into (2/3, 2/3).
        /// </summary>
        private bool CleanNearPointsToPoints(){
            List<Vector2d> allPts = new List<Vector2d>();
            allPts = QGraph.Vertices.ToList();
            bool foundnear = false;
            while (allPts.Count > 0){
                List<Vector2d> nearPts = new List<Vector2d>();
                bool foundNearPt1 = false;
                Vector2d pt1 = allPts[0];
                for (int i = 1; i < allPts.Count; i++){
                    Vector2d pt2 = allPts[i];
                    if (GeoAlgorithms2D.DistancePoints(pt1, pt2) < _minDist){
                        if (nearPts.Count == 0){
                            nearPts.Add(pt1);
                        }
                        nearPts.Add(pt2);
                        foundNearPt1 = true;
                    }
                }
                if (foundNearPt1){
                    List<Vector2d> connectingPts = new List<Vector2d>();
                    foreach (Vector2d firstVert in nearPts){
                        List<Vector2d> firstVertSuccs = QGraph.GetNeighbors(firstVert);
                        // Neighbours inside the cluster are not reconnected, so edges within the
                        // cluster disappear.
                        connectingPts.AddRange(firstVertSuccs.Where(p => !nearPts.Contains(p)));
                        foreach (Vector2d secVert in firstVertSuccs){
                            var cutEdge = QGraph.Edges.ToList().Find(x => (x.Source == firstVert && x.Target == secVert) || (x.Source == secVert && x.Target == firstVert));
                            if (cutEdge != null){
                                QGraph.RemoveEdge(cutEdge);
                                foundnear = true;
                            }
                        }
                    }
                    Vector2d midPt = new Vector2d();
                    foreach (Vector2d cutPt in nearPts){
                        midPt += cutPt;
                    }
                    midPt /= nearPts.Count;
                    var prevLines = Graph.ToLines().ToList();
                    foreach (Vector2d conPt in connectingPts){
                        UndirectedEdge<Vector2d> newEdge = new UndirectedEdge<Vector2d>(midPt, conPt);
                        var otherDirAvailable = QGraph.Edges.ToList().Find(x => x.Source == midPt && x.Target == conPt);
                        if (otherDirAvailable == null){
                            QGraph.AddVerticesAndEdge(newEdge);
                        }
                    }
                }
                // Only the first vertex leaves the work list; the other members are checked again
                // later, although they no longer have edges.
                allPts.Remove(pt1);
            }
            allPts = QGraph.Vertices.ToList();
            foreach(Vector2d curPt in allPts){
                if (QGraph.AdjacentDegree(curPt) == 0)
                {
                    QGraph.RemoveVertex(curPt);
                }
            }
            return foundnear;
        }


        /// <summary>
        /// Finds, in Graph, the first vertex with more than one neighbour that lies within _minDist
        /// - 1 of the inside of an edge it does not end, and moves it onto that edge. Its edges and
        /// that edge are removed, and Graph is rebuilt with lines from the foot point to its former
        /// neighbours and to both ends of the edge. Its DataNode is dropped. The method returns
        /// after one such change, reporting whether any of the vertex's edges were removed, so
        /// CleanUp's rounds handle further cases.
        /// </summary>
        private bool CleanNearLinesToLine()
        {
            var allLines = Graph.ToLines().ToList();
            var allPts = Graph.Nodes.ToList();
            bool foundnear = false;
            bool deleted = false;
            Vector2d intersectionPtTMP = new Vector2d();

            while (allLines.Count > 0){
                foundnear = false;
                var curEdge = allLines[0];
                foreach(var curPt in allPts){
                    bool sharedDriection = false;
                    if (curPt == curEdge.Start | curPt == curEdge.End)
                    {
                        sharedDriection = true;
                    }
                    if(!sharedDriection){
                        var nearestDist = GeoAlgorithms2D.DistancePointToSegment(curPt.ToVector2D(), curEdge.Start.ToVector2D(), curEdge.End.ToVector2D(), ref intersectionPtTMP);
                        var intersectionPt = intersectionPtTMP.ToPointD();
                        // Only junction vertices qualify here; dead ends near an edge are handled
                        // by CleanNearPointsToLine.
                        if (intersectionPt != curEdge.Start & intersectionPt != curEdge.End  & nearestDist < _minDist-1 && Graph.GetNeighbors(curPt).Count > 1){
                            var newNeighbours = Graph.GetNeighbors(curPt).ToList();
                            foreach(var newNeigh in newNeighbours){
                                var cutEdge = Graph.FindEdge(curPt, newNeigh);
                                var cutEdgeB = Graph.FindEdge(newNeigh, curPt);
                                // An edge is removed only when FindEdge finds it in both
                                // directions.
                                if(cutEdge != null & cutEdgeB != null){
                                    Graph.RemoveEdge(cutEdge.Key);
                                    deleted = true;
                                }
                            }
                            //cut edge
                            var cutEdgeCurEdge = Graph.FindEdge(curEdge.Start, curEdge.End);
                            Graph.RemoveEdge(cutEdgeCurEdge.Key);

                            newNeighbours.Add(curEdge.Start);
                            newNeighbours.Add(curEdge.End);
                            if(_refNodes.ContainsKey(curPt)){
                                _refNodes.Remove(curPt);
                            }
                            var lineIn = Graph.ToLines();
                            var allInLines = lineIn.ToList();
                            foreach(var newN in newNeighbours){
                                allInLines.Add(new LineD(intersectionPt, newN));
                            }
                            lineIn = allInLines.ToArray();
                            Graph = new Subdivision();
                            Graph = Subdivision.FromLines(lineIn, 0);
                            foundnear = true;
                            return deleted;
                        }
                    }
                }
                if (foundnear){
                    allLines = Graph.ToLines().ToList();
                    allPts = Graph.Nodes.ToList();
                }else{
                    allLines.Remove(curEdge);
                }
            }
            return deleted;
        }

        /// <summary>
        /// Subdivision counterpart of CleanUp: it repeats the three Graph-based steps, at most 10
        /// rounds, until a round changes nothing.
        /// </summary>
        public void CleanUpSubdiv()
        {
            bool changed = true;
            int it = 0;
            while (changed & it < 10)
            {
                it++;
                bool changedPt = CleanNearPointsToPointsSubdiv();
                bool changedLine = CleanNearPointsToLineSubdiv();
                bool changedLines = CleanNearLinesToLineSubdiv();

                if (changedPt | changedLine | changedLines)
                {
                    changed = true;
                }
                else
                {
                    changed = false;
                }
            }
        }

        /// <summary>
        /// Removes the edge nearest to each dead-end vertex of Graph that lies within _minDist - 1
        /// of the inside of another edge, and drops that vertex's DataNode. Graph is edited in
        /// place, not rebuilt, while the line and point lists taken at the start stay in use.
        /// </summary>
        private bool CleanNearPointsToLineSubdiv(){
            var allLines = Graph.ToLines().ToList();
            var allPts = Graph.Nodes.ToList();
            Debug.WriteLine("CPtoLine Start: " + "L: " + allLines.Count.ToString() + " PTS: " + allPts.Count.ToString());
            LineD curEdge;
            bool foundnear = false;
            double nearestDist;
            Vector2d intersectionPtTMP = new Vector2d();
            for(int i = 0; i < allLines.Count; i++){
                curEdge = allLines[i];
                DataNode tmpDataNode = new DataNode();
                foreach(PointD curPt in allPts){
                    bool sharedDriection = false;
                    if (curPt == curEdge.Start | curPt == curEdge.End)
                    {
                        sharedDriection = true;
                    }
                    if (!sharedDriection)
                    {
                        nearestDist = GeoAlgorithms2D.DistancePointToSegment(curPt.ToVector2D(), curEdge.Start.ToVector2D(), curEdge.End.ToVector2D(), ref intersectionPtTMP);
                        var intersectionPt = intersectionPtTMP.ToPointD();
                        // Only dead ends count, and the test needs the foot point strictly inside
                        // the edge and a distance below _minDist - 1.
                        if (intersectionPt != curEdge.Start & intersectionPt != curEdge.End  &  nearestDist < _minDist-1 && Graph.GetNeighbors(curPt).Count == 1){
                            var cutEdge = Graph.FindNearestEdge(curPt, out nearestDist);
                            // The DataNode is dropped only when RemoveEdge reports that an edge
                            // was actually removed.
                            if (cutEdge != null && Graph.RemoveEdge(cutEdge.Key)){
                                if (_refNodes.ContainsKey(curPt)){
                                    _refNodes.Remove(curPt);
                                }
                                foundnear = true;
                            }
                        }
                    }
                }
            }
            return foundnear;
        }

        /// <summary>
        /// Subdivision counterpart of CleanNearPointsToPoints. Each cluster of vertices closer than
        /// _minDist to its first member is replaced by the centroid, which takes the first member's
        /// DataNode when it has one and a new DataNode otherwise, while all members lose theirs.
        /// Graph is rebuilt from its remaining lines plus lines from the centroid to the outside
        /// neighbours. Example: (10,0) and (12,0) merge into (11,0), which keeps the growth data of
        /// (10,0).
        /// </summary>
        private bool CleanNearPointsToPointsSubdiv()
        {
            var allPts = Graph.Vertices.Keys.ToList();
            bool foundnear = false;
            while (allPts.Count > 0){
                DataNode commonData;
                var nearPts = new List<PointD>();
                bool foundNearPt1 = false;
                var pt1 = allPts[0];
                commonData = new DataNode();
                for (int i = 1; i < allPts.Count; i++){
                    var pt2 = allPts[i];
                    if (Graph.GetDistance(pt1, pt2) < _minDist){
                        if (nearPts.Count == 0){
                            nearPts.Add(pt1);
                            // The first member's DataNode is read here, before the loop below
                            // deletes the members' entries.
                            if(_refNodes.ContainsKey(pt1)){
                                commonData = _refNodes[pt1];
                            }
                        }
                        nearPts.Add(pt2);
                        foundNearPt1 = true;
                    }
                }
                if (foundNearPt1){
                    var connectingPts = new List<PointD>();
                    foreach (var firstVert in nearPts){
                        var firstVertSuccs = Graph.GetNeighbors(firstVert).ToList();
                        connectingPts.AddRange(firstVertSuccs.Where(p => !nearPts.Contains(p)));
                        foreach (var secVert in firstVertSuccs){
                            var cutEdge = Graph.FindEdge(firstVert, secVert);
                            {
                                if (cutEdge != null){
                                    Graph.RemoveEdge(cutEdge.Key);
                                    foundnear = true;
                                }
                            }
                        }
                        if(_refNodes.ContainsKey(firstVert)){
                            _refNodes.Remove(firstVert);
                        }
                    }
                    var midPt = new PointD();
                    foreach (var cutPt in nearPts){
                        midPt += cutPt;
                    }
                    // The centroid is the sum of the points scaled by 1 / count.
                    double div = Convert.ToDouble(1 / (double)(nearPts.Count));
                    midPt = midPt.MultiplyD(div);
                    if(!_refNodes.ContainsKey(midPt)){
                        _refNodes.Add(midPt, commonData);
                    }
                    var prevLines = Graph.ToLines();
                    var allInLines = prevLines.ToList();
                    foreach (var conPt in connectingPts){
                        allInLines.Add(new LineD(midPt, conPt));
                    }
                    prevLines = allInLines.ToArray();
                    Graph = new Subdivision(); 
                    Graph = Subdivision.FromLines(prevLines, 0);
                }
                allPts.Remove(pt1);
            }
            return foundnear;
        }


        /// <summary>
        /// Works like CleanNearLinesToLine, but the vertex's DataNode moves to the foot point, so
        /// the merged junction keeps its growth data. The lists taken at the start are used only
        /// until the first change, after which the method returns.
        /// </summary>
        private bool CleanNearLinesToLineSubdiv(){
            var allLines = Graph.ToLines().ToList();
            var allPts = Graph.Nodes.ToList();
            Debug.WriteLine("CPtoLine Start: " + "L: " + allLines.Count.ToString() + " PTS: " + allPts.Count.ToString());
            bool foundnear = false;
            bool deleted = false;
            Vector2d intersectionPtTMP = new Vector2d();

            while (allLines.Count > 0){
                foundnear = false;
                var curEdge = allLines[0];
                var tmpDataNode = new DataNode();
                foreach(var curPt in allPts){
                    if(curPt == curEdge.Start | curPt == curEdge.End){
                        continue;
                    }
                    var nearestDist = GeoAlgorithms2D.DistancePointToSegment(curPt.ToVector2D(), curEdge.Start.ToVector2D(), curEdge.End.ToVector2D(), ref intersectionPtTMP);
                    var intersectionPt = intersectionPtTMP.ToPointD();
                    // Only junction vertices qualify; dead ends near an edge are left to
                    // CleanNearPointsToLineSubdiv.
                    if (intersectionPt != curEdge.Start & intersectionPt != curEdge.End  & nearestDist < _minDist-1 && Graph.GetNeighbors(curPt).Count > 1){
                        if (_refNodes.ContainsKey(curPt)){
                            tmpDataNode = _refNodes[curPt];
                        }
                        var newNeighbours = Graph.GetNeighbors(curPt).ToList();
                        foreach(var newNeigh in newNeighbours){
                            var cutEdge = Graph.FindEdge(curPt, newNeigh);
                            var cutEdgeB = Graph.FindEdge(newNeigh, curPt);
                            if(cutEdge != null & cutEdgeB != null){
                                Graph.RemoveEdge(cutEdge.Key);
                                deleted = true;
                            }
                        }
                        //cut edge
                        var cutEdgeCurEdge = Graph.FindEdge(curEdge.Start, curEdge.End);
                        Graph.RemoveEdge(cutEdgeCurEdge.Key);

                        newNeighbours.Add(curEdge.Start);
                        newNeighbours.Add(curEdge.End);
                        if(_refNodes.ContainsKey(curPt)){
                            _refNodes.Remove(curPt);
                        }
                        if(!_refNodes.ContainsKey(intersectionPt)){
                            _refNodes.Add(intersectionPt, tmpDataNode);
                        }
                        var lineIn = Graph.ToLines();
                        var allInLines = lineIn.ToList();
                        foreach(var newN in newNeighbours){
                            allInLines.Add(new LineD(intersectionPt, newN));
                        }
                        lineIn = allInLines.ToArray();
                        Graph = new Subdivision();
                        Graph = Subdivision.FromLines(lineIn, 0);
                        foundnear = true;
                        return deleted;
                    }
                }
                if (foundnear){
                    allLines = Graph.ToLines().ToList();
                    allPts = Graph.Nodes.ToList();
                }else{
                    allLines.Remove(curEdge);
                }
            }
            return deleted;
        }
    }
}
