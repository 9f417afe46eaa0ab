/*
 * Classifies how two flat segments A-B and C-D meet, and stores the answer in an immutable struct
 * holding the shared point, where that point falls on each segment, and how the lines relate. Find
 * computes four cross products that tell which side of each line the other segment's endpoints lie
 * on. All four near zero means collinear; one near zero means an endpoint touches the other line;
 * otherwise the crossing parameters along both segments are derived from them. When the side tests
 * and the parameters disagree, the tolerance overload is called, and it retries itself with a
 * tolerance ten times larger each time. LocateCollinear places a point on a line relative to that
 * line's endpoints, and equality and hashing compare the stored result.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using OpenTK;

namespace ZalmeVan.Geometry
{
	/// <summary>
	/// Determines whether two two-dimensional lines intersect, and if so,
	/// where they intersect.
	/// </summary>
	/// 
	/// <remarks>
	/// 	<note type="caution">
	/// 	You must call <see cref="Find(Vector2d,Vector2d,Vector2d,Vector2d)"/> before you can access
	/// 	any property of a <see cref="Line2DIntersection"/> instance.
	/// 	</note>
	/// 	<para>
	/// 	Occasionally this information is useful to have available when
	/// 	computing line/polyline intersections.
	/// 	</para>
	/// </remarks>
	public struct Line2DIntersection : IEquatable<Line2DIntersection>
	{
		/// <summary>
		/// Value wrapper for the shared location of an intersecting point <strong>A</strong>,
		/// or <see langword="null"/> if there is no valid shared point.
		/// </summary>
		/// 
		/// <remarks>
		/// If <strong>A</strong> is a value of <see cref="Line2DLocation"/> other than
		/// <see cref="Line2DLocation.Start"/>, <see cref="Line2DLocation.End"/>, or
		/// <see cref="Line2DLocation.Between"/>, then both the values of <see cref="First"/>
		/// and <see cref="Second"/> are set to <strong>A</strong>. This is the case, for
		/// example, for <em>collinear</em> lines.
		/// </remarks>
		public readonly Vector2d? Shared;

		/// <summary>
		/// A value of <see cref="Line2DLocation"/> that specifies where the shared
		/// intersection point appears in the first line of the intersection pair.
		/// </summary>
		/// 
		/// <remarks>
		/// If <strong>A</strong> is the shared point, then
		/// <see cref="Line2DLocation.None"/> indicates that the lines do not
		/// intersect. If <strong>A</strong> is a value of <see cref="Line2DLocation"/>
		/// other than <see cref="Line2DLocation.Start"/>,
		/// <see cref="Line2DLocation.End"/>, or <see cref="Line2DLocation.Between"/>,
		/// then both the values of <see cref="First"/> and <see cref="Second"/> are
		/// set to <strong>A</strong>. This is the case, for example, for <em>collinear</em> lines.
		/// </remarks>
		public readonly Line2DLocation First;

		/// <summary>
		/// A value of <see cref="Line2DRelation"/> that specifies how two lines or polylines
		/// relate to each other.</summary>
		/// 
		/// <remarks>
		/// <see cref="Line2DRelation.None"/> indicates that no valid relation
		/// exists.
		/// </remarks>
		public readonly Line2DRelation Relation;

		/// <summary>
		/// A value of <see cref="Line2DLocation"/> that specifies where the shared
		/// intersection point appears in the second line of the intersection pair.
		/// </summary>
		/// 
		/// <remarks>
		/// If <strong>A</strong> is the shared point, then
		/// <see cref="Line2DLocation.None"/> indicates that the lines do not
		/// intersect. If <strong>A</strong> is a value of <see cref="Line2DLocation"/>
		/// other than <see cref="Line2DLocation.Start"/>,
		/// <see cref="Line2DLocation.End"/>, or <see cref="Line2DLocation.Between"/>,
		/// then both the values of <see cref="First"/> and <see cref="Second"/> are
		/// set to <strong>A</strong>. This is the case, for example, for <em>collinear</em> lines.
		/// </remarks>
		public readonly Line2DLocation Second;


		/// <summary>
		/// Initializes a new instance of the <see cref="Line2DIntersection"/> structure
		/// using the specified intersection relation.
		/// </summary>
		/// 
		/// <param name="relation">One of the <see cref="Line2DRelation"/> values
		/// determining how two lines or polylines relate.</param>
		public Line2DIntersection(Line2DRelation relation)
            : this(null, Line2DLocation.None, Line2DLocation.None, relation)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Line2DIntersection"/>
		/// structure using the specified values.
		/// </summary>
		/// 
		/// <param name="shared">The shared intersection point, if any, or
		/// <see langword="null"/>. This is the value of the <see cref="Shared"/>
		/// field to be set for the new instance.
		/// <para>Alternatively, specify <see langword="null"/> for <paramref name="shared"/>
		/// if one of the <paramref name="first"/> or <paramref name="second"/>
		/// parameters is <see cref="Line2DLocation.None"/>.</para></param>
		/// <param name="first">One of the <see cref="Line2DLocation"/> values defining
		/// the location of the shared intersection point in the first line. This is the
		/// value of the <see cref="First"/> field to be set for the new instance.
		/// <para>Alternatively, specify <see cref="Line2DLocation.None"/> if
		/// <paramref name="shared"/> is <see langword="null"/>.</para></param>
		/// <param name="second">One of the <see cref="Line2DLocation"/> values defining
		/// the location of the shared intersection point in the second line. This is the
		/// value of the <see cref="Second"/> field to be set for the new instance.
		/// <para>Alternatively, specify <see cref="Line2DLocation.None"/> if
		/// <paramref name="shared"/> is <see langword="null"/>.</para></param>
		/// <param name="relation">One of the <see cref="Line2DRelation"/> values
		/// determining how two lines or polylines relate. This is the value of
		/// the <see cref="Relation"/> field to be set for the new instance.
		/// <para>Alternatively, specify <see cref="Line2DRelation.None"/> if
		/// <paramref name="shared"/> is <see langword="null"/>.</para></param>
		public Line2DIntersection(Vector2d? shared, Line2DLocation first, Line2DLocation second, Line2DRelation relation)
		{
			// A struct constructor must assign every readonly field before it returns; the
			// relation-only constructor routes through here with a null point and None for both
			// locations.
			Shared = shared;
			First = first;
			Second = second;
			Relation = relation;
		}


		/// <summary>
		/// Gets a value indicating whether the intersection lies between the bounds
		/// of both lines used to determine the intersection.
		/// </summary>
		/// <value><see langword="true"/> if both the value of the <see cref="First"/>
		/// field and the value of the <see cref="Second"/> field are one of the
		/// <see cref="Line2DLocation.Start"/>, <see cref="Line2DLocation.End"/>,
		/// or <see cref="Line2DLocation.Between"/> values, and thus identify a line
		/// intersection.</value>
		/// 
		/// <remarks>
		/// Use this property to determine whether an intersection is exclusively
		/// in the segments bounded by both source lines.
		/// </remarks>
		public bool Exists
		{
			// Both locations must fall inside their segments; a crossing that lies Before or After
			// either segment counts as no intersection, even though Shared still holds the point.
			get { return (Contains(First) && Contains(Second)); }
		}

		/// <summary>
		/// Gets a value indicating whether the intersection lies <em>exclusively</em>
		/// between the bounds of both lines used to determine the intersection.
		/// </summary>
		/// <value><see langword="true"/> if either the value of the <see cref="First"/>
		/// field <em>or</em> the value of the <see cref="Second"/> field is
		/// <see cref="Line2DLocation.Between"/>, and the other value is one of the
		/// <see cref="Line2DLocation.Start"/>, <see cref="Line2DLocation.End"/>,
		/// or <see cref="Line2DLocation.Between"/> values.</value>
		/// 
		/// <remarks>
		/// Use this property to determine whether a shared intersection point lies
		/// between <em>both</em> source line segments, but not at the start or end
		/// points.
		/// </remarks>
		public bool ExistsBetween
		{
			get
			{
				// Endpoint-to-endpoint contact fails this test, while a point inside one segment
				// that touches the other's endpoint passes. For example, First = Between with
				// Second = Start gives true, but First = End with Second = Start gives false.
				return ((Contains(First) && Second == Line2DLocation.Between) ||
                    (First == Line2DLocation.Between && Contains(Second)));
			}
		}

		/// <summary>
		/// Checks whether the specified location exists in a line.
		/// </summary>
		/// 
		/// <param name="location">A <see cref="Line2DLocation"/> value specifying
		/// a location in a line. The value can be flagged to specify multiple
		/// locations.</param>
		/// 
		/// <returns><see langword="true"/> if <paramref name="location"/> includes
		/// a location in the actual line; otherwise, <see langword="false"/>.</returns>

		public static bool Contains(Line2DLocation location)
		{
			// Masks out everything but the three in-segment flags, so a combined value that
			// includes any of them counts as inside, while None gives false.
			return ((location & (Line2DLocation.Start | Line2DLocation.Between |
				Line2DLocation.End)) != 0);
		}


        /// <summary>
        /// Finds the intersection between the two-dimensional lines <strong>A-B</strong> and
        /// <strong>C-D</strong>.
        /// </summary>
        /// 
        /// <param name="a">A <see cref="Vector2d"/> value specifying the start endpoint
        /// of the first line to intersect.</param>
        /// <param name="b">A <see cref="Vector2d"/> value specifying the end endpoint
        /// of the first line to intersect.</param>
        /// <param name="c">A <see cref="Vector2d"/> value specifying the start endpoint
        /// of the second line to intersect.</param>
        /// <param name="d">A <see cref="Vector2d"/> value specifying the end endpoint
        /// of the second line to intersect.</param>
        /// 
        /// <returns>A <see cref="Line2DIntersection"/> structure that stores information
        /// about how the supplied lines intersect.</returns>
        /// 
        /// <remarks>
        /// 	<para>
        /// 	For all non-parallel, non-collinear lines, this method calculates the
        /// 	shared <see cref="Vector2d"/> value.  The location of this shared value
        /// 	is then expressed in <see cref="First"/> terms of each line.
        /// 	<mono>Line2DLocation.Before</mono> or <mono>Line2DLocation.After</mono>
        /// 	defines the location when the shared intersection point exists on
        /// 	the line, but outside the segments.
        /// 	<mono>Line2DLocation.Between</mono> defines the location when the
        /// 	intersection exists between the starting points (virtual or real) of
        /// 	both segments.
        /// 	</para>
        /// 	<para>
        /// 	The following table contains some common intersection patterns
        /// 	and their corresponding return values:
        /// 	</para>
        /// 	<list type="table">
        /// 		<listheader>
        /// 			<description>Pattern</description>
        /// 			<description><see cref="Line2DLocation"/></description>
        /// 			<description><see cref="Relation"/></description>
        /// 		</listheader>
        /// 		<item>
        /// 			<description><em>Parallel</em></description>
        /// 			<description><see cref="Line2DLocation.None"/>/<see cref="Line2DLocation.None"/></description>
        /// 			<description><mono>Line2DRelation.Parallel</mono></description>
        /// 		</item>
        /// 		<item>
        /// 			<description><em>Collinear (separate)</em></description>
        /// 			<description><see cref="Line2DLocation.None"/>/<see cref="Line2DLocation.None"/></description>
        /// 			<description><mono>Line2DRelation.Collinear</mono></description>
        /// 		</item>
        /// 		<item>
        /// 			<description><em>Collinear (shared)</em></description>
        /// 			<description>Location</description>
        /// 			<description><mono>Line2DRelation.Collinear</mono></description>
        /// 		</item>
        /// 		<item>
        /// 			<description><em>Divergent/Divergent</em></description>
        /// 			<description>Location/Location</description>
        /// 			<description><mono>Line2DRelation.Divergent</mono></description>
        /// 		</item>
        /// 		<item>
        /// 			<description><em>Divergent/Convergent</em></description>
        /// 			<description>Location</description>
        /// 			<description><mono>Line2DRelation.Divergent</mono></description>
        /// 		</item>
        /// 		<item>
        /// 			<description><em>Convergent/Convergent</em></description>
        /// 			<description>Location/Location</description>
        /// 			<description><mono>Line2DRelation.Divergent</mono></description>
        /// 		</item>
        /// 	</list>
        /// 	<para>
        /// 	The last three patterns represent the general case of crossed lines. Opposite cases
        /// 	are labeled here as "<em>Divergent</em>" and "<em>Convergent</em>", with divergent
        /// 	referring to the cross pattern "<mono><strong>x</strong></mono>" and convergent
        /// 	referring to the cross pattern "<mono>&gt;&lt;</mono>".
        /// 	</para>
        /// </remarks>
        public static Line2DIntersection Find(Vector2d a, Vector2d b, Vector2d c, Vector2d d)
        {
            Line2DLocation first, second;
            double ux = b.X - a.X, uy = b.Y - a.Y;
            double vx = d.X - c.X, vy = d.Y - c.Y;
            // u and v are the direction vectors of a-b and c-d. e and f are 2D cross products
            // giving the signed side of a and of b relative to the line through c-d, each scaled
            // by the length of c-d; g and h do the same for c and d relative to the line through
            // a-b.
            double e = (a.X - c.X) * vy - (a.Y - c.Y) * vx;
            double f = (b.X - c.X) * vy - (b.Y - c.Y) * vx;
            double g = (c.X - a.X) * uy - (c.Y - a.Y) * ux;
            double h = (d.X - a.X) * uy - (d.Y - a.Y) * ux;

            // All four side values near zero means every endpoint lies on the other line, so the
            // segments share one line. The tolerance applies to a cross product, which is a
            // distance times a segment length, so the same 1e-8 allows a larger miss for shorter
            // segments.
            if (Math.Abs(e) <= 0.00000001 && Math.Abs(f) <= 0.00000001 &&
                Math.Abs(g) <= 0.00000001 && Math.Abs(h) <= 0.00000001)
            {
                // a, b, c, d collinear
                if (Vector2dComparerY.CompareExact(c, d) < 0) // C.Y < D.Y
                {
                    // Only the first endpoint of c-d found inside a-b is reported, and the branch
                    // taken decides whether c or d is tried first. When both endpoints overlap
                    // a-b, that order decides which one becomes the shared point.
                    first = LocateCollinear(a, b, c);
                    if (Contains(first))
                    {
                        // c exists on line ab, so lines coincide
                        return new Line2DIntersection(c, first,
                            Line2DLocation.Start, Line2DRelation.Collinear);
                    }

                    // d is reported as End of the second segment, and its place along a-b comes
                    // from LocateCollinear.
                    first = LocateCollinear(a, b, d);
                    if (Contains(first))
                    {
                        // d exists on line ab, so lines coincide
                        return new Line2DIntersection(d, first,
                            Line2DLocation.End, Line2DRelation.Collinear);
                    }
                }
                else // C.Y > D.Y
                {
                    // Mirror of the branch above, with d tried before c.
                    first = LocateCollinear(a, b, d);
                    if (Contains(first))
                    {
                        // d exists on line ab, so lines coincide
                        return new Line2DIntersection(d, first,
                            Line2DLocation.End, Line2DRelation.Collinear);
                    }

                    first = LocateCollinear(a, b, c);
                    if (Contains(first))
                    {
                        // c exists on line ab, so lines coincide
                        return new Line2DIntersection(c, first,
                            Line2DLocation.Start, Line2DRelation.Collinear);
                    }
                }

                // none of c, d exist on line a-b
                return new Line2DIntersection(Line2DRelation.Collinear);
            }

            // Reached when not all four values are near zero. a lies on the line through c-d, so a
            // itself is the shared point, and LocateCollinear places it along c-d. Because e is
            // tested before f, g and h, a wins when several endpoints touch, such as when a
            // coincides with c. Relation is Divergent even when that place is Before or After.
            if (Math.Abs(e) <= 0.00000001)
            {
                try
                {
                    second = LocateCollinear(c, d, a);
                   return new Line2DIntersection(a, Line2DLocation.Start, second,
                        Line2DRelation.Divergent);
                }
                catch (Exception)
                {
                    MessageBox.Show("c " + c.X + " " + c.Y + " d " + d.X + " " + d.Y );
                } 
            }

            // b lies on the line through c-d, so b is the shared point, fixed as End of a-b.
            if (Math.Abs(f) <= 0.00000001)
            {
                second = LocateCollinear(c, d, b);
                return new Line2DIntersection(b, Line2DLocation.End, second,
                    Line2DRelation.Divergent);
            }

            // c lies on the line through a-b, so the roles swap: c is fixed as Start of the second
            // segment, and its place along a-b is computed.
            if (Math.Abs(g) <= 0.00000001)
            {
                first = LocateCollinear(a, b, c);
                return new Line2DIntersection(c, first, Line2DLocation.Start,
                    Line2DRelation.Divergent);
            }

            // Same for d, reported as End of the second segment.
            if (Math.Abs(h) <= 0.00000001)
            {
                first = LocateCollinear(a, b, d);
                return new Line2DIntersection(d, first, Line2DLocation.End,
                    Line2DRelation.Divergent);
            }

            // k is the negated cross product of the two directions. Every endpoint-on-line case
            // has already returned, so a near-zero k here means the lines are parallel and
            // separate. k is also the denominator of ub and va, so this check keeps both finite.
            double k = vx * uy - ux * vy;
            if (Math.Abs(k) <= 0.00000001)
            {
                // a-b and c-d are parallel
                return new Line2DIntersection(Line2DRelation.Parallel);
            }

            // Values in the range [0,1] define the intersection.
            // Use this interval to determine directional intersections.
            double ub = ((a.X * vy - a.Y * vx) - (c.X * d.Y - c.Y * d.X)) / k;

            // ub is the crossing's parameter along a-b (0 at a, 1 at b), which in exact arithmetic
            // equals e/(e−f). If e and f share a sign, a and b lie on one side of c-d and ub must
            // fall outside [0,1]; opposite signs put the crossing inside a-b. Example: a=(0,0),
            // b=(2,0), c=(1,−1), d=(1,1) gives e=−2, f=2, k=−4 and ub=0.5, so First = Between.
            if ((e < 0 && f < 0) || (e > 0 && f > 0))
            {
                // a and b lie on the same side of c d
                if (ub < 0) first = Line2DLocation.Before;
                else if (ub > 1) first = Line2DLocation.After;
                else
                {
                    // Since ub = e/(e−f) exactly, disagreement between the side test and ub comes
                    // only from rounding. The tolerance overload is handed 1e-7 and starts its own
                    // chain of retries.
                    return Find(a, b, c, d, 0.0000001);
                }
            }
            else if (ub > 0 && ub < 1) first = Line2DLocation.Between;
            else
            {
                // Here the signs straddle c-d, but rounding put ub at or beyond 0 or 1; this is
                // resolved the same way.
                return Find(a, b, c, d, 0.0000001);
            }

            // va is the crossing's parameter along c-d, and in exact arithmetic it equals g/(g−h),
            // so the g,h side test below mirrors the one for ub. In the example above, g=2 and
            // h=−2, which gives va=0.5 and Second = Between.
            double va = (c.Y * ux - c.X * uy + a.X * b.Y - a.Y * b.X) / k;

            if ((g < 0 && h < 0) || (g > 0 && h > 0))
            {
                // c and d lie on the same side of a b
                if (va < 0) second = Line2DLocation.Before;
                else if (va > 1) second = Line2DLocation.After;
                else
                {
                    // The same rounding disagreement for c-d; retry with the tolerance overload.
                    return Find(a, b, c, d, 0.0000001);
                }
            }
            else if (va > 0 && va < 1) second = Line2DLocation.Between;
            else
            {
                return Find(a, b, c, d, 0.0000001);
            }

            // lines intersect
            return new Line2DIntersection(new Vector2d(a.X + ub * ux, a.Y + ub * uy), first,
                second, Line2DRelation.Divergent);
        }

        /// <summary>
        /// Finds the intersection between the two-dimensional lines <strong>A-B</strong> and
        /// <strong>C-D</strong>.
        /// </summary>
        /// 
        /// <param name="a">A <see cref="Vector2d"/> value specifying the start endpoint
        /// of the first line to intersect.</param>
        /// <param name="b">A <see cref="Vector2d"/> value specifying the end endpoint
        /// of the first line to intersect.</param>
        /// <param name="c">A <see cref="Vector2d"/> value specifying the start endpoint
        /// of the second line to intersect.</param>
        /// <param name="d">A <see cref="Vector2d"/> value specifying the end endpoint
        /// of the second line to intersect.</param>
        /// 
        /// <returns>A <see cref="Line2DIntersection"/> structure that stores information
        /// about how the supplied lines intersect.</returns>
        /// 
        /// <remarks>
        /// 	<para>
        /// 	For all non-parallel, non-collinear lines, this method calculates the
        /// shared <see cref="Vector2d"/> value. The location of the shared value
        /// 	is then expressed in <see cref="First"/> terms of each line.
        /// 	<mono>Line2DLocation.Before</mono> or <mono>Line2DLocation.After</mono> defines
        /// 	the location when the shared intersection point exists on the line, but outside
        /// 	the segments. <mono>Line2DLocation.Between</mono> defines the location when the
        /// 	intersection exists between the starting points (virtual or real) of both segments.
        /// 	</para>
        /// 	<para>
        /// 	The following table contains some common intersection patterns
        /// 	and their corresponding return values:
        /// 	</para>
        /// 	<list type="table">
        /// 		<listheader>
        /// 			<description>Pattern</description>
        /// 			<description><see cref="Line2DLocation"/></description>
        /// 			<description><see cref="Relation"/></description>
        /// 		</listheader>
        /// 		<item>
        /// 			<description><em>Parallel</em></description>
        /// 			<description><see cref="Line2DLocation.None"/>/<see cref="Line2DLocation.None"/></description>
        /// 			<description><mono>Line2DRelation.Parallel</mono></description>
        /// 		</item>
        /// 		<item>
        /// 			<description><em>Collinear (separate)</em></description>
        /// 			<description><see cref="Line2DLocation.None"/>/<see cref="Line2DLocation.None"/></description>
        /// 			<description><mono>Line2DRelation.Collinear</mono></description>
        /// 		</item>
        /// 		<item>
        /// 			<description><em>Collinear (shared)</em></description>
        /// 			<description>Location</description>
        /// 			<description><mono>Line2DRelation.Collinear</mono></description>
        /// 		</item>
        /// 		<item>
        /// 			<description><em>Divergent/Divergent</em></description>
        /// 			<description>Location/Location</description>
        /// 			<description><mono>Line2DRelation.Divergent</mono></description>
        /// 		</item>
        /// 		<item>
        /// 			<description><em>Divergent/Convergent</em></description>
        /// 			<description>Location</description>
        /// 			<description><mono>Line2DRelation.Divergent</mono></description>
        /// 		</item>
        /// 		<item>
        /// 			<description><em>Convergent/Convergent</em></description>
        /// 			<description>Location/Location</description>
        /// 			<description><mono>Line2DRelation.Divergent</mono></description>
        /// 		</item>
        /// 	</list>
        /// 	<para>
        /// 	The last three patterns represent the general case of crossed lines. Opposite cases
        /// 	are labeled here as "<em>Divergent</em>" and "<em>Convergent</em>", with divergent
        /// 	referring to the cross pattern "<mono><strong>x</strong></mono>" and convergent
        /// 	referring to the cross pattern "<mono>&gt;&lt;</mono>".
        /// 	</para>
        /// </remarks>
        public static Line2DIntersection Find(Vector2d a, Vector2d b, Vector2d c, Vector2d d, double epsilon)
        {
            // Clamps the tolerance to at least 1e-8, so a zero or negative argument behaves like
            // the threshold of the overload without a tolerance. Each self-call below multiplies
            // the tolerance by ten (1e-7, 1e-6, ...), until for finite inputs a near-zero test
            // below succeeds and an earlier branch returns.
            if (epsilon < 0.00000001) epsilon = 0.00000001; 

            Line2DLocation first, second;
            double ux = b.X - a.X, uy = b.Y - a.Y;
            double vx = d.X - c.X, vy = d.Y - c.Y;
            double e = (a.X - c.X) * vy - (a.Y - c.Y) * vx;
            double f = (b.X - c.X) * vy - (b.Y - c.Y) * vx;
            double g = (c.X - a.X) * uy - (c.Y - a.Y) * ux;
            double h = (d.X - a.X) * uy - (d.Y - a.Y) * ux;

            // Same collinear test as the overload without a tolerance, but using the caller's
            // tolerance, which is also passed to LocateCollinear below.
            if (Math.Abs(e) <= epsilon && Math.Abs(f) <= epsilon &&
                Math.Abs(g) <= epsilon && Math.Abs(h) <= epsilon)
            {
                // a, b, c, d collinear
                if (Vector2dComparerY.CompareExact(c, d) < 0) // C.Y < D.Y
                {
                    first = LocateCollinear(a, b, c, epsilon);
                    if (Contains(first))
                    {
                        // c exists on line ab, so lines coincide
                        return new Line2DIntersection(c, first,
                            Line2DLocation.Start, Line2DRelation.Collinear);
                    }

                    first = LocateCollinear(a, b, d, epsilon);
                    if (Contains(first))
                    {
                        // d exists on line ab, so lines coincide
                        return new Line2DIntersection(d, first,
                            Line2DLocation.End, Line2DRelation.Collinear);
                    }
                }
                else // C.Y > D.Y
                {
                    // Mirror of the branch above, with d tried before c.
                    first = LocateCollinear(a, b, d, epsilon);
                    if (Contains(first))
                    {
                        // d exists on line ab, so lines coincide
                        return new Line2DIntersection(d, first,
                            Line2DLocation.End, Line2DRelation.Collinear);
                    }

                    first = LocateCollinear(a, b, c, epsilon);
                    if (Contains(first))
                    {
                        // c exists on line ab, so lines coincide
                        return new Line2DIntersection(c, first,
                            Line2DLocation.Start, Line2DRelation.Collinear);
                    }
                }

                // none of c, d exist on line a-b
                return new Line2DIntersection(Line2DRelation.Collinear);
            }

            // The endpoint-on-line checks use the widened tolerance, so on a retry an endpoint
            // that narrowly missed the other line is now reported as the shared point; this is
            // where the retry chain usually ends.
            if (Math.Abs(e) <= epsilon)
            {
                second = LocateCollinear(c, d, a, epsilon);
                return new Line2DIntersection(a, Line2DLocation.Start, second,
                    Line2DRelation.Divergent);
            }

            if (Math.Abs(f) <= epsilon)
            {
                second = LocateCollinear(c, d, b, epsilon);
                return new Line2DIntersection(b, Line2DLocation.End, second,
                    Line2DRelation.Divergent);
            }

            if (Math.Abs(g) <= epsilon)
            {
                // c on line a-b, placed along a-b with the same tolerance.
                first = LocateCollinear(a, b, c, epsilon);
                return new Line2DIntersection(c, first, Line2DLocation.Start,
                    Line2DRelation.Divergent);
            }

            if (Math.Abs(h) <= epsilon)
            {
                first = LocateCollinear(a, b, d, epsilon);
                return new Line2DIntersection(d, first, Line2DLocation.End,
                    Line2DRelation.Divergent);
            }

            // k is compared against the same growing tolerance, so on later retries nearly
            // parallel lines are classed as Parallel.
            double k = vx * uy - ux * vy;
            if (Math.Abs(k) <= epsilon)
            {
                // a-b and c-d are parallel
                return new Line2DIntersection(Line2DRelation.Parallel);
            }

            // Values in the range [0,1] define the intersection.
            // Use this interval to determine directional intersections.
            double ub = ((a.X * vy - a.Y * vx) - (c.X * d.Y - c.Y * d.X)) / k;

            // Same side-versus-parameter consistency test as above; a mismatch retries with ten
            // times this tolerance.
            if ((e < 0 && f < 0) || (e > 0 && f > 0))
            {
                // a and b lie on the same side of c d
                if (ub < 0) first = Line2DLocation.Before;
                else if (ub > 1) first = Line2DLocation.After;
                else
                {
                    return Find(a, b, c, d, 10.0 * epsilon);
                }
            }
            else if (ub > 0 && ub < 1) first = Line2DLocation.Between;
            else
            {
                return Find(a, b, c, d, 10.0 * epsilon);
            }

            // As above, va equals g/(g−h) in exact arithmetic.
            double va = (c.Y * ux - c.X * uy + a.X * b.Y - a.Y * b.X) / k;

            if ((g < 0 && h < 0) || (g > 0 && h > 0))
            {
                // c and d lie on the same side of a b
                if (va < 0) second = Line2DLocation.Before;
                else if (va > 1) second = Line2DLocation.After;
                else
                {
                    // A rounding mismatch for c-d widens the tolerance the same way.
                    return Find(a, b, c, d, 10.0 * epsilon);
                }
            }
            else if (va > 0 && va < 1) second = Line2DLocation.Between;
            else
            {
                return Find(a, b, c, d, 10.0 * epsilon);
            }

            // lines intersect
            Vector2d intersect = new Vector2d(a.X + ub * ux, a.Y + ub * uy);

            // Unlike the overload without a tolerance, a crossing within epsilon of an endpoint on
            // both axes is relabeled Start or End, overriding Between, Before or After. a is
            // checked before b, so when both are that close, Start wins.
            if (Math.Abs(a.X - intersect.X) <= epsilon && Math.Abs(a.Y - intersect.Y) <= epsilon)
            {
                first = Line2DLocation.Start;
            }
            else if (Math.Abs(b.X - intersect.X) <= epsilon && Math.Abs(b.Y - intersect.Y) <= epsilon)
            {
                first = Line2DLocation.End;
            }

            // Same snapping for c-d, done independently of a-b, so both locations may change.
            if (Math.Abs(c.X - intersect.X) <= epsilon && Math.Abs(c.Y - intersect.Y) <= epsilon)
            {
                second = Line2DLocation.Start;
            }
            else if (Math.Abs(d.X - intersect.X) <= epsilon && Math.Abs(d.Y - intersect.Y) <= epsilon)
            {
                second = Line2DLocation.End;
            }

            // Shared stays the crossing computed from a and ub, not the snapped endpoint, even
            // when a location was relabeled.
            return new Line2DIntersection(intersect, first, second, Line2DRelation.Divergent);
        }


		/// <summary>
		/// Assumes q lies on the line through a and b and only places it along that line; nothing
		/// here checks that q is collinear.
		/// </summary>
		public static Line2DLocation LocateCollinear(Vector2d a, Vector2d b, Vector2d q)
		{
            double epsilon = 0.00000001;
			// q within epsilon of a on both axes (strict <) counts as Start. This is tested before
			// b, so on a segment where a and b nearly coincide the result is Start.
			if (System.Math.Abs(q.X - a.X) < epsilon && System.Math.Abs(q.Y - a.Y) < epsilon) 
			{ 
				return Line2DLocation.Start; 
			}
			// The same strict-tolerance match against b gives End.
			if (System.Math.Abs(q.X - b.X) < epsilon && System.Math.Abs(q.Y - b.Y) < epsilon) 
			{ 
				return Line2DLocation.End; 
			}
			// p is the segment direction and (qx, qy) is q's offset from a. A negative product on
			// either axis puts q on the far side of a from b, so the result is Before; otherwise q
			// is After when it lies farther from a than b does, compared by squared lengths.
			// Example with a=(1,1), b=(3,1): q=(0,1) gives px·qx=−2, so Before; q=(4,1) gives 4 <
			// 9, so After; q=(2,1) gives Between.
			double px = b.X - a.X, py = b.Y - a.Y;
			double qx = q.X - a.X, qy = q.Y - a.Y;
			if (px * qx < 0.0 || py * qy < 0.0)
			{
				return Line2DLocation.Before;
			}
			if (px * px + py * py < qx * qx + qy * qy)
			{
				return Line2DLocation.After;
			}
			// Reached when q is on b's side of a and no farther from a than b.
			return Line2DLocation.Between;
		}

		public static Line2DLocation LocateCollinear(Vector2d a, Vector2d b, Vector2d q, double epsilon)
		{
			if (System.Math.Abs(a.X - q.X) <= epsilon && System.Math.Abs(a.Y - q.Y) <= epsilon) 
			{ 
				return Line2DLocation.Start; 
			}
			if (System.Math.Abs(b.X - q.X) <= epsilon && System.Math.Abs(b.Y - q.Y) <= epsilon) 
			{ 
				return Line2DLocation.End; 
			}

			// The same direction and squared-length tests as the overload above.
			double px = b.X - a.X, py = b.Y - a.Y;
			double qx = q.X - a.X, qy = q.Y - a.Y;
			if (px * qx < 0.0 || py * qy < 0.0)
			{
				return Line2DLocation.Before;
			}
			if (px * px + py * py < qx * qx + qy * qy)
			{
				return Line2DLocation.After;
			}
			return Line2DLocation.Between;
		}

		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		/// <returns>A <see cref="System.Int32"/> containing the hash code for this instance.</returns>
		public override unsafe int GetHashCode()
		{
            double x;
			long lx;
            double y;
            long ly;

            // A null Shared hashes as the default vector, whose +0.0 coordinates have all-zero
            // bits, so the hash is 0. First, Second and Relation take no part, so results that
            // differ only in those collide and are told apart by Equals.
            x = Shared.GetValueOrDefault().X;
			// Reinterprets the double's 64 bits as a long without numeric conversion, so 1.0
			// yields its IEEE 754 bit pattern rather than 1.
			lx = *(long*)&x;

            y = Shared.GetValueOrDefault().Y;
			ly = *(long*)&y;

			// Folds each 64-bit pattern to 32 bits by XOR of its low and high halves, then XORs X
			// with Y; because XOR is commutative, swapping X and Y gives the same hash.
			return (int)lx ^ (int)(lx >> 32)
				^ (int)ly ^ (int)(ly >> 32);
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current
		/// <see cref="Line2DIntersection"/> instance.
		/// </summary>
		/// 
		/// <returns>A <see cref="System.String"/> that represents the current
		/// <see cref="Line2DIntersection"/> instance.
		/// </returns>
		public override string ToString()
		{
			string shared = (Shared != null ? Shared.ToString() : "null");
			// Doubled braces print as literal braces. InvariantCulture governs only this Format
			// call; Shared has already been turned into text by then.
			return string.Format(CultureInfo.InvariantCulture, "{{Shared={0}, First={1}, Second={2}, Relation={3}}}",
				shared, First, Second, Relation);
		}

		/// <summary>
		/// Determines whether the two specified <see cref="Line2DIntersection"/>
		/// instances have the same value.
		/// </summary>
		/// 
		/// <param name="x">The first <see cref="Line2DIntersection"/> value to
		/// compare.</param>
		/// <param name="y">The second <see cref="Line2DIntersection"/> value
		/// to compare.</param>
		/// 
		/// <returns><see langword="true"/> if the values of <paramref name="x"/>
		/// and <paramref name="y"/> are equal; otherwise, <see langword="false"/>.
		/// </returns>
		public static bool operator ==(Line2DIntersection x, Line2DIntersection y)
		{
			// Both operators go through Equals(Line2DIntersection), so they share its exact
			// comparison and avoid boxing.
			return x.Equals(y);
		}

		/// <summary>
		/// Determines whether the two specified <see cref="Line2DIntersection"/>
		/// instances have different values.
		/// </summary>
		/// 
		/// <param name="x">The first <see cref="Line2DIntersection"/> value to
		/// compare.</param>
		/// <param name="y">The second <see cref="Line2DIntersection"/> value
		/// to compare.</param>
		/// 
		/// <returns><see langword="true"/> if the values of <paramref name="x"/>
		/// and <paramref name="y"/> are different; otherwise, <see langword="false"/>.
		/// </returns>
		public static bool operator !=(Line2DIntersection x, Line2DIntersection y)
		{
			return (! x.Equals(y));
		}

		#region IEquatable<Line2DIntersection> Members

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/>, or
		/// <see cref="Line2DIntersection"/> instance, is equal to this instance.
		/// </summary>
		/// 
		/// <param name="obj">A <see cref="System.Object"/> value to compare to this
		/// instance, which is expected to be a <see cref="Line2DIntersection"/> value.</param>
		/// 
		/// <returns><see langword="true"/> if <paramref name="obj"/> is a
		/// <see cref="Line2DIntersection"/> that has the same value as this instance;
		/// otherwise, <see langword="false"/>.</returns>
		public override bool Equals(object obj)
		{
			// The type test rejects null and other types before the unboxing cast, so the cast
			// below always succeeds.
			if (obj == null || !(obj is Line2DIntersection))
				return false;

			// Unboxes and hands off to the typed overload, so both Equals paths give the same
			// answer.
			return Equals((Line2DIntersection) obj);
		}

		/// <summary>
		/// Determines whether the specified <see cref="Line2DIntersection"/> instance
		/// represents the same value as this instance.
		/// </summary>
		/// 
		/// <param name="other">A <see cref="Line2DIntersection"/> value to compare to
		/// this instance.</param>

		public bool Equals(Line2DIntersection other)
		{
			// The three enum fields act as a cheap gate; the point is compared only when all of
			// them match.
			if (First == other.First && Second == other.Second && Relation == other.Relation)
			{
				Vector2d? shared = Shared;
				Vector2d? otherShared = other.Shared;

				// One null point and one set point never match; two null points always do.
				if (shared.HasValue != otherShared.HasValue)
					return false;
				if (! shared.HasValue)
					return true;

				// The coordinates are compared through Vector2d's == with no tolerance applied
				// here, unlike Approximately.Equal, so results that differ only by rounding noise
				// are unequal.
				return (shared.Value == otherShared.Value);
			}

			return false;
		}

        /// <summary>
        /// Determines whether the specified <see cref="Line2DIntersection"/> instances
        /// have the same value.
        /// </summary>
        /// 
        /// <param name="x">The first <see cref="Line2DIntersection"/> value to compare.</param>
        /// <param name="y">The second <see cref="Line2DIntersection"/> value to compare.</param>

        public static bool Equals(Line2DIntersection x, Line2DIntersection y)
        {
            // Static form of the instance comparison, for callers holding two values.
            return x.Equals(y);
        }
        #endregion
	}
}
