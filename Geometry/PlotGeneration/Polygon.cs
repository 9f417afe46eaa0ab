/*
 * Holds a polygon as a vertex array and keeps its Edges, axis-aligned Bounds and minimal bounding
 * rectangle in step with those vertices; the constructor and Update are the only places that
 * refresh them. Splitting runs IntersectsWith with its sections output, then
 * CalculateSplitPolygons, which turns those lines into a Subdivision and orders the faces through
 * RectifyPolygonSuccession. PerpendicularIntersection and ParallelIntersection instead cut one
 * piece off by walking the ring of edges from a given edge until a line crosses it. MoveTo chains
 * Move and Rotate to lay an edge onto a line. The Clipper-based clipping and offsetting convert
 * coordinates to whole numbers first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ZalmeVan.Geometry.ReversedRTree;

namespace ZalmeVan.Geometry.PlotGeneration
{
    // Polygon class
    public class Polygon
    {
        /// <summary>
        /// Shared instance with no vertices: the constructor skips the bounds step for an empty
        /// array, so its Bounds and minBounds keep default values, and several methods below return
        /// it to mean that no result was found.
        /// </summary>
        public static readonly Polygon Empty = new Polygon(new OpenTK.Vector2d[0]);
        public OpenTK.Vector2d[] Vertices { get; set; }
        public Line2D[] Edges { get; set; }
        public Rect2D Bounds { get; set; }
        /// <summary>
        /// The minimal bounding rectangle, which may lie at an angle, unlike Bounds; only the
        /// constructor and Update assign it, so it matches Vertices as long as vertices change only
        /// through those two.
        /// </summary>
        public Poly2D minBounds { get; private set; }
        /// <summary>
        /// Set to zero here; Node copies it into its angle when built from a polygon, and
        /// rotateBack turns the region back by that angle.
        /// </summary>
        public double rotatedAngle { get; set; }
        /// <summary>
        /// Starts as an empty list in every new polygon; nothing in this class adds to it.
        /// </summary>
        public List<int> edgesOnBoundaryIdx { get; set; }

        //Constructor

        public Polygon(OpenTK.Vector2d[] _vertices)
        {
            // The given array is stored itself, so writing into it later changes Vertices without
            // rebuilding Edges or Bounds.
            Vertices = _vertices;
            // The edge walks in PerpendicularIntersection and ParallelIntersection find neighbours
            // by matching one edge's End to another's Start, so they depend on these edges
            // chaining around the ring in vertex order.
            Edges = GeoAlgorithms2D.ConnectPoints(true, _vertices);
            edgesOnBoundaryIdx = new List<int>();
            // An empty array leaves Bounds and minBounds unset, which is what lets Empty be built.
            if(_vertices.Length!=0)
            {
                Bounds = GeoAlgorithms2D.BoundingBoxAdjusted(Vertices);
                OpenTK.Vector2d[] minbound = GeoAlgorithms2D.MinimalBoundingRectangle(new List<OpenTK.Vector2d>(Vertices));
                
                this.minBounds = new Poly2D(minbound);
                this.rotatedAngle = 0;
            }
        }


        public double GetArea()
        {
            // Taking the absolute value makes the area the same whether the vertices run clockwise
            // or counter-clockwise.
            return Math.Abs(GeoAlgorithms2D.PolygonArea(this.Vertices));
        }

        //return the two intersection points of the polygon and the given line
        //return Zero if line doesn't intersect polygon
        public Line2D IntersectsWith(Line2D _line)
        {
            OpenTK.Vector2d inter = new OpenTK.Vector2d();
            OpenTK.Vector2d[] intersections = new OpenTK.Vector2d[2];
            int intersectionCounter = 0;
            bool intersection = false;
            Line2DIntersection res = new Line2DIntersection();

            // Each end is moved 50 units along a direction vector, the start along
            // DirectionVectorEndStart and the end along DirectionVectorStartEnd; with vectors
            // pointing away from the other end this lengthens the line, so crossings just past the
            // given ends are still found.
            double offset = 50;

            OpenTK.Vector2d dirVStartEnd = _line.DirectionVectorEndStart;
            OpenTK.Vector2d dirVEndStart = _line.DirectionVectorStartEnd;
            double x1 = _line.Start.X + dirVStartEnd.X * offset;
            double y1 = _line.Start.Y + dirVStartEnd.Y * offset;
            double x2 = _line.End.X + dirVEndStart.X * offset;
            double y2 = _line.End.Y + dirVEndStart.Y * offset;
            OpenTK.Vector2d startOff = new OpenTK.Vector2d(x1,y1);
            OpenTK.Vector2d endOff = new OpenTK.Vector2d(x2, y2);
            _line = new Line2D(startOff, endOff);

            for (int i = 0; i < this.Edges.Length; i++)
            {
                try
                {
                    res = this.Edges[i].getLine2DIntersection(_line);
                }
                catch
                {
                    Console.WriteLine("Error in method IntersectsWith Polygon. Intersection could not be calculated.");
                }
                // Crossings are taken in edge order and the first two form the returned segment,
                // so any later crossings of a concave polygon are not looked at.
                if (res.Exists)
                {
                    intersection = res.Exists;
                    inter = res.Shared.Value;
                    intersections[intersectionCounter] = inter;
                    intersectionCounter++;
                }
                if (intersectionCounter == 2)
                {
                    Line2D intersectLine = new Line2D(intersections[0], intersections[1]);
                    return intersectLine;
                }
            }

            // A zero-length line at the origin is how fewer than two crossings are reported.
            return new Line2D(0, 0, 0, 0);
        }

        /// <summary>
        /// Builds the piece of the polygon bounded by _edge and two lines crossing it, returning
        /// the segment between the two crossings of _perpParallel and the piece's outline in
        /// _polygon; when a backwards walk around the ring comes back to its first edge, it returns
        /// Line2D.Empty and an empty outline.
        /// </summary>
        public Line2D PerpendicularIntersection(Line2D _perpendicular, Line2D _perpParallel, Line2D _edge, 
            out OpenTK.Vector2d[] _polygon)
        {
            OpenTK.Vector2d p;
            OpenTK.Vector2d[] intersections = new OpenTK.Vector2d[2];
            int intersectionCounter = 0;
            Line2DIntersection res = new Line2DIntersection();
            Line2D preEdge = new Line2D();
            Line2D postEdge = new Line2D();
            List<Line2D> prelines = new List<Line2D>();
            List<Line2D> postlines = new List<Line2D>();
            List<OpenTK.Vector2d> vertices = new List<OpenTK.Vector2d>();

            // After this swap _perpendicular is the line crossing _edge nearer _edge.End, and a
            // tie keeps the given order; both lines must cross _edge's line, because Shared.Value
            // is read here without checking that it has a value.
            if (GeoAlgorithms2D.DistancePoints(_edge.getLine2DIntersection(_perpendicular).Shared.Value, _edge.End) >
                GeoAlgorithms2D.DistancePoints(_edge.getLine2DIntersection(_perpParallel).Shared.Value, _edge.End))
            {
                Line2D perp = _perpendicular;
                _perpendicular = _perpParallel;
                _perpParallel = perp;
            }
            // The crossing of _perpendicular with _edge is the first vertex of the piece.
            res = _edge.getLine2DIntersection(_perpendicular);
            p = res.Shared.Value;
            vertices.Add(p);

            // preEdge becomes the edge ending at _edge.Start and postEdge the edge starting at
            // _edge.End, the ring neighbours before and after _edge.
            for (int i = 0; i < this.Edges.Length; i++)
            {
                if (this.Edges[i].End == _edge.Start)
                {
                    preEdge = this.Edges[i];
                }
                else if (this.Edges[i].Start == _edge.End)
                {
                    postEdge = this.Edges[i];
                }
            }
            res = _edge.getLine2DIntersection(_perpParallel);

            // When _perpParallel crosses _edge itself, at an end or between them, that point is
            // both the first recorded crossing and the second vertex.
            if (res.First == Line2DLocation.Between || res.First == Line2DLocation.End ||
                res.First == Line2DLocation.Start)
            {
                p = res.Shared.Value;
                intersections[intersectionCounter] = p;
                intersectionCounter++;
                vertices.Add(p);
            }
            else
            {
                // Otherwise the piece keeps _edge.Start, and the walk steps backwards around the
                // ring, adding each passed edge's Start, until it reaches an edge that
                // _perpParallel crosses.
                vertices.Add(_edge.Start);
                if (preEdge != null)
                {
                    while (preEdge.getLine2DIntersection(_perpParallel).First != Line2DLocation.Between &&
                        preEdge.getLine2DIntersection(_perpParallel).First != Line2DLocation.End &&
                        preEdge.getLine2DIntersection(_perpParallel).First != Line2DLocation.Start)
                    {
                        // Reaching the first walked edge again means the walk has gone all the way
                        // round without a crossing, so it stops with an empty result rather than
                        // loop forever.
                        if (prelines.Count != 0 && prelines[0] == preEdge)
                        {
                            _polygon = new OpenTK.Vector2d[0];
                            return Line2D.Empty;
                        }
                        prelines.Add(preEdge);
                        for (int i = 0; i < this.Edges.Length; i++)
                        {
                            if (this.Edges[i].End == prelines[prelines.Count - 1].Start)
                            {
                                //intersect lines from start till start of found line (==end of added line)
                                vertices.Add(preEdge.Start);
                                preEdge = this.Edges[i];
                                break;
                            }
                        }
                    }
                    // The crossing on the edge where the walk stopped becomes the first entry of
                    // intersections.
                    res = preEdge.getLine2DIntersection(_perpParallel);
                    if (res.Shared != null)
                    {
                        p = res.Shared.Value;
                        intersections[intersectionCounter] = p;
                        intersectionCounter++;
                        vertices.Add(p);
                    }
                    else
                    {
                        Console.WriteLine("no intersection with preEdge");
                    }
                }
                // Steps preEdge one edge further back, so the next search starts beyond the edge
                // already crossed.
                for (int i = 0; i < this.Edges.Length; i++)
                {
                    if (this.Edges[i].End == preEdge.Start)
                    {
                        preEdge = this.Edges[i];
                    }
                }
            }
            // Walks backwards again from preEdge to the next edge that _perpParallel crosses; in
            // both branches that crossing fills the second slot of intersections and is added as a
            // vertex.
            if (preEdge != null)
            {
                prelines.Clear();
                while (preEdge.getLine2DIntersection(_perpParallel).First != Line2DLocation.Between &&
                    preEdge.getLine2DIntersection(_perpParallel).First != Line2DLocation.End &&
                    preEdge.getLine2DIntersection(_perpParallel).First != Line2DLocation.Start)
                {
                    if (prelines.Count != 0 && prelines[0] == preEdge)
                    {
                        _polygon = new OpenTK.Vector2d[0];
                        return Line2D.Empty;
                    }
                    prelines.Add(preEdge);
                    for (int i = 0; i < this.Edges.Length; i++)
                    {
                        if (this.Edges[i].End == prelines[prelines.Count - 1].Start)
                        {
                            preEdge = this.Edges[i];
                            break;
                        }
                    }
                }
                res = preEdge.getLine2DIntersection(_perpParallel);
                if (res.Shared != null)
                {
                    p = res.Shared.Value;
                    intersections[intersectionCounter] = p;
                    intersectionCounter++;
                    vertices.Add(p);
                }
                else
                {
                    Console.WriteLine("no intersection");
                }
            }
            // Walks forwards from postEdge until _perpendicular meets an edge at a located point,
            // where Before and After count as well as points on the edge; the point found is held
            // in p.
            if (postEdge != null)
            {
                postlines.Clear();
                postlines.Add(postEdge);
                res = postEdge.getLine2DIntersection(_perpendicular);
                while (res.First != Line2DLocation.Between && res.First != Line2DLocation.Start && 
                    res.First != Line2DLocation.End && res.First != Line2DLocation.Before && 
                    res.First != Line2DLocation.After)
                {
                    for (int i = 0; i < this.Edges.Length; i++)
                    {
                        if (this.Edges[i].Start == postlines[postlines.Count - 1].End)
                        {
                            postEdge = this.Edges[i];
                            postlines.Add(postEdge);
                            break;
                        }
                    }
                    res = postEdge.getLine2DIntersection(_perpendicular);
                }
                if (res.Shared != null)
                {
                    p = res.Shared.Value;
                }
                else
                {
                    Console.WriteLine("no intersection");
                }
            }
            // When preEdge and postEdge differ, the edges from preEdge backwards up to but not
            // including postEdge are collected, and their Starts close the outline; zero-length
            // edges add no vertex, so no point is repeated.
            if (preEdge != postEdge)
            {
                prelines.Clear();
                Line2D temp = preEdge;
                while (temp != postEdge)
                {
                    prelines.Add(temp);
                    for (int i = 0; i < this.Edges.Length; i++)
                    {
                        if (this.Edges[i].End == prelines[prelines.Count - 1].Start)
                        {
                            temp = this.Edges[i];
                            break;
                        }
                    }
                }
                for (int i = 0; i < prelines.Count; i++)
                {
                    if (prelines[i].Length != 0)
                    {
                        vertices.Add(prelines[i].Start);
                    }
                }
            }
            _polygon = vertices.ToArray();


            // The returned segment joins the two crossings of _perpParallel, first the one met
            // first.
            Line2D result = new Line2D(intersections[0], intersections[1]);

            return result;
        }

        /* Calculates the intersection of the polygon with the parallel line to _parallelEdge by
         * finding the two edges the current polygon crosses and the new points. Those are combined
         * with the relevant points of the polygon to give a new polygon representing this subsection
         */
        public Line2D ParallelIntersection(Line2D _line, Line2D _parallelEdge, out OpenTK.Vector2d[] _polygon)
        {
            // Returns the segment between _line's crossings on either side of _parallelEdge, and
            // in _polygon the outline from _parallelEdge round to _line, or Line2D.Empty with an
            // empty outline when a walk goes round the ring without a crossing.
            OpenTK.Vector2d p;
            OpenTK.Vector2d[] intersections = new OpenTK.Vector2d[2];
            int intersectionCounter = 0;
            Line2DIntersection res = new Line2DIntersection();
            Line2D preEdge = new Line2D();
            Line2D postEdge = new Line2D();
            List<Line2D> prelines = new List<Line2D>();
            List<Line2D> postlines = new List<Line2D>();
            List<OpenTK.Vector2d> vertices = new List<OpenTK.Vector2d>();

            // Same neighbour search as in PerpendicularIntersection: preEdge ends at
            // _parallelEdge.Start and postEdge starts at _parallelEdge.End.
            for (int i = 0; i < this.Edges.Length; i++)
            {
                if (this.Edges[i].End == _parallelEdge.Start)
                {
                    preEdge = this.Edges[i];
                }
                else if (this.Edges[i].Start == _parallelEdge.End)
                {
                    postEdge = this.Edges[i];
                }
            }
            // The piece always begins with the two ends of _parallelEdge, in that order.
            vertices.Add(_parallelEdge.Start);
            vertices.Add(_parallelEdge.End);

            if (preEdge != null)
            {
                // Walks backwards until an edge crossed by _line; the passed edges are kept in
                // prelines so their Starts can be added later in reverse, and meeting the first
                // edge again stops the search.
                while (preEdge.getLine2DIntersection(_line).First != Line2DLocation.Between &&
                    preEdge.getLine2DIntersection(_line).First != Line2DLocation.End &&
                    preEdge.getLine2DIntersection(_line).First != Line2DLocation.Start)
                {
                    if (prelines.Count != 0 && prelines[0] == preEdge)
                    {
                        _polygon = new OpenTK.Vector2d[0];
                        return Line2D.Empty;
                    }
                    prelines.Add(preEdge);
                    for (int i = 0; i < this.Edges.Length; i++)
                    {
                        if (this.Edges[i].End == prelines[prelines.Count - 1].Start)
                        {
                            preEdge = this.Edges[i];
                            break;
                        }
                    }
                }
                // The backward crossing fills intersections[0].
                res = preEdge.getLine2DIntersection(_line);
                if (res.Shared != null)
                {
                    p = res.Shared.Value;
                    intersections[intersectionCounter] = p;
                    intersectionCounter++;
                }
                else
                {
                    Console.WriteLine("no intersection");
                }
            }
            // The same walk forwards from postEdge, keeping passed edges in postlines; its
            // crossing fills intersections[1].
            if (postEdge != null)
            {
                while (postEdge.getLine2DIntersection(_line).First != Line2DLocation.Between &&
                    postEdge.getLine2DIntersection(_line).First != Line2DLocation.End &&
                    postEdge.getLine2DIntersection(_line).First != Line2DLocation.Start)
                {
                    if (postlines.Count != 0 && postlines[0] == postEdge)
                    {
                        _polygon = new OpenTK.Vector2d[0];
                        return Line2D.Empty;
                    }
                    postlines.Add(postEdge);
                    for (int i = 0; i < this.Edges.Length; i++)
                    {
                        if (this.Edges[i].Start == postlines[postlines.Count - 1].End)
                        {
                            postEdge = this.Edges[i];
                            break;
                        }
                    }
                }
                res = postEdge.getLine2DIntersection(_line);
                if (res.Shared != null)
                {
                    p = res.Shared.Value;
                    intersections[intersectionCounter] = p;
                    intersectionCounter++;
                }
                else
                {
                    Console.WriteLine("no intersection");
                }
            }
            // The Ends of the forward-passed edges follow _parallelEdge.End, tracing the boundary
            // up to the edge that _line crosses.
            for (int i = 0; i < postlines.Count; i++)
            {
                if (postlines[i].Length != 0)
                {
                    vertices.Add(postlines[i].End);
                }
            }
            List<OpenTK.Vector2d> tempIntersections = new List<OpenTK.Vector2d>()
            {
                intersections[0], intersections[1]
            };
            // Of the two crossings, the one nearer the last vertex so far is added first, so the
            // outline runs from the forward side across _line to the backward side.
            OpenTK.Vector2d test = vertices[vertices.Count - 1];
            double dist1 = GeoAlgorithms2D.DistancePoints(tempIntersections[0], test);
            double dist2 = GeoAlgorithms2D.DistancePoints(tempIntersections[1], test);
            if (dist1 < dist2)
            {
                vertices.Add(tempIntersections[0]);
                tempIntersections.Remove(tempIntersections[0]);
            }
            else
            {
                vertices.Add(tempIntersections[1]);
                tempIntersections.Remove(tempIntersections[1]);
            }
            vertices.Add(tempIntersections[0]);
            // prelines is read from last to first so the boundary comes back in ring order towards
            // _parallelEdge.Start.
            for (int i = prelines.Count - 1; i >= 0; i--)
            {
                if (prelines[i].Length != 0)
                {
                    vertices.Add(prelines[i].Start);
                }
            }
            // Example with square (0,0),(10,0),(10,10),(0,10), edges in vertex order,
            // _parallelEdge (0,0)-(10,0) and _line at y = 4: both neighbours cross at once, (10,4)
            // is nearer (10,0) than (0,4), so vertices are (0,0),(10,0),(10,4),(0,4). Edges
            // (10,0)-(10,4) and (0,4)-(0,0) do not cross, so nothing is swapped; when they do
            // cross, swapping vertices 2 and 3 removes the crossing.
            Line2D tempLine = new Line2D(vertices[1], vertices[2]);
            Line2D preLine = new Line2D(vertices[3], vertices[0]);
            if (tempLine.Intersect(preLine))
            {
                OpenTK.Vector2d tempVec = vertices[2];
                vertices[2] = vertices[3];
                vertices[3] = tempVec;
            }

            _polygon = vertices.ToArray();

            Line2D result = new Line2D(intersections[0], intersections[1]);

            return result;
        }

        /// <summary>
        /// Splits the edges at the first two distinct crossings of _line and returns the chord
        /// between them, putting the split edges, the untouched edges and the chord into _sections,
        /// the line set that CalculateSplitPolygons takes.
        /// </summary>
        public Line2D IntersectsWith(Line2D _line, out Line2D[] _sections)
        {
            OpenTK.Vector2d inter = new OpenTK.Vector2d();
            List<OpenTK.Vector2d> intersections = new List<OpenTK.Vector2d>();
            // The line is lengthened by 0.001 in x at each end and y moves along the slope so the
            // ends stay on it; for (0,0)-(10,5) sgn is 1, the slope 0.5, and the ends become
            // (-0.001,-0.0005) and (10.001,5.0005).
            double pointOffset = 0.001;
            double dy = _line.End.Y - _line.Start.Y;
            double dx = _line.End.X - _line.Start.X;
            double sgn = _line.Start.X < _line.End.X ? 1 : -1;

            double x1 = _line.Start.X - sgn * pointOffset;
            double x2 = _line.End.X + sgn * pointOffset;
            Line2D offline;
            if (dy != 0 && dx != 0)
            {
                double y1 = _line.Start.Y - sgn * (_line.End.Y - _line.Start.Y) / (_line.End.X - _line.Start.X) * pointOffset;
                double y2 = _line.End.Y + sgn * (_line.End.Y - _line.Start.Y) / (_line.End.X - _line.Start.X) * pointOffset;
                offline = new Line2D(x1, y1, x2, y2);
            }
            else if(dy == 0)
            {
                // This branch also takes a zero-length line, which the Length check below then
                // turns away.
                offline = new Line2D(x1, _line.Start.Y, x2, _line.End.Y);
            }
            else if (_line.End.Y - _line.Start.Y > 0)
            {
                // A vertical line is lengthened in y instead, in the direction it runs.
                offline = new Line2D(_line.Start.X, _line.Start.Y - pointOffset, _line.End.X, _line.End.Y + pointOffset);
            }
            else
            {
                offline = new Line2D(_line.Start.X, _line.Start.Y + pointOffset, _line.End.X, _line.End.Y - pointOffset);
            }

            Line2DIntersection l2d = new Line2DIntersection();
            List<Line2D> preSections = new List<Line2D>();

            // A line with no length, or one missing Bounds, skips every edge test and gives no
            // sections.
            if (_line.Length != 0 && this.Bounds.IntersectsWith(offline))
            {
                for (int i = 0; i < this.Edges.Length; i++)
                {
                    l2d = this.Edges[i].getLine2DIntersection(offline);
                    // Only the first two distinct crossings split an edge; an edge crossed after
                    // that is kept whole.
                    if (l2d.Exists && intersections.Count < 2)
                    {
                        bool notSameAsPrevious = true;
                        inter = l2d.Shared.Value;
                        for (int j = 0; j < intersections.Count; j++)
                        {
                            // A crossing within 0.001 in x and y of one already found, as at a
                            // vertex shared by two edges, is not counted again, and that edge is
                            // kept whole.
                            if (Math.Abs(intersections[j].X - inter.X) < 0.001
                                && Math.Abs(intersections[j].Y - inter.Y) < 0.001)
                            {
                                notSameAsPrevious = false;
                                break;
                            }
                        }
                        if (notSameAsPrevious)
                        {
                            intersections.Add(inter);
                            //break into sections

                            Line2D newLine1 = new Line2D(Edges[i].Start, inter);
                            // The crossed edge is replaced by its two parts, and a part of zero
                            // length, from a crossing at an edge end, is dropped.
                            if (newLine1.Length != 0)
                            {
                                preSections.Add(
                                    new Line2D(Edges[i].Start, inter));
                            }
                            Line2D newLine2 = new Line2D(inter, Edges[i].End);
                            if (newLine2.Length != 0)
                            {
                                preSections.Add(
                                   new Line2D(inter, Edges[i].End));
                            }

                        }
                        else
                        {
                            preSections.Add(this.Edges[i]);
                        }
                    }
                    else
                    {
                        preSections.Add(this.Edges[i]);
                    }
                }

                // For square (0,0),(10,0),(10,10),(0,10) and line (-5,5)-(15,5), the crossings
                // (10,5) and (0,5) split two edges into four parts; with the two whole edges and
                // the chord (10,5)-(0,5) that gives seven sections.
                if (intersections.Count >= 2)
                {
                    Line2D temp = new Line2D(intersections[0], intersections[1]);
                    if (temp.Length != 0)
                    {
                        preSections.Add(temp);
                    }
                    _sections = new Line2D[preSections.Count];
                    for (int i = 0; i < _sections.Count(); i++)
                    {
                        _sections[i] = preSections[i];
                    }
                    return temp;
                }
                // Fewer than two crossings gives no sections and Line2D.Empty.
                _sections = new Line2D[0];
                return Line2D.Empty;
            }
            _sections = new Line2D[0];
            return Line2D.Empty;
        }

        /* Splits the polygon along the given lines into new polygons and returns them
         * in a consistent order.
         */
        public Polygon[] CalculateSplitPolygons(Line2D[] _lines)
        {
            // The faces of the subdivision built from the lines are read back as vertex arrays.
            var dcel = Subdivision.FromLines(_lines, 0);
            var polys = dcel.ToPolygons();
            Polygon[] polies = new Polygon[polys.GetLength(0)];

            // If ordering throws, the faces are wrapped in the order the subdivision gave them;
            // with no faces at all, reading face 0 throws and an empty array results.
            try
            {
                polies = RectifyPolygonSuccession(polys);
            }
            catch
            {
                for (int i = 0; i < polys.GetLength(0); i++)
                {
                    polies[i] = new Polygon(polys[i]);
                }
            }


            for (int i = 0; i < polies.Length; i++)
            {
                polys[i] = new OpenTK.Vector2d[polies[i].Vertices.Length];
                for (int j = 0; j < polies[i].Vertices.Length; j++)
                {
                    polys[i][j] = polies[i].Vertices[j];
                }
            }
            return polies;
        }


        /// <summary>
        /// Orders the faces so that the first two always lie the same way round the line they
        /// share; faces after the second keep their order, and a single face comes back alone.
        /// </summary>
        private Polygon[] RectifyPolygonSuccession(OpenTK.Vector2d[][] _polygons)
        {
            OpenTK.Vector2d[] intersections = new OpenTK.Vector2d[2];
            Polygon[] ret = new Polygon[Math.Max(2, _polygons.GetLength(0))];
            int intersectCount = 0;
            bool join = false;
            //find same shared vertices of polygon[0] and [1] (only works with 2 polygons)
            for (int i = 0; i < _polygons.GetLength(0) - 1; i++)
            {
                // Looks for two distinct points shared by faces i and i+1; a second hit on the
                // same point is undone by decrementing the count, so intersections never holds
                // more than two.
                for (int j = 0; j < _polygons[i].Length; j++)
                {
                    for (int k = 0; k < _polygons[i + 1].Length; k++)
                    {
                        if (_polygons[i][j] == _polygons[i + 1][k])
                        {
                            intersections[intersectCount] = _polygons[i][j];
                            intersectCount++;
                        }
                        if (intersectCount > 1 && intersections[intersectCount - 1] != intersections[intersectCount - 2])
                        {
                            join = true;
                            break;
                        }
                        else if (intersectCount > 1 && intersections[intersectCount - 1] == intersections[intersectCount - 2])
                        {
                            intersectCount--;
                        }
                    }
                    if (join)
                    {
                        break;
                    }
                }
                if (join)
                {
                    break;
                }
            }
            Line2D intersectLine = new Line2D(intersections[0], intersections[1]);
            //determine clockwise rotation
            int index = 0;
            // index moves to the first vertex of face 0 that is not at the shared line's Start or
            // End, since only such a vertex can tell Left from Right.
            while(intersectLine.Locate(_polygons[0][index]) == Line2DLocation.Start || intersectLine.Locate(_polygons[0][index]) == Line2DLocation.End)
            {
                index++;
            }
            // For a shared line whose Angle lies between -0.75π and 0.25π, face 0 goes second when
            // it lies Left of the line; for any other angle it goes second when it lies Right.
            double min = -Math.PI * 0.75;
            double max = Math.PI * 0.25;
            if (_polygons.GetLength(0) > 1)
            {
                if (intersectLine.Angle > min && intersectLine.Angle < max)
                {
                    if (intersectLine.Locate(_polygons[0][index]) == Line2DLocation.Left)
                    {
                        ret[0] = new Polygon(_polygons[1]);
                        ret[1] = new Polygon(_polygons[0]);
                    }
                    else
                    {
                        ret[0] = new Polygon(_polygons[0]);
                        ret[1] = new Polygon(_polygons[1]);
                    }
                }
                else if (intersectLine.Locate(_polygons[0][index]) == Line2DLocation.Right)
                {
                    ret[0] = new Polygon(_polygons[1]);
                    ret[1] = new Polygon(_polygons[0]);
                }
                else
                {
                    ret[0] = new Polygon(_polygons[0]);
                    ret[1] = new Polygon(_polygons[1]);
                }
                // Faces from the third on are added in input order after the ordered pair.
                for (int i = 2; i < ret.Length; i++)
                {
                    ret[i] = new Polygon(_polygons[i]);
                }
            }
            else
            {
                ret = new Polygon[] { new Polygon(_polygons[0]) };
            }

            return ret;
        }

        //moves polygon closer towards a given line
        public void MoveTo(Line2D _line)
        {
            // Finds the edge whose midpoint is nearest the line's midpoint and shifts the polygon
            // so that midpoint lands on it, then turns that edge onto the line.
            OpenTK.Vector2d line_middle = CalculateMidPoint(_line);
            List<OpenTK.Vector2d> edgeMids = new List<OpenTK.Vector2d>();
            for (int i = 0; i < this.Edges.Length; i++)
            {
                edgeMids.Add(CalculateMidPoint(this.Edges[i]));
            }
            int nP = GeoAlgorithms2D.NearestPoint(edgeMids.ToArray(), line_middle);
            Move(line_middle, edgeMids[nP]);
            // Edges[nP] is read after Move, so it is the shifted edge; it and _line now share that
            // midpoint, so when they are not parallel Rotate pivots about it.
            Rotate(this.Edges[nP], _line);
        }

        /// <summary>
        /// Rotates the polygon around the intersection of the reference edge and the given line.
        /// </summary>
        /// <param name="_reference">the edge of the polygon to be aligned</param>
        /// <param name="_line">the line to align the reference edge with</param>
        public void Rotate(Line2D _reference, Line2D _line)
        {
            // Any relation other than Divergent leaves the polygon unchanged.
            Line2DIntersection res = _reference.getLine2DIntersection(_line);
            if(res.Relation != Line2DRelation.Divergent)
            {
                return;
            }
            // The angle is measured at the pivot between the reference edge's start and whichever
            // end of _line lies nearer that start.
            OpenTK.Vector2d pivotFix = _reference.Start;
            OpenTK.Vector2d pivotMove = GeoAlgorithms2D.DistancePoints(_reference.Start, _line.Start) <
                GeoAlgorithms2D.DistancePoints(_reference.Start, _line.End) ? _line.Start : _line.End;
            OpenTK.Vector2d intersection = res.Shared.Value;
            double angle = GeoAlgorithms2D.AngleBetween(pivotFix, pivotMove, intersection);
            OpenTK.Vector2d[] newVertices = new OpenTK.Vector2d[this.Vertices.Length];
            for (int i = 0; i < this.Vertices.Length; i++)
            {
                // Each vertex is turned by the angle with the standard rotation matrix about the
                // pivot, then shifted back.
                OpenTK.Vector2d tempVert = this.Vertices[i] - intersection;
                double dir1 = ((tempVert.X * Math.Cos(angle)) - (tempVert.Y * Math.Sin(angle)));
                double dir2 = ((tempVert.X * Math.Sin(angle)) + (tempVert.Y * Math.Cos(angle)));
                newVertices[i] = new OpenTK.Vector2d(dir1, dir2) + intersection;
            }
            this.Update(newVertices);
        }

        /// <summary>
        /// Rebuilds Edges, Bounds and minBounds after a vertex change; rotatedAngle and
        /// edgesOnBoundaryIdx are left as they were, and an empty array keeps the old Bounds and
        /// minBounds.
        /// </summary>
        private void Update(OpenTK.Vector2d[] _vertices)
        {
            this.Vertices = _vertices;

            this.Edges = GeoAlgorithms2D.ConnectPoints(true, _vertices);
            if (_vertices.Length != 0)
            {
                this.Bounds = GeoAlgorithms2D.BoundingBoxAdjusted(Vertices);
                this.minBounds = new Poly2D(GeoAlgorithms2D.MinimalBoundingRectangle(new List<OpenTK.Vector2d>(Vertices)));
            }
        }

        public void Move(OpenTK.Vector2d _destination, OpenTK.Vector2d _reference)
        {
            // The shift carries _reference onto _destination: destination (5,5) and reference
            // (2,1) move every vertex by (3,4).
            double dif1 = _destination.X - _reference.X;
            double dif2 = _destination.Y - _reference.Y;
            OpenTK.Vector2d[] newVertices = new OpenTK.Vector2d[this.Vertices.Length];

            for (int i = 0; i < newVertices.Length; i++)
            {
                newVertices[i] = new OpenTK.Vector2d(this.Vertices[i].X + dif1, this.Vertices[i].Y + dif2);
            }
            Update(newVertices);
        }


        private OpenTK.Vector2d CalculateMidPoint(Line2D _line)
        {
            double midX = _line.Start.X + ((_line.End.X - _line.Start.X) / 2);
            double midY = _line.Start.Y + ((_line.End.Y - _line.Start.Y) / 2);
            return new OpenTK.Vector2d(midX, midY);
        }

        /// <summary>
        /// Uses the parametric form with the cross product of the directions as denominator: for
        /// (0,0)-(2,2) and (0,2)-(2,0), test is -8, t and r are both 0.5, giving (1,1).
        /// </summary>
        public static OpenTK.Vector2d FindLine2DIntersection(Line2D _line1, Line2D _line2)
        {
            //first check for paralleism -> denompart1 and 2
            //if parallel return 0 0
            double test = (_line1.End.X - _line1.Start.X) * (_line2.End.Y - _line2.Start.Y)
                            - (_line1.End.Y - _line1.Start.Y) * (_line2.End.X - _line2.Start.X);
            if (test == 0)
            {
                //lines are parallel
                return new OpenTK.Vector2d();
            }
            double t = ((_line1.Start.Y - _line2.Start.Y) * (_line2.End.X - _line2.Start.X)
                            - (_line1.Start.X - _line2.Start.X) * (_line2.End.Y - _line2.Start.Y)) / test;
            double r = ((_line1.Start.Y - _line2.Start.Y) * (_line1.End.X - _line1.Start.X)
                            - (_line1.Start.X - _line2.Start.X) * (_line1.End.Y - _line1.Start.Y)) / test;
            // t and r outside 0..1 put the crossing beyond a segment end; then, and for parallel
            // or collinear lines, (0,0) is returned, the same value as a real crossing at the
            // origin.
            if (t < 0.0 || t > 1.0 || r < 0.0 || r > 1.0)
            {
                return new OpenTK.Vector2d();
            }
            return new OpenTK.Vector2d(_line1.Start.X + t * (_line1.End.X - _line1.Start.X),
                _line1.Start.Y + t * (_line1.End.Y - _line1.Start.Y));
        }

        public static Polygon ClipPolygons(Polygon _clip, Polygon _subject)
        {
            // Returns the area of _clip not covered by _subject, computed by Clipper on vertices
            // cut to whole numbers.
            List<List<ClipperLib.IntPoint>> subj = new List<List<ClipperLib.IntPoint>>();
            List<List<ClipperLib.IntPoint>> sln = new List<List<ClipperLib.IntPoint>>();
            List<List<ClipperLib.IntPoint>> cp = new List<List<ClipperLib.IntPoint>>();
            List<ClipperLib.IntPoint> pt1 = new List<ClipperLib.IntPoint>();
            List<ClipperLib.IntPoint> pt2 = new List<ClipperLib.IntPoint>();
            ClipperLib.Clipper c = new ClipperLib.Clipper(0);


            pt2 = _subject.FromPolygonToListIntPoint();
            subj.Add(pt2);
            c.AddPaths(subj, ClipperLib.PolyType.ptSubject, true);


            pt1 = _clip.FromPolygonToListIntPoint();
            subj.Add(pt1);
            c.AddPath(pt1, ClipperLib.PolyType.ptClip, true);



            // The XOR result decides only which message is printed.
            c.Execute(ClipperLib.ClipType.ctXor, sln, ClipperLib.PolyFillType.pftPositive, ClipperLib.PolyFillType.pftPositive);
            if (sln.Count == 0)
            {
                Console.WriteLine("no intersection");
            }
            else
            {
                Console.WriteLine("intersection");
            }

            // The clipper is reset and loaded the other way round, _clip as subject and _subject
            // as clip, so the difference takes _subject away from _clip.
            subj.Clear();
            subj.Add(pt1);
            c.Clear();
            c.AddPaths(subj, ClipperLib.PolyType.ptSubject, true);
            c.AddPath(pt2, ClipperLib.PolyType.ptClip, true);

            c.Execute(ClipperLib.ClipType.ctDifference, cp);

            Polygon polyreturn;
            // Only the first output path is kept; further pieces are dropped, and no output gives
            // Empty.
            if (cp.Count > 0)
            {
                polyreturn = FromListIntPointToPolygon(cp[0]);
            }
            else
            {
                polyreturn = Polygon.Empty;
            }
            return polyreturn;
        }

        private static Polygon FromListIntPointToPolygon(List<ClipperLib.IntPoint> _intPTList)
        {

            OpenTK.Vector2d[] ret = new OpenTK.Vector2d[_intPTList.Count];
            for (int i = 0; i < _intPTList.Count; i++)
            {
                ret[i] = new OpenTK.Vector2d(_intPTList[i].X, _intPTList[i].Y);
            }
            return new Polygon(ret);

        }


        private List<ClipperLib.IntPoint> FromPolygonToListIntPoint()
        {
            List<ClipperLib.IntPoint> ret = new List<ClipperLib.IntPoint>();
            for (int i = 0; i < this.Vertices.Length; i++)
            {
                // The cast truncates toward zero, so 3.9 becomes 3 and -3.9 becomes -3.
                ret.Add(new ClipperLib.IntPoint((long)this.Vertices[i].X, (long)this.Vertices[i].Y));
            }
            return ret;
        }




        /// <summary>
        /// Offsets all polygons in one Clipper pass; the output has one polygon per result path, so
        /// it can hold more or fewer entries than the input and need not line up with it by index.
        /// </summary>
        public static Polygon[] OffsetPolygons(Polygon[] _polygons, double _offsetDist)
        {
            List<List<ClipperLib.IntPoint>> pts = new List<List<ClipperLib.IntPoint>>();

            List<OpenTK.Vector2d[]> retPolygons = new List<OpenTK.Vector2d[]>();



            for (int i = 0; i < _polygons.Length; i++)
            {
                List<ClipperLib.IntPoint> vertices = new List<ClipperLib.IntPoint>();
                for (int j = 0; j < _polygons[i].Vertices.Length; j++)
                {
                    vertices.Add(new ClipperLib.IntPoint((long)_polygons[i].Vertices[j].X, (long)_polygons[i].Vertices[j].Y));
                }
                pts.Add(vertices);
            }


            List<List<ClipperLib.IntPoint>> result = new List<List<ClipperLib.IntPoint>>();
            // 5 is the miter limit for the jtMiter joins, and the distance is negated so that a
            // positive _offsetDist shrinks the polygons.
            ClipperLib.ClipperOffset resultOffset = new ClipperLib.ClipperOffset(5);
            resultOffset.AddPaths(pts, ClipperLib.JoinType.jtMiter, ClipperLib.EndType.etClosedPolygon);
            resultOffset.Execute(ref result, -_offsetDist);

            List<OpenTK.Vector2d> offsetPolygon = new List<OpenTK.Vector2d>();
            //cleanse offsetted polygon by removing unnecessary vertices
            for (int i = 0; i < result.Count; i++)
            {
                // Clipper points are whole numbers, so two different points lie at least 1 apart;
                // the under-1 test therefore drops only exact repeats of any earlier vertex, not
                // only the previous one.
                offsetPolygon.Clear();
                for (int j = 0; j < result[i].Count; j++)
                {
                    OpenTK.Vector2d current = new OpenTK.Vector2d(result[i][j].X, result[i][j].Y);
                    bool add = true;
                    for (int k = 0; k < offsetPolygon.Count; k++)
                    {
                        if (offsetPolygon[k] == current)
                        {
                            add = false;
                            break;
                        }
                        if (GeoAlgorithms2D.DistancePoints(offsetPolygon[k], current) < 1)
                        {
                            add = false;
                            break;
                        }
                    }
                    if (add)
                    {
                        offsetPolygon.Add(current);
                    }
                }

                retPolygons.Add(offsetPolygon.ToArray());
            }

            return ToPolygonArrayFromVector2dArray(retPolygons.ToArray());
        }

        /*
         * Old offset method for separate polygons
         */
        public static Polygon[] OffsetPolygons2(Polygon[] _polygons, double _offsetDist)
        {
            // Offsets each polygon on its own, so the result lines up with the input by index.
            Polygon[] ret = new Polygon[_polygons.Length];

            for (int p = 0; p < ret.Length; p++)
            {
                List<ClipperLib.IntPoint> pts = new List<ClipperLib.IntPoint>();
                for (int i = 0; i < _polygons[p].Vertices.Length; i++)
                {
                    pts.Add(new ClipperLib.IntPoint((long)_polygons[p].Vertices[i].X, (long)_polygons[p].Vertices[i].Y));
                }

                List<List<ClipperLib.IntPoint>> result = new List<List<ClipperLib.IntPoint>>();
                ClipperLib.ClipperOffset resultOffset = new ClipperLib.ClipperOffset(5);
                resultOffset.AddPaths(new List<List<ClipperLib.IntPoint>>() { pts }, ClipperLib.JoinType.jtMiter, ClipperLib.EndType.etClosedPolygon);
                resultOffset.Execute(ref result, -_offsetDist);

                List<ClipperLib.IntPoint> offsetPolygon = new List<ClipperLib.IntPoint>();
                //cleanse offsetted polygon by removing unnecessary vertices
                if (result.Count > 0)
                {
                    // Only the first path of each offset is kept.
                    for (int i = 0; i < result[0].Count; i++)
                    {
                        ClipperLib.IntPoint current = new ClipperLib.IntPoint(result[0][i].X, result[0][i].Y);
                        bool add = true;
                        for (int j = 0; j < offsetPolygon.Count; j++)
                        {
                            OpenTK.Vector2d offs = new OpenTK.Vector2d(offsetPolygon[j].X, offsetPolygon[j].Y);
                            OpenTK.Vector2d curr = new OpenTK.Vector2d(current.X, current.Y);
                            if (offs == curr)
                            {
                                add = false;
                                break;
                            }
                            if (GeoAlgorithms2D.DistancePoints(offs, curr) < 1)
                            {
                                add = false;
                                break;
                            }
                        }
                        if (add)
                        {
                            offsetPolygon.Add(current);
                        }
                    }
                    ret[p] = FromListIntPointToPolygon(offsetPolygon);
                }
                else
                {
                    // When the offset leaves nothing, as when a polygon is too small to shrink by
                    // that distance, the truncated original is returned in its place.
                    ret[p] = FromListIntPointToPolygon(pts);
                }

            }

            return ret;
        }

        /*
         * offsets a polygon by a given distance
         * returns empty polygon in case of error
         */
        public static Polygon OffsetPolygons(Polygon _polygon, double _offsetDist)
        {
            // Offsets one polygon and returns the first resulting path, or Empty when the offset
            // leaves nothing.
            List<List<ClipperLib.IntPoint>> pts = new List<List<ClipperLib.IntPoint>>();
            List<OpenTK.Vector2d[]> retPolygons = new List<OpenTK.Vector2d[]>();

            List<ClipperLib.IntPoint> vertices = new List<ClipperLib.IntPoint>();
            for (int j = 0; j < _polygon.Vertices.Length; j++)
            {
                vertices.Add(new ClipperLib.IntPoint((long)_polygon.Vertices[j].X, (long)_polygon.Vertices[j].Y));
            }
            pts.Add(vertices);


            List<List<ClipperLib.IntPoint>> result = new List<List<ClipperLib.IntPoint>>();
            ClipperLib.ClipperOffset resultOffset = new ClipperLib.ClipperOffset(5);
            resultOffset.AddPaths(pts, ClipperLib.JoinType.jtMiter, ClipperLib.EndType.etClosedPolygon);
            resultOffset.Execute(ref result, -_offsetDist);

            List<OpenTK.Vector2d> offsetPolygon = new List<OpenTK.Vector2d>();
            //cleanse offsetted polygon by removing unnecessary vertices
            for (int i = 0; i < result.Count; i++)
            {
                offsetPolygon.Clear();
                for (int j = 0; j < result[i].Count; j++)
                {
                    OpenTK.Vector2d current = new OpenTK.Vector2d(result[i][j].X, result[i][j].Y);
                    bool add = true;
                    for (int k = 0; k < offsetPolygon.Count; k++)
                    {
                        if (offsetPolygon[k] == current)
                        {
                            add = false;
                            break;
                        }
                        if (GeoAlgorithms2D.DistancePoints(offsetPolygon[k], current) < 1)
                        {
                            add = false;
                            break;
                        }
                    }
                    if (add)
                    {
                        offsetPolygon.Add(current);
                    }
                }

                retPolygons.Add(offsetPolygon.ToArray());
            }

            Polygon[] offsetPolygons = ToPolygonArrayFromVector2dArray(retPolygons.ToArray());
            if (offsetPolygons.Length != 0)
            {
                return offsetPolygons[0];
            }
            else
            {
                return Polygon.Empty;
            }

        }


        /// <summary>
        /// Computes the centroid with the shoelace sums; for square (0,0),(2,0),(2,2),(0,2) the
        /// cross products are 0, 4, 4, 0, the area is 4, and both sums are 24, giving (1,1).
        /// </summary>
        public static OpenTK.Vector2d GetCentroidAsVector2d(OpenTK.Vector2d[] _vertices)
        {
            double area = 0;                         // Accumulates area in the loop
            double x;              // x, y are the coordinates of
            double y;              // the current point
            double xNext;          // xNext, yNext are the coordinates of
            double yNext;          // the next point
            double temp;    // Value of the cross product  
            double cx = 0, cy = 0;

            int i;

            for (i = 0; i < _vertices.Length - 1; i++)
            {
                x = _vertices[i].X;
                y = _vertices[i].Y;
                xNext = _vertices[i + 1].X;
                yNext = _vertices[i + 1].Y;
                temp = x * yNext - xNext * y;
                area += temp;                                    // Update the area
                cx += (x + xNext) * temp;
                cy += (y + yNext) * temp;
            }
            // The closing pair joins the last vertex to the first; if the first vertex is repeated
            // at the end, this term is zero and changes nothing.
            x = _vertices[i].X;
            y = _vertices[i].Y;
            xNext = _vertices[0].X;
            yNext = _vertices[0].Y;
            temp = x * yNext - xNext * y;
            area += temp;
            cx += (x + xNext) * temp;
            cy += (y + yNext) * temp;

            area /= 2;

            // The sign of the area cancels with the sign of the sums, so either vertex order gives
            // the same point; a zero area divides by zero and gives non-finite values, and an
            // empty array throws when _vertices[0] is read.
            cx /= (6 * area);
            cy /= (6 * area);

            return new OpenTK.Vector2d(cx, cy);
        }

        public static Point GetCentroidAsPoint(OpenTK.Vector2d[] _vertices)
        {
            OpenTK.Vector2d vertex = GetCentroidAsVector2d(_vertices);
            // The coordinates are truncated toward zero to fit Point.
            return new Point((int)vertex.X, (int)vertex.Y);
        }



        /// <summary>
        /// Copies each inner list into a new array.
        /// </summary>
        public static List<OpenTK.Vector2d[]> ToListVector2dArray(List<List<OpenTK.Vector2d>> _polygons)
        {
            List<OpenTK.Vector2d[]> ret = new List<OpenTK.Vector2d[]>();
            for (int p = 0; p < _polygons.Count; p++)
            {
                OpenTK.Vector2d[] vertices = new OpenTK.Vector2d[_polygons[p].Count];
                for (int i = 0; i < vertices.Length; i++)
                {
                    vertices[i] = _polygons[p][i];
                }
                ret.Add(vertices);
            }
            return ret;
        }

        /// <summary>
        /// The returned arrays are the polygons' own Vertices arrays, so writing into them changes
        /// those polygons.
        /// </summary>
        public static List<OpenTK.Vector2d[]> ToListVector2dArray(Polygon[] _polygons)
        {
            List<OpenTK.Vector2d[]> ret = new List<OpenTK.Vector2d[]>();
            for (int p = 0; p < _polygons.Length; p++)
            {
                OpenTK.Vector2d[] vertice = _polygons[p].Vertices;
                ret.Add(vertice);
            }
            return ret;
        }

        /// <summary>
        /// Each array is wrapped as it is; an empty one gives a polygon without Bounds.
        /// </summary>
        public static Polygon[] ToPolygonArrayFromVector2dArray(OpenTK.Vector2d[][] _polygons)
        {
            Polygon[] ret = new Polygon[_polygons.GetLength(0)];
            for (int p = 0; p < _polygons.GetLength(0); p++)
            {
                OpenTK.Vector2d[] points = _polygons[p];
                ret[p] = new Polygon(points);
            }
            return ret;
        }
    }
}
