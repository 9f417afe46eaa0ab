/*
 * Holds a polygon as a vertex array together with values derived from it: a closed edge list, an
 * axis box and a minimal bounding rectangle. It adds the cutting, moving and offsetting steps
 * built on those values. The cutting methods walk the Edges ring forwards or backwards from a
 * given edge until a cutting line is met, matching edge endpoints by exact equality, and collect
 * the vertices they pass into a new outline. CalculateSplitPolygons hands a set of lines to
 * Subdivision, which nodes and polygonizes them, then orders the first two faces by side. Move,
 * Rotate and MoveTo build new vertex arrays and pass them to Update, which is the only place in
 * this class besides the constructor that rebuilds Edges, Bounds and minBounds. The static helpers
 * turn vertices into Clipper's integer points by truncating to long, so clipping and offsetting
 * work on whole units.
 */
using ClipperLib;
using ZalmeVan.Geometry.ReversedRTree;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ZalmeVan.Geometry.ReversedSTree
{
    /// <summary>
    /// Vertices, Edges and Bounds have public setters, and assigning Vertices directly leaves
    /// Edges, Bounds and minBounds describing the old shape, so shape changes inside the class go
    /// through Update.
    /// </summary>
    public class Polygon
    {
        /// <summary>
        /// Set of vertices that form this polygon
        /// </summary>
        public Vector2d[] Vertices { get; set; }

        /// <summary>
        /// Set of edges that form this polygon
        /// </summary>
        public Line2D[] Edges { get; set; }

        /// <summary>
        /// The envelope that represents the bounds of this polygon
        /// </summary>
        public Rect2D Bounds { get; set; }

        /// <summary>
        /// The rotated bounds of this subdivision.
        /// </summary>
        /// <value>
        /// The rotated bounds.
        /// </value>
        public Poly2D minBounds { get; private set; }

        /// <summary>
        /// The rotated angle.
        /// </summary>
        /// <value>
        /// The rotated angle.
        /// </value>
        public double rotatedAngle { get; set; }

        /// <summary>
        ///  indexes of the edges which were on the boundary on the subdivsion
        ///  
        /// </summary>
        public List<int> edgesOnBoundaryIdx { get; set; }

        /// <summary>
        /// Empty instance for checking purposes
        /// </summary>
        public static readonly Polygon Empty = new Polygon(new Vector2d[0]);

        /// <summary>
        /// Initializes a new instance of the <see cref="Polygon"/> class.
        /// </summary>
        /// <param name="_vertices">The vertices.</param>
        public Polygon(Vector2d[] _vertices)
        {
            // The caller's array is kept, not copied, so later writes into it show through
            // Vertices without refreshing Edges or Bounds.
            Vertices = _vertices;
            // With the closing flag set, the edges run from each vertex to the next and from the
            // last back to the first; the edge walks below rely on consecutive edges sharing
            // exactly equal endpoints.
            Edges = GeoAlgorithms2D.ConnectPoints(true, _vertices);

            // Every new instance starts with an empty list here.
            edgesOnBoundaryIdx = new List<int>();

            // An empty vertex array, as used by Empty, skips the derived shapes, so Bounds and
            // minBounds stay null and must not be used on such a polygon.
            if (_vertices.Length != 0)
            {
                Bounds = GeoAlgorithms2D.BoundingBoxAdjusted(Vertices);
                // The vertices are copied into a new list before the minimal rectangle is
                // computed.
                Vector2d[] points = GeoAlgorithms2D.MinimalBoundingRectangle(new List<Vector2d>(Vertices));
                // The rectangle's corners become a one-loop Poly2D through its params constructor.
                minBounds = new Poly2D(points);
                // Update does not touch rotatedAngle, so after Move or Rotate it keeps whatever
                // was last assigned.
                rotatedAngle = 0;
            }
        }

        /// <summary>
        /// Gets the area.
        /// </summary>
        /// <returns></returns>
        public double GetArea()
        {
            // Taking the absolute value gives the same result for clockwise and counter-clockwise
            // vertex order.
            return Math.Abs(GeoAlgorithms2D.PolygonArea(Vertices));
        }

        /// <summary>
        /// Finds the intersection between the line and the geometry in this polygon
        /// </summary>
        /// <param name="_line">The line.</param>
        /// <returns>The intersection(s)</returns>
        public Line2D IntersectsWith(Line2D _line)
        {
            Vector2d intersectionPoint;
            Vector2d[] lineIntersections = new Vector2d[2];
            int lineIntersectionsIdx = 0;

            Line2DIntersection intersection = new Line2DIntersection();
            // Each end of the line is pushed outwards by extensionSize times its direction vector
            // (DirectionVectorEndStart at the start, DirectionVectorStartEnd at the end), so a
            // short line inside the polygon still reaches the outline on both sides.
            double extensionSize = 50;

            Vector2d startDir = _line.DirectionVectorEndStart;
            Vector2d endDir = _line.DirectionVectorStartEnd;

            Vector2d start = new Vector2d(_line.Start.X + (startDir.X * extensionSize), _line.Start.Y + (startDir.Y * extensionSize));
            Vector2d end = new Vector2d(_line.End.X + (endDir.X * extensionSize), _line.End.Y + (endDir.Y * extensionSize));

            // From here the extended line takes the argument's place in every edge test.
            _line = new Line2D(start, end);

            // Edges are tried in ring order, and the first two that report a crossing give the
            // result; repeated points are not filtered here, unlike the overload that also returns
            // sections.
            for (int i = 0; i < Edges.Length; i++)
            {
                // A failure in the intersection routine is caught and only written to the console,
                // and the loop goes on.
                try { intersection = Edges[i].getLine2DIntersection(_line); }
                catch { Console.WriteLine("Error in method IntersectsWith Polygon. Intersection could not be calculated."); } 

                if (intersection.Exists)
                {
                    // The cast throws if Shared is null, so this relies on Exists being set only
                    // when a shared point was found.
                    intersectionPoint = (Vector2d)intersection.Shared;
                    lineIntersections[lineIntersectionsIdx] = intersectionPoint;
                    lineIntersectionsIdx++;
                }

                // Stopping at two keeps lineIntersections within its two slots even when the line
                // crosses a concave outline more often.
                if (lineIntersectionsIdx == 2)
                    return new Line2D(lineIntersections[0], lineIntersections[1]);
            }

            // Fewer than two crossings give a zero-length line at the origin, not Line2D.Empty, so
            // callers must test for this value.
            return new Line2D(0, 0, 0, 0);
        }

        /// <summary>
        /// Finds the perpendicular, intersections.
        /// </summary>
        /// <param name="_perpendicular">The perpendicular.</param>
        /// <param name="_perpParallel">The perp parallel.</param>
        /// <param name="_edge">The edge.</param>
        /// <param name="_polygon">The polygon.</param>
        /// <returns></returns>
        public Line2D PerpendicularIntersection(Line2D _perpendicular, Line2D _perpParallel, Line2D _edge, out Vector2d[] _polygon)
        {
            // Builds an outline that starts where _perpendicular meets _edge and gathers up to two
            // crossings of _perpParallel with the outline by walking backwards along the ring. It
            // returns the line between those crossings and passes the collected points out through
            // _polygon.
            Vector2d intersectionPoint;
            Vector2d[] lineIntersections = new Vector2d[2];
            int lineIntersectionsIdx = 0;

            Line2DIntersection intersection = new Line2DIntersection();

            Line2D preEdge = new Line2D();
            Line2D postEdge = new Line2D();

            List<Line2D> edgeSection = new List<Line2D>();
            List<Line2D> edgeSection1 = new List<Line2D>();
            List<Vector2d> ptsInPolygon = new List<Vector2d>();

            // Both casts throw if the line has no shared point with _edge, so each of the two
            // lines must meet _edge.
            Vector2d ptPE = (Vector2d)_edge.getLine2DIntersection(_perpendicular).Shared;
            double distPE1 = GeoAlgorithms2D.DistancePoints(ptPE, _edge.End);
            Vector2d ptPE2 = (Vector2d)_edge.getLine2DIntersection(_perpParallel).Shared;
            double distPE2 = GeoAlgorithms2D.DistancePoints(ptPE2, _edge.End);
            // After this swap, _perpendicular is the line whose crossing on _edge lies nearer
            // _edge.End. With _edge from (0,0) to (10,0), a given _perpendicular at x=3 and
            // _perpParallel at x=8 have distances 7 and 2, so they swap and the line through x=8
            // becomes _perpendicular.
            if (distPE1 > distPE2)
            {
                Line2D temp = _perpendicular;
                _perpendicular = _perpParallel;
                _perpParallel = temp;
            }

            intersection = _edge.getLine2DIntersection(_perpendicular);
            intersectionPoint = (Vector2d)intersection.Shared;
            // The outline always begins at this crossing on _edge.
            ptsInPolygon.Add(intersectionPoint);

            // The neighbours of _edge are found by exact endpoint equality: preEdge ends at
            // _edge.Start and postEdge starts at _edge.End. If nothing matches, the default Line2D
            // created above stays in place.
            for (int i = 0; i < Edges.Length; i++)
            {
                if (Edges[i].End == _edge.Start)
                    preEdge = Edges[i];
                else if (Edges[i].Start == _edge.End)
                    postEdge = Edges[i];

            }

            intersection = _edge.getLine2DIntersection(_perpParallel);
            // When the location of _perpParallel's crossing with _edge is not Between, Start or
            // End, the cut leaves _edge through its start. In that case _edge.Start joins the
            // outline and a backward walk looks for where the line meets the ring.
            if (intersection.First != Line2DLocation.Between && intersection.First != Line2DLocation.End && intersection.First != Line2DLocation.Start)
            {
                ptsInPolygon.Add(_edge.Start);

                if (preEdge != null)
                {
                    // Each edge passed without a crossing inside its span adds its start vertex to
                    // the outline. The next edge is the one ending at the current edge's start, so
                    // the walk runs against the vertex order.
                    while (preEdge.getLine2DIntersection(_perpParallel).First != Line2DLocation.Between && preEdge.getLine2DIntersection(_perpParallel).First != Line2DLocation.End
                            && preEdge.getLine2DIntersection(_perpParallel).First != Line2DLocation.Start)
                    {
                        // Coming back to the first edge visited means the line met no edge all the
                        // way round, and an empty outline with Line2D.Empty is returned.
                        if (edgeSection.Count != 0)
                            if (ReferenceEquals(edgeSection[0], preEdge))
                            {
                                _polygon = new Vector2d[0];
                                return Line2D.Empty;
                            }
                        edgeSection.Add(preEdge);

                        for (int i = 0; i < Edges.Length; i++)
                        {
                            if (Edges[i].End == edgeSection[edgeSection.Count - 1].Start)
                            {
                                ptsInPolygon.Add(preEdge.Start);

                                preEdge = Edges[i];
                                break;
                            }

                        }
                    }

                    intersection = preEdge.getLine2DIntersection(_perpParallel);

                    // The crossing found becomes the first cut point and the next outline vertex;
                    // without a shared point only a console message is written and the slot stays
                    // unfilled.
                    if (intersection.Shared != null)
                    {
                        intersectionPoint = (Vector2d)intersection.Shared;
                        lineIntersections[lineIntersectionsIdx] = intersectionPoint;
                        lineIntersectionsIdx++;

                        ptsInPolygon.Add(intersectionPoint);
                    }
                    else
                        Console.WriteLine("no intersection with preEdge");
                }

                // preEdge is moved onto an edge that ends where it starts, so the second walk
                // below begins past the edge that held the first crossing.
                for (int i = 0; i < Edges.Length; i++)
                {
                    if (Edges[i].End == preEdge.Start)
                        preEdge = Edges[i];

                }

            }
            else
            {
                // Here _perpParallel meets _edge itself, so that point is the first cut point and
                // the second outline vertex, and preEdge is still _edge's immediate predecessor.
                intersectionPoint = (Vector2d)intersection.Shared;
                lineIntersections[lineIntersectionsIdx] = intersectionPoint;
                lineIntersectionsIdx++;
                ptsInPolygon.Add(intersectionPoint);
            }


            // A second backward walk, which adds no vertices, looks for the other edge that
            // _perpParallel meets within its span, with the same full-circle guard as above.
            if (preEdge != null)
            {
                edgeSection.Clear();
                while (preEdge.getLine2DIntersection(_perpParallel).First != Line2DLocation.Between && preEdge.getLine2DIntersection(_perpParallel).First != Line2DLocation.End
                        && preEdge.getLine2DIntersection(_perpParallel).First != Line2DLocation.Start)
                {
                    if (edgeSection.Count != 0)
                        if (ReferenceEquals(edgeSection[0], preEdge))
                        {
                            _polygon = new Vector2d[0];
                            return Line2D.Empty;
                        }
                    edgeSection.Add(preEdge);

                    for (int i = 0; i < Edges.Length; i++)
                    {
                        if (Edges[i].End == edgeSection[edgeSection.Count - 1].Start)
                        {
                            preEdge = Edges[i];
                            break;
                        }

                    }
                }

                intersection = preEdge.getLine2DIntersection(_perpParallel);

                // This crossing fills the second slot of lineIntersections and is appended to the
                // outline.
                if (intersection.Shared != null)
                {
                    intersectionPoint = (Vector2d)intersection.Shared;
                    lineIntersections[lineIntersectionsIdx] = intersectionPoint;
                    lineIntersectionsIdx++;

                    ptsInPolygon.Add(intersectionPoint);
                }
                else
                    Console.WriteLine("no intersection");
            }

            // postEdge is walked forwards, each time to the edge that starts where the last one
            // ends, until _perpendicular gets one of the located results Between, Start, End,
            // Before or After with an edge.
            if (postEdge != null)
            {
                edgeSection1.Clear();

                edgeSection1.Add(postEdge);

                intersection = postEdge.getLine2DIntersection(_perpendicular);
                while (intersection.First != Line2DLocation.Between && intersection.First != Line2DLocation.Start && intersection.First != Line2DLocation.End
                        && intersection.First != Line2DLocation.Before && intersection.First != Line2DLocation.After)
                {
                    for (int i = 0; i < Edges.Length; i++)
                    {
                        if (Edges[i].Start == edgeSection1[edgeSection1.Count - 1].End)
                        {
                            postEdge = Edges[i];

                            edgeSection1.Add(postEdge);
                            break;
                        }
                    }

                    intersection = postEdge.getLine2DIntersection(_perpendicular);
                }

                if (intersection.Shared != null)
                {
                    intersectionPoint = (Vector2d)intersection.Shared;
                }
                else
                    Console.WriteLine("no intersection");
            }

            // When the walks did not end on the same edge object, the edges from preEdge back
            // towards postEdge (stopping before postEdge) are gathered, and their start vertices
            // close the outline. Zero-length edges are skipped so that no vertex repeats.
            if (!ReferenceEquals(preEdge, postEdge))
            {
                edgeSection.Clear();
                Line2D tempEdge = preEdge;

                while (!ReferenceEquals(tempEdge, postEdge))
                {
                    edgeSection.Add(tempEdge);

                    for (int i = 0; i < Edges.Length; i++)
                    {
                        if (Edges[i].End == edgeSection[edgeSection.Count - 1].Start)
                        {
                            tempEdge = Edges[i];
                            break;
                        }

                    }
                }

                for (int i = 0; i < edgeSection.Count; i++)
                {
                    if (edgeSection[i].Length != 0)
                        ptsInPolygon.Add(edgeSection[i].Start);
                }
            }

            // If fewer than two crossings were found, the unfilled slots of lineIntersections
            // still hold zero vectors, so the returned line then touches the origin.
            _polygon = ptsInPolygon.ToArray();

            return new Line2D(lineIntersections[0], lineIntersections[1]);
        }

        /// <summary>
        /// Parallels the intersection.
        /// </summary>
        /// <param name="_line">The line.</param>
        /// <param name="_parallelEdge">The parallel edge.</param>
        /// <param name="_polygon">The polygon.</param>
        /// <returns></returns>
        public Line2D ParallelIntersection(Line2D _line, Line2D _parallelEdge, out Vector2d[] _polygon)
        {
            // Builds an outline from _parallelEdge, the ring vertices beside it up to _line, and
            // the two crossings with _line. It walks backwards from the edge's start and forwards
            // from its end until each walk meets _line within an edge's span, and returns the line
            // between the two crossings.
            Vector2d intersectionPoint;
            Vector2d[] lineIntersections = new Vector2d[2];
            int lineIntersectionsIdx = 0;

            Line2DIntersection intersection = new Line2DIntersection();

            Line2D preEdge = new Line2D();
            Line2D postEdge = new Line2D();

            List<Line2D> edgeSectionPre = new List<Line2D>();
            List<Line2D> edgeSectionPost = new List<Line2D>();
            List<Vector2d> ptsPoly = new List<Vector2d>();

            // The edges just before and just after _parallelEdge in the ring are found by exact
            // endpoint equality; without a match the default Line2D stays.
            for (int i = 0; i < Edges.Length; i++)
            {
                if (Edges[i].End == _parallelEdge.Start)
                    preEdge = Edges[i];
                else if (Edges[i].Start == _parallelEdge.End)
                    postEdge = Edges[i];
            }

            // The outline opens with the parallel edge's own endpoints, in its direction.
            ptsPoly.Add(_parallelEdge.Start);
            ptsPoly.Add(_parallelEdge.End);

            if (preEdge != null)
            {
                // While _line does not meet the current edge within its span, the edge is recorded
                // and the walk steps to the edge ending at its start. Returning to the first
                // recorded edge means a full circle without a crossing, and an empty result is
                // returned.
                while (preEdge.getLine2DIntersection(_line).First != Line2DLocation.Between && preEdge.getLine2DIntersection(_line).First != Line2DLocation.End 
                                                                                            && preEdge.getLine2DIntersection(_line).First != Line2DLocation.Start)
                {
                    double angle = GeoAlgorithms2D.AngleBetweenR(preEdge.Vector, _parallelEdge.Vector);

                    if (edgeSectionPre.Count != 0)
                        if (ReferenceEquals(edgeSectionPre[0], preEdge))
                        {
                            _polygon = new Vector2d[0];
                            return Line2D.Empty;
                        }

                    edgeSectionPre.Add(preEdge);

                    for (int i = 0; i < Edges.Length; i++)
                    {
                        if (Edges[i].End == edgeSectionPre[edgeSectionPre.Count - 1].Start)
                        {
                            preEdge = Edges[i];
                            break;
                        }
                    }
                }

                // The backward crossing fills the first slot of lineIntersections.
                intersection = preEdge.getLine2DIntersection(_line);

                if (intersection.Shared != null)
                {
                    intersectionPoint = (Vector2d)intersection.Shared;
                    lineIntersections[lineIntersectionsIdx] = intersectionPoint;
                    lineIntersectionsIdx++;
                }
                else
                    Console.WriteLine("no intersection");
            }

            if (postEdge != null)
            {
                // The forward walk mirrors the backward one, stepping to the edge that starts at
                // the current edge's end, with the same full-circle guard.
                while (postEdge.getLine2DIntersection(_line).First != Line2DLocation.Between && postEdge.getLine2DIntersection(_line).First != Line2DLocation.End
                        && postEdge.getLine2DIntersection(_line).First != Line2DLocation.Start)
                {
                    if (edgeSectionPost.Count != 0)
                        if (ReferenceEquals(edgeSectionPost[0], postEdge))
                        {
                            _polygon = new Vector2d[0];
                            return Line2D.Empty;
                        }

                    edgeSectionPost.Add(postEdge);

                    for (int i = 0; i < Edges.Length; i++)
                    {
                        if (Edges[i].Start == edgeSectionPost[edgeSectionPost.Count - 1].End)
                        {
                            postEdge = Edges[i];
                            break;
                        }
                    }
                }

                // The forward crossing fills the next free slot, which is the first slot if the
                // backward walk found no shared point.
                intersection = postEdge.getLine2DIntersection(_line);

                if (intersection.Shared != null)
                {
                    intersectionPoint = (Vector2d)intersection.Shared;
                    lineIntersections[lineIntersectionsIdx] = intersectionPoint;
                    lineIntersectionsIdx++;
                }
                else
                    Console.WriteLine("no intersection");

            }

            // The end vertices of the edges passed on the forward walk follow _parallelEdge.End,
            // so the outline runs on round the ring up to the edge that _line crosses.
            for (int i = 0; i < edgeSectionPost.Count; i++)
            {
                if(edgeSectionPost[i].Length != 0)
                    ptsPoly.Add(edgeSectionPost[i].End);
            }

            // Of the two crossings, the one nearer the last outline point goes first, so the
            // outline steps onto _line and then along it. With the last point at (10,5) and
            // crossings (10,8) and (0,8), the distances 3 and about 10.4 put (10,8) first.
            List<Vector2d> l = new List<Vector2d>() { lineIntersections[0], lineIntersections[1] };
            Vector2d endPt = ptsPoly[ptsPoly.Count - 1];

            double lDist1To = GeoAlgorithms2D.DistancePoints(l[0], endPt);
            double lDist2To = GeoAlgorithms2D.DistancePoints(l[1], endPt);

            double distStart1To = GeoAlgorithms2D.DistancePoints(l[0], ptsPoly[0]);
            double distStart2To = GeoAlgorithms2D.DistancePoints(l[1], ptsPoly[0]);

            if (lDist1To < lDist2To)
            {
                ptsPoly.Add(l[0]);
                l.Remove(l[0]);
            }
            else
            {
                ptsPoly.Add(l[1]);
                l.Remove(l[1]);
            }

            ptsPoly.Add(l[0]);

            // The backward walk's start vertices are added farthest first, so the outline comes
            // back along the ring and ends beside _parallelEdge.Start, closing the loop.
            for (int i = edgeSectionPre.Count - 1; i >= 0; i--)
            {
                if(edgeSectionPre[i].Length != 0)
                    ptsPoly.Add(edgeSectionPre[i].Start);
            }

            // The outline always has at least four points here: two edge ends and two crossings.
            // If the segment from outline point 1 to point 2 crosses the one from point 3 back to
            // point 0, points 2 and 3 swap to undo the bow-tie, so (0,0),(10,0),(0,5),(10,5)
            // becomes (0,0),(10,0),(10,5),(0,5).
            Line2D checkCrossLine = new Line2D(ptsPoly[1], ptsPoly[2]);
            Line2D line1 = checkCrossLine;

            Line2D line2 = new Line2D(ptsPoly[3], ptsPoly[0]);

            if (line1.Intersect(line2))
            {
                Vector2d tempPoint = ptsPoly[2];

                ptsPoly[2] = ptsPoly[3];
                ptsPoly[3] = tempPoint;
            }


            _polygon = ptsPoly.ToArray();

            return new Line2D(lineIntersections[0], lineIntersections[1]);
        }

        /// <summary>
        /// Intersects the with.
        /// </summary>
        /// <param name="_line">The line.</param>
        /// <param name="_sections">The sections.</param>
        /// <returns></returns>
        public Line2D IntersectsWith(Line2D _line, out Line2D[] _sections)
        {
            // Returns the chord where the line crosses the outline. Through _sections it also
            // returns the outline's edges, with the two crossed edges split at the crossing
            // points, followed by the chord itself.
            Vector2d intersectionPoint;
            List<Vector2d> lineIntersectionPoints = new List<Vector2d>();

            // The line is lengthened by a tiny amount at each end so that an endpoint lying
            // exactly on the outline still counts as a crossing.
            double extensionSize = 0.00001;

            double deltaY = _line.End.Y - _line.Start.Y;
            double deltaX = _line.End.X - _line.Start.X;
            // dir is 1 when the line runs towards larger X and -1 otherwise, vertical lines
            // included; it points the X extension outwards.
            double dir = _line.Start.X < _line.End.X ? 1 : -1;

            double startX1 = _line.Start.X - (dir * extensionSize);
            double endX1 = _line.End.X + (dir * extensionSize);

            Line2D extLine;
            // For a sloped line both coordinates move by the slope, so the ends stay on the same
            // line. For example, from (0,0) to (2,1) dir is 1 and the slope 0.5, so the extended
            // line runs from (-0.00001, -0.000005) to (2.00001, 1.000005).
            if (deltaY != 0 && deltaX != 0)
            {
                double startY1 = _line.Start.Y - (dir * (_line.End.Y - _line.Start.Y) / (_line.End.X - _line.Start.X)) * extensionSize;
                double endY1 = _line.End.Y + (dir * (_line.End.Y - _line.Start.Y) / (_line.End.X - _line.Start.X)) * extensionSize;
                extLine = new Line2D(startX1, startY1, endX1, endY1);
            }
            else if (deltaY == 0)
            {
                // A horizontal line moves only in X. A zero-length line also lands here, since
                // both deltas are zero, and is turned away by the length test below.
                extLine = new Line2D(startX1, _line.Start.Y, endX1, _line.End.Y);
            }
            else
            {
                // A vertical line moves only in Y, outwards according to whether it runs up or
                // down.
                if (_line.End.Y - _line.Start.Y > 0)
                    extLine = new Line2D(_line.Start.X, _line.Start.Y - extensionSize, _line.End.X, _line.End.Y + extensionSize);
                else
                    extLine = new Line2D(_line.Start.X, _line.Start.Y + extensionSize, _line.End.X, _line.End.Y - extensionSize);
            }


            Line2DIntersection intersection = new Line2DIntersection();

            /////array that contains lines where it intersects with polygon boundary
            List<Line2D> splitResult = new List<Line2D>();

            // A zero-length line, or one that misses the axis box, gives no chord and no sections
            // without any edge being tested.
            if (_line.Length != 0 && Bounds.IntersectsWith(extLine))
            {
                for (int i = 0; i < Edges.Length; i++)
                {
                    intersection = Edges[i].getLine2DIntersection(extLine);
                    // Only the first two distinct crossings are used. Later crossed edges, and
                    // edges crossed at a point already found (such as the second edge at a shared
                    // vertex), are kept whole.
                    if (intersection.Exists && (lineIntersectionPoints.Count < 2))
                    {
                        intersectionPoint = (Vector2d)intersection.Shared;

                        if (!lineIntersectionPoints.Contains(intersectionPoint))
                        {
                            lineIntersectionPoints.Add(intersectionPoint);
                            // A crossed edge is split into two pieces at the crossing; a
                            // zero-length piece, which appears when the crossing is at an edge
                            // end, is left out.
                            Line2D one = new Line2D(Edges[i].Start, intersectionPoint);
                            if(one.Length != 0)
                                    splitResult.Add(new Line2D(Edges[i].Start, intersectionPoint));

                            Line2D two = new Line2D(intersectionPoint, Edges[i].End);
                            if(two.Length != 0)
                                    splitResult.Add(new Line2D(intersectionPoint, Edges[i].End));
                        }
                        else
                            splitResult.Add(Edges[i]);
                    }
                    else
                        splitResult.Add(Edges[i]);
                }

                // With fewer than two distinct crossings the line does not cut the polygon in two,
                // so both results are empty.
                if (lineIntersectionPoints.Count < 2)
                {
                    _sections = new Line2D[0];
                    return Line2D.Empty;
                }

                // The chord goes last in _sections. For a 10 by 10 square and a vertical line from
                // (5,0) to (5,10), the bottom and top edges each split in two, the side edges stay
                // whole and the chord is added, giving seven sections.
                Line2D sec = new Line2D(lineIntersectionPoints[0], lineIntersectionPoints[1]);
                if (sec.Length != 0)
                    splitResult.Add(sec);

                _sections = new Line2D[splitResult.Count];
                for (int i = 0; i < _sections.Length; i++)
                {
                    _sections[i] = splitResult[i];
                }

                return sec;
            }

            _sections = new Line2D[0];
            return Line2D.Empty;
        }

        /// <summary>
        /// Calculates the split polygons.
        /// </summary>
        /// <param name="_lines">The lines.</param>
        /// <returns></returns>
        public Polygon[] CalculateSplitPolygons(Line2D[] _lines)
        {
            // An epsilon of zero leaves coordinates unrounded and drops only zero-length lines;
            // the rest are noded where they cross.
            var w = Subdivision.FromLines(_lines, 0);
            // Each bounded face comes back as its own vertex array, turned so that its signed area
            // is not negative.
            var d = w.ToPolygons();

            Polygon[] polygons2;
            try
            {
                // RectifyPolygonSuccession orders the first two faces by side. Any exception from
                // it, for example when there are no faces at all, falls back to wrapping the faces
                // in the order the polygonizer gave them.
                polygons2 = RectifyPolygonSuccession(d);
            }
            catch
            {
                //for some reason its not possible to use succesive function
                polygons2 = new Polygon[d.GetLength(0)];
                for (int i = 0; i < d.GetLength(0); i++)
                {
                    polygons2[i] = new Polygon(d[i]);
                }
            }

            for (int i = 0; i < polygons2.Length; i++)
            {
                d[i] = new Vector2d[polygons2[i].Vertices.Length];
                for (int j = 0; j < polygons2[i].Vertices.Length; j++)
                {
                    d[i][j] = polygons2[i].Vertices[j];
                }
            }

            return polygons2;
        }

        /// <summary>
        /// Rectifies the polygon. Assumes that the second polygon is to the right of the first.
        /// </summary>
        /// <param name="_polygons">The polygons.</param>
        /// <returns></returns>
        private Polygon[] RectifyPolygonSuccession(Vector2d[][] _polygons)
        {
            // commonEdge collects two vertices shared by a pair of consecutive faces; polysOut has
            // at least two slots so the first two faces can be placed in either order.
            Vector2d[] commonEdge = new Vector2d[2];
            Polygon[] polysOut = new Polygon[Math.Max(2, _polygons.GetLength(0))];

            int commonEdgeIDX = 0;

            bool found = false;

            ////find common edge between both polygons
            for (int i = 0; i < _polygons.GetLength(0) - 1; i++)
            {
                for (int j = 0; j < _polygons[i].Length; j++)
                {
                    for (int k = 0; k < _polygons[i + 1].Length; k++)
                    {
                        if (_polygons[i][j] == _polygons[i + 1][k])
                        {
                            commonEdge[commonEdgeIDX] = _polygons[i][j];
                            commonEdgeIDX++;
                        }
                        if (commonEdgeIDX > 1 && commonEdge[commonEdgeIDX - 1] != commonEdge[commonEdgeIDX - 2])
                        {
                            found = true;
                            break;
                        }
                        else if (commonEdgeIDX > 1 && commonEdge[commonEdgeIDX - 1] == commonEdge[commonEdgeIDX - 2])
                        {
                            commonEdgeIDX--;
                        }
                    }

                    if (found)
                        break;
                }

                if (found)
                    break;

            }

            //convert it into a line
            Line2D line = new Line2D(commonEdge[0], commonEdge[1]);

            // idx moves to the first vertex of face 0 that is not an end of the common line, so
            // its side can be tested. If every vertex is an end, the index runs past the array and
            // the exception reaches the caller's fallback.
            int idx = 0;
            while (line.Locate(_polygons[0][idx]) == Line2DLocation.Start || line.Locate(_polygons[0][idx]) == Line2DLocation.End)
                idx++;

            // Reversing a line swaps its Left and Right, so the side test flips for directions
            // outside the window from -3π/4 to π/4. With the common line at angle 0 and face 0 on
            // its Left, the faces swap; with the same edge stored at angle π, that face is on the
            // Right and the faces swap as well.
            double lowerLimit = (-0.75 * Math.PI);
            double upperLimit = (0.25 * Math.PI);

            //determine if the first polygon evaluated is to the right or left of the line.

            if (_polygons.GetLength(0) > 1)
            {
                if (line.Angle > lowerLimit && line.Angle < upperLimit)
                {
                    if (line.Locate(_polygons[0][idx]) == Line2DLocation.Left)
                    {
                        polysOut[0] = new Polygon(_polygons[1]);
                        polysOut[1] = new Polygon(_polygons[0]);
                    }
                    else
                    {
                        polysOut[0] = new Polygon(_polygons[0]);
                        polysOut[1] = new Polygon(_polygons[1]);
                    }
                }
                else
                {
                    if (line.Locate(_polygons[0][idx]) == Line2DLocation.Right)
                    {
                        polysOut[0] = new Polygon(_polygons[1]);
                        polysOut[1] = new Polygon(_polygons[0]);
                    }
                    else
                    {
                        polysOut[0] = new Polygon(_polygons[0]);
                        polysOut[1] = new Polygon(_polygons[1]);
                    }
                }
                // Faces after the first two keep the polygonizer's order.
                for (int i = 2; i < polysOut.Length; i++)
                    polysOut[i] = new Polygon(_polygons[i]);
            }
            else
            {
                // A single face is returned alone, since there is nothing to order.
                polysOut = new Polygon[] { new Polygon(_polygons[0]) };
            }

            return polysOut;

        }

        /// <summary>
        /// Changes the orientation of this polygon so that it matches with the line.
        /// </summary>
        /// <param name="_line">The line.</param>
        public void MoveTo(Line2D _line)
        {
            // Translates, then rotates: the edge whose midpoint is nearest the line's midpoint is
            // moved so that the two midpoints coincide, and the polygon is then turned about where
            // that edge meets the line.
            Vector2d lineCenter = CalculateMidPoint(_line);
            List<Vector2d> polygonCenters = new List<Vector2d>();
            for (int i = 0; i < Edges.Length; i++)
            {
                polygonCenters.Add(CalculateMidPoint(Edges[i]));
            }
            int idx = GeoAlgorithms2D.NearestPoint(polygonCenters.ToArray(), lineCenter);

            // Move calls Update, which rebuilds Edges in the same order, so Edges[idx] is the
            // moved edge. Its midpoint now sits on the line's midpoint, so Rotate pivots there
            // when the two are not parallel.
            Move(lineCenter, polygonCenters[idx]);
            Rotate(Edges[idx], _line);
        }

        /// <summary>
        /// Rotates the specified reference based on the shared intersection of the 2 lines.
        /// </summary>
        /// <param name="_reference">The reference.</param>
        /// <param name="_line">The line.</param>
        /// <returns></returns>
        public void Rotate(Line2D _reference, Line2D _line)
        {
            Line2DIntersection intersection = _reference.getLine2DIntersection(_line);

            // Only the Divergent relation leads to a turn; any other relation leaves the polygon
            // unchanged.
            if (intersection.Relation != Line2DRelation.Divergent)
                return;

            Vector2d one = _reference.Start;

            // The angle at the shared point, between the reference's start and whichever end of
            // _line lies nearer to it, sets how far the polygon turns.
            Vector2d two = GeoAlgorithms2D.DistancePoints(one, _line.Start) < GeoAlgorithms2D.DistancePoints(one, _line.End)
                ? _line.Start
                : _line.End;

            Vector2d three = (Vector2d)intersection.Shared;

            double smallOne = GeoAlgorithms2D.AngleBetween(one, two, three);

            Vector2d[] tempVertices = new Vector2d[Vertices.Length];
            for (int i = 0; i < Vertices.Length; i++)
            {
                // Each vertex is shifted so that the pivot is the origin, turned with the standard
                // rotation matrix, and shifted back; turning (1,0) by π/2 about the origin gives
                // (0,1).
                Vector2d tempPoint = Vertices[i] - three;

                double x = tempPoint.X * Math.Cos(smallOne) - tempPoint.Y * Math.Sin(smallOne);
                double y = tempPoint.X * Math.Sin(smallOne) + tempPoint.Y * Math.Cos(smallOne);

                tempVertices[i] = new Vector2d(x, y) + three;
            }

            // Update rebuilds the derived shapes from the turned vertices.
            Update(tempVertices);
        }

        /// <summary>
        /// Updates the polygon by resetting all of its geometrical properties. Use it always after
        /// a manual change of vertices.
        /// </summary>
        /// <param name="_vertices">The vertices.</param>
        private void Update(Vector2d[] _vertices)
        {
            // Edges is rebuilt even for an empty array, but Bounds and minBounds are replaced only
            // when there are vertices, so an emptied polygon keeps the old ones.
            // edgesOnBoundaryIdx and rotatedAngle are left as they were.
            Vertices = _vertices;
            Edges = GeoAlgorithms2D.ConnectPoints(true, _vertices);
            if (_vertices.Length != 0)
            {
                Bounds = GeoAlgorithms2D.BoundingBoxAdjusted(Vertices);
                minBounds = new Poly2D(GeoAlgorithms2D.MinimalBoundingRectangle(new List<Vector2d>(Vertices)));
            }
        }

        /// <summary>
        /// Moves the specified reference from a destination point to a center point.
        /// </summary>
        /// <param name="_destination">The destination.</param>
        /// <param name="_reference">The reference.</param>
        /// <returns></returns>
        public void Move(Vector2d _destination, Vector2d _reference)
        {
            // The shift is the destination minus the reference, applied to every vertex: with
            // destination (5,5) and reference (2,1), each vertex moves by (3,4).
            double distanceX = _destination.X - _reference.X;
            double distanceY = _destination.Y - _reference.Y;

            Vector2d[] tempVertices = new Vector2d[Vertices.Length];
            for (int i = 0; i < tempVertices.Length; i++)
            {
                tempVertices[i] = new Vector2d(Vertices[i].X + distanceX, Vertices[i].Y + distanceY);
            }

            Update(tempVertices);
        }

        /// <summary>
        /// Calculates the mid point.
        /// </summary>
        /// <param name="_line">The line.</param>
        /// <returns></returns>
        private Vector2d CalculateMidPoint(Line2D _line)
        {
            // The start plus half the difference gives the midpoint, so (0,0) to (4,2) gives
            // (2,1).
            double x = _line.Start.X + (_line.End.X - _line.Start.X) / 2;
            double y = _line.Start.Y + (_line.End.Y - _line.Start.Y) / 2;
            return new Vector2d(x, y);
        }

        /// <summary>
        /// Finds the line2 d intersection.
        /// </summary>
        /// <param name="_line1">The line1.</param>
        /// <param name="_line2">The line2.</param>
        /// <returns></returns>
        public static Vector2d FindLine2DIntersection(Line2D _line1, Line2D _line2)
        {
            // d = (B2 - B1) x (C2 - C1)
            double d = (_line1.End.X - _line1.Start.X) * (_line2.End.Y - _line2.Start.Y) - (_line1.End.Y - _line1.Start.Y) * (_line2.End.X - _line2.Start.X);

            // A zero cross product means the segments are parallel or one has zero length, and the
            // zero vector is returned.
            if (d == 0)
                return new Vector2d();

            // Ua = [(A1 - C1) x (C2 - C1)] / d
            double Ua = ((_line1.Start.Y - _line2.Start.Y) * (_line2.End.X - _line2.Start.X) - (_line1.Start.X - _line2.Start.X) * (_line2.End.Y - _line2.Start.Y)) / d;

            // Ub = [(A1 - C1) x (B2 - B1)] / d
            double Ub = ((_line1.Start.Y - _line2.Start.Y) * (_line1.End.X - _line1.Start.X) - (_line1.Start.X - _line2.Start.X) * (_line1.End.Y - _line1.Start.Y)) / d;

            // Ua and Ub place the crossing along each segment, from 0 at its start to 1 at its
            // end. Outside that range the crossing lies off a segment and the zero vector is
            // returned, so a real crossing at the origin looks the same as none.
            if (Ua < 0 || Ua > 1 || Ub < 0 || Ub > 1)
                return new Vector2d();

            // For (0,0)-(2,2) and (0,2)-(2,0), d is -8 and Ua = Ub = 0.5, giving the point (1,1).
            return new Vector2d(_line1.Start.X + Ua * (_line1.End.X - _line1.Start.X),
                                _line1.Start.Y + Ua * (_line1.End.Y - _line1.Start.Y));
        }

        /// <summary>
        /// Clips two polygons. Assumption that the _clip polygon is bigger than the _subject polygon.
        /// </summary>
        /// <param name="_clip">The _clip.</param>
        /// <param name="_subject">The _subject.</param>
        /// <returns></returns>
        public static Polygon ClipPolygons(Polygon _clip, Polygon _subject)
        {
            List<List<IntPoint>> paths = new List<List<IntPoint>>();
            List<List<IntPoint>> solutions = new List<List<IntPoint>>();
            List<List<IntPoint>> difference = new List<List<IntPoint>>();

            List<IntPoint> s = new List<IntPoint>();
            List<IntPoint> c = new List<IntPoint>();

            Clipper cpr = new Clipper();

            // Vertex coordinates are truncated to long, so fractions are lost: 2.9 becomes 2 and
            // -2.9 becomes -2.
            s = _subject.FromPolygonToListIntPoint();

            paths.Add(s);
            cpr.AddPaths(paths, PolyType.ptSubject, true);

            c = _clip.FromPolygonToListIntPoint();
            paths.Add(c);
            cpr.AddPath(c, PolyType.ptClip, true);

            // The XOR result only decides which console message is written.
            cpr.Execute(ClipType.ctXor, solutions, PolyFillType.pftPositive, PolyFillType.pftPositive);
            if (solutions.Count == 0)
                Console.WriteLine("no intersection");
            else
                Console.WriteLine("intersection");

            // The clipper is cleared and refilled with the roles reversed, _clip as subject and
            // _subject as clip, so the difference is the part of _clip not covered by _subject.
            paths.Clear();
            paths.Add(c);
            cpr.Clear();
            cpr.AddPaths(paths, PolyType.ptSubject, true);
            cpr.AddPath(s, PolyType.ptClip, true);
            cpr.Execute(ClipType.ctDifference, difference);

            Polygon returnPoly;
            // Only the first path of the difference is returned and any further paths are dropped;
            // an empty difference gives the shared Empty instance.
            if (difference.Count > 0)
                returnPoly = FromListIntPointToPolygon(difference[0]);
            else
                returnPoly = Polygon.Empty;

            return returnPoly;
        }

        /// <summary>
        /// Converts from a List of IntPoints to a Polygon.
        /// </summary>
        /// <param name="_intPTList">The int pt list.</param>
        /// <returns></returns>
        private static Polygon FromListIntPointToPolygon(List<IntPoint> _intPTList)
        {
            // Each integer point becomes a Vector2d, and the new Polygon computes its own edges
            // and bounds unless the list is empty.
            Vector2d[] vertices = new Vector2d[_intPTList.Count];

            for (int i = 0; i < _intPTList.Count; i++)
            {
                vertices[i] = new Vector2d(_intPTList[i].X, _intPTList[i].Y);
            }

            return new Polygon(vertices);
        }

        /// <summary>
        /// Converts from a Polygon to a List of IntPoints.
        /// </summary>
        /// <returns></returns>
        private List<IntPoint> FromPolygonToListIntPoint()
        {
            List<IntPoint> _ptList = new List<IntPoint>();

            for (int i = 0; i < this.Vertices.Length; i++)
            {
                // The long cast drops the fractional part toward zero, and this list is all that
                // Clipper sees of the polygon.
                _ptList.Add(new IntPoint((long)this.Vertices[i].X, (long)this.Vertices[i].Y));
            }

            return _ptList;
        }

        /// <summary>
        /// Offsets the polygons. The offset distance is added to the polygon through the exterior. In other words, a 
        /// positive distance values will increase the size of the polygon.
        /// </summary>
        /// <param name="_polygons">The polygons.</param>
        /// <param name="_offsetDist">The distance of the offset.</param>
        /// <returns></returns>
        public static Polygon[] OffsetPolygons(Polygon[] _polygons, double _offsetDist)
        {
            List<List<IntPoint>> paths = new List<List<IntPoint>>();
            List<Vector2d[]> polygons = new List<Vector2d[]>();

            // All polygons go into one path list, so Clipper offsets them together and the output
            // need not match the input by index or count.
            for (int i = 0; i < _polygons.Length; i++)
            {
                List<IntPoint> intPoints = new List<IntPoint>();
                for (int j = 0; j < _polygons[i].Vertices.Length; j++)
                {
                    intPoints.Add(new IntPoint((long)_polygons[i].Vertices[j].X, (long)_polygons[i].Vertices[j].Y));
                }
                paths.Add(intPoints);
            }

            List<List<IntPoint>> s = new List<List<IntPoint>>();
            // The constructor argument is the miter limit used for jtMiter joins.
            ClipperOffset sOffset = new ClipperOffset(5);
            sOffset.AddPaths(paths, JoinType.jtMiter, EndType.etClosedPolygon);
            // The delta handed to Clipper is the negated _offsetDist.
            sOffset.Execute(ref s, -_offsetDist);
            List<Vector2d> ptsInPolygon = new List<Vector2d>();
            for (int j = 0; j < s.Count; j++)
            {
                // ptsInPolygon is reused for every path and cleared each time; ToArray copies its
                // contents before the next path starts.
                ptsInPolygon.Clear();
                for (int k = 0; k < s[j].Count; k++)
                {
                    Vector2d tempV = new Vector2d(s[j][k].X, s[j][k].Y);
                    // A point is dropped if it equals, or lies within 1 unit of, any point already
                    // kept for this path. Because the coordinates are whole numbers, distinct
                    // points are at least 1 apart, so only exact repeats go: a ring passing (3,4)
                    // twice loses the second, while (3,4) and (3,5) are both kept.
                    bool flag = true;
                    for (int l = 0; l < ptsInPolygon.Count; l++)
                    {
                        if (ptsInPolygon[l] == tempV)
                        {
                            flag = false;
                            break;
                        }
                        if (GeoAlgorithms2D.DistancePoints(ptsInPolygon[l], tempV) < 1)
                        {
                            flag = false;
                            break;
                        }
                    }
                    if (flag)
                        ptsInPolygon.Add(tempV);
                }

                polygons.Add(ptsInPolygon.ToArray());
            }

            return Polygon.ToPolygonArrayFromVector2dArray(polygons.ToArray());
        }

        /// <summary>
        /// Offsets the polygons. The offset distance is added to the polygon through the exterior. In other words, a 
        /// positive distance values will increase the size of the polygon.
        /// </summary>
        /// <param name="_polygons">The polygons.</param>
        /// <param name="_offsetDist">The distance of the offset.</param>
        /// <returns></returns>
        public static Polygon[] OffsetPolygons2(Polygon[] _polygons, double _offsetDist)
        {
            // Each polygon is offset on its own, so result i always belongs to input i.
            Polygon[] returnPolys = new Polygon[_polygons.Length];

            for (int i = 0; i < returnPolys.Length; i++)
            {
                List<IntPoint> intPoints = new List<IntPoint>();

                for (int j = 0; j < _polygons[i].Vertices.Length; j++)
                {
                    intPoints.Add(new IntPoint((long)_polygons[i].Vertices[j].X, (long)_polygons[i].Vertices[j].Y));
                }

                List<List<IntPoint>> offsetPts = new List<List<IntPoint>>();
                ClipperOffset offsetPtsOffset = new ClipperOffset(5);
                offsetPtsOffset.AddPaths(new List<List<IntPoint>> { intPoints }, JoinType.jtMiter, EndType.etClosedPolygon);
                offsetPtsOffset.Execute(ref offsetPts, -_offsetDist);
                List<IntPoint> polyOut = new List<IntPoint>();
                // Only the first output path is kept; when the offset yields nothing, the polygon
                // comes back with its truncated original points.
                if (offsetPts.Count > 0)
                {
                    for (int j = 0; j < offsetPts[0].Count; j++)
                    {
                        IntPoint p = new IntPoint(offsetPts[0][j].X, offsetPts[0][j].Y);
                        bool flag = true;
                        // The repeat filter matches the one in OffsetPolygons: with integer
                        // coordinates the distance test catches only exact repeats.
                        for (int k = 0; k < polyOut.Count; k++)
                        {
                            Vector2d a = new Vector2d(polyOut[k].X, polyOut[k].Y);
                            Vector2d aa = new Vector2d(p.X, p.Y);
                            if (a == aa)
                            {
                                flag = false;
                                break;
                            }
                            if (GeoAlgorithms2D.DistancePoints(a, aa) < 1)
                            {
                                flag = false;
                                break;
                            }
                        }

                        if (flag)
                            polyOut.Add(p);

                    }

                    returnPolys[i] = FromListIntPointToPolygon(polyOut);
                }
                else
                    returnPolys[i] = FromListIntPointToPolygon(intPoints);
            }

            return returnPolys;
        }
        
        /// <summary>
        /// Offsets the polygons. The offset distance is added to the polygon through the exterior. In other words, a 
        /// positive distance values will increase the size of the polygon.
        /// </summary>
        /// <param name="_polygon">The polygon.</param>
        /// <param name="_offsetDist">The distance of the offset.</param>
        /// <returns></returns>
        public static Polygon OffsetPolygons(Polygon _polygon, double _offsetDist)
        {
            // Works like the array overload for one polygon and returns the first resulting
            // polygon, or Empty when Clipper returns no path.
            List<List<IntPoint>> paths = new List<List<IntPoint>>();
            List<Vector2d[]> polygons = new List<Vector2d[]>();

            List<IntPoint> intPoints = new List<IntPoint>();
            for (int j = 0; j < _polygon.Vertices.Length; j++)
            {
                intPoints.Add(new IntPoint((long)_polygon.Vertices[j].X, (long)_polygon.Vertices[j].Y));
            }
            paths.Add(intPoints);

            List<List<IntPoint>> s = new List<List<IntPoint>>();
            ClipperOffset sOffset = new ClipperOffset(5);
            sOffset.AddPaths(paths, JoinType.jtMiter, EndType.etClosedPolygon);
            sOffset.Execute(ref s, -_offsetDist);
            List<Vector2d> ptsInPolygon = new List<Vector2d>();
            for (int j = 0; j < s.Count; j++)
            {
                ptsInPolygon.Clear();
                for (int k = 0; k < s[j].Count; k++)
                {
                    Vector2d tempV = new Vector2d(s[j][k].X, s[j][k].Y);
                    bool flag = true;
                    for (int l = 0; l < ptsInPolygon.Count; l++)
                    {
                        if (ptsInPolygon[l] == tempV)
                        {
                            flag = false;
                            break;
                        }
                        if (GeoAlgorithms2D.DistancePoints(ptsInPolygon[l], tempV) < 1)
                        {
                            flag = false;
                            break;
                        }
                    }
                    if (flag)
                        ptsInPolygon.Add(tempV);
                }

                polygons.Add(ptsInPolygon.ToArray());
            }

            Polygon[] ps = Polygon.ToPolygonArrayFromVector2dArray(polygons.ToArray());

            if (ps.Length != 0)
                return ps[0];
            else
                return Polygon.Empty;
        }

        /// <summary>
        /// Gets the centroid as OpenTK.Vector2d.
        /// </summary>
        /// <param name="_vertices">The vertices.</param>
        /// <returns></returns>
        public static Vector2d GetCentroidAsVector2d(Vector2d[] _vertices)
        {
                // Shoelace centroid: each edge adds its cross term a to twice the signed area, and
                // (x0 + x1)·a and (y0 + y1)·a to the weighted sums, which are then divided by six
                // times the area. The area's sign cancels, so vertex order does not matter.
                double signedArea = 0.0;
                double x0 = 0.0; // Current vertex X
                double y0 = 0.0; // Current vertex Y
                double x1 = 0.0; // Next vertex X
                double y1 = 0.0; // Next vertex Y

                double a = 0.0;  // Partial signed area

                double x = 0;
                double y = 0;

                // For all vertices except last
                int i=0;
                // The loop covers each vertex to the next, and the closing edge from the last
                // vertex back to the first is added after it. An empty array fails when the first
                // vertex is indexed.
                for (; i < _vertices.Length-1; ++i)
                {
                    x0 = _vertices[i].X;
                    y0 = _vertices[i].Y;
                    x1 = _vertices[i + 1].X;
                    y1 = _vertices[i + 1].Y;
                    a = x0 * y1 - x1 * y0;
                    signedArea += a;
                    x += (x0 + x1) * a;
                    y += (y0 + y1) * a;
                }

                // Do last vertex separately to avoid performing an expensive
                // modulus operation in each iteration.
                x0 = _vertices[i].X;
                y0 = _vertices[i].Y;
                x1 = _vertices[0].X;
                y1 = _vertices[0].Y;
                a = x0 * y1 - x1 * y0;
                signedArea += a;
                x += (x0 + x1) * a;
                y += (y0 + y1) * a;

                // A polygon of zero area makes these double divisions give NaN or infinity rather
                // than throwing.
                signedArea *= 0.5;
                x /= (6 * signedArea);
                y /= (6 * signedArea);

                // For the square (0,0),(2,0),(2,2),(0,2), the cross terms are 0, 4, 4 and 0, the
                // area is 4 and both sums are 24, so the centroid is (1,1).
                return new Vector2d(x,y);
        }

        /// <summary>
        /// Gets the centroid as System.Drawing.Point.
        /// </summary>
        /// <param name="_vertices">The vertices.</param>
        /// <returns></returns>
        public static Point GetCentroidAsPoint(Vector2d[] _vertices)
        {
            Vector2d centroid = GetCentroidAsVector2d(_vertices);
            // The int casts truncate toward zero, so a centroid at (1.7, -1.7) gives the point (1,
            // -1).
            return new Point((int)centroid.X, (int)centroid.Y);
        }

        /// <summary>
        /// Convert a list of Lists of Vector2ds to a list of Vector2d array.
        /// </summary>
        /// <param name="_polygons">The _polygons.</param>
        /// <returns></returns>
        public static List<Vector2d[]> ToListVector2dArray(List<List<Vector2d>> _polygons)
        {
            List<Vector2d[]> polygons = new List<Vector2d[]>();

            Vector2d[] temp;
            for (int i = 0; i < _polygons.Count; i++)
            {
                // Each inner list is copied into a fresh array, so later changes to the lists do
                // not reach the result.
                temp = new Vector2d[_polygons[i].Count];

                for (int j = 0; j < temp.Length; j++)
                {
                    temp[j] = _polygons[i][j];
                }

                polygons.Add(temp);
            }

            return polygons;
        }

        /// <summary>
        /// Convert a list of Polygons to a list of Vector2d arrays.
        /// </summary>
        /// <param name="_polygons">The _polygons.</param>
        /// <returns></returns>
        public static List<Vector2d[]> ToListVector2dArray(Polygon[] _polygons)
        {
            List<Vector2d[]> polygons = new List<Vector2d[]>();

            Vector2d[] temp;
            for (int i = 0; i < _polygons.Length; i++)
            {
                // The Vertices arrays are shared, not copied, so writing into a returned array
                // changes the polygon's vertices without updating its edges or bounds.
                temp = _polygons[i].Vertices;
                polygons.Add(temp);
            }

            return polygons;
        }

        /// <summary>
        /// Convert an array of Vector2ds to an array of polygon objects.
        /// </summary>
        /// <param name="_polygons">The _polygons.</param>
        /// <returns></returns>
        public static Polygon[] ToPolygonArrayFromVector2dArray(Vector2d[][] _polygons)
        {
            // Each array is wrapped as it is, so the new polygons share their vertex arrays with
            // the input.
            Polygon[] polygons = new Polygon[_polygons.GetLength(0)];

            Vector2d[] temp;
            for (int i = 0; i < _polygons.GetLength(0); i++)
            {
                temp = _polygons[i];
                polygons[i] = new Polygon(temp);
            }

            return polygons;
        }
    }
}
