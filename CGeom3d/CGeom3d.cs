/*
 * Provides 3D vector, plane and line geometry: intersections, distances, projections, rotations,
 * spherical and planar areas, and point-in-polygon tests. Vec_3d extends TVec3d with operators.
 * Plane_3d holds the coefficients of a*x + b*y + c*z + d = 0, and Line_3d holds an anchor point p
 * and a direction v. Most routines write into objects the caller supplies and report success
 * through the shared static Err_3d: 1 for success, 0 for a degenerate case. Callers must therefore
 * read Err_3d straight after the call, before another routine overwrites it. The area and
 * containment code maps loops into a 2D frame built from a plane normal, or tesselates them into
 * triangles.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Tess;

public partial class CGeom3d : IDisposable
{
	[Serializable]
	public partial class Vec_3d : TVec3d, IComparable
	{
		/// <summary>
		/// Copies b's components into the receiver, then sets a to a new Vec_3d constructed from
		/// the receiver; callers here pass a throwaway local for a, so the effect they rely on is
		/// the in-place copy into the receiver.
		/// </summary>
		[SpecialName]
		public void op_Assign(ref Vec_3d a, TVec3d b)
		{
			x = b.x;
			y = b.y;
			z = b.z;
			a = new Vec_3d(this);
		}

		public static Vec_3d operator +(Vec_3d a, Vec_3d b)
		{
			return new Vec_3d(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vec_3d operator -(Vec_3d a, Vec_3d b)
		{
			return new Vec_3d(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vec_3d operator *(double b, Vec_3d a)
		{
			return new Vec_3d(a.x * b, a.y * b, a.z * b);
		}

		public static Vec_3d operator *(Vec_3d a, double b)
		{
			return new Vec_3d(a.x * b, a.y * b, a.z * b);
		}

		/// <summary>
		/// Multiplies component by component, e.g. (1,2,3)*(4,5,6) = (4,10,18); this is neither
		/// imul nor amul.
		/// </summary>
		public static Vec_3d operator *(Vec_3d a, Vec_3d b)
		{
			return new Vec_3d(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		/// <summary>
		/// There is no zero check, so b = 0 yields IEEE infinities or NaN in each component.
		/// </summary>
		public static Vec_3d operator /(Vec_3d a, double b)
		{
			return new Vec_3d(a.x / b, a.y / b, a.z / b);
		}

		public static double imul(Vec_3d a, Vec_3d b)
		{
			return a.imul(b);
		}

		public double imul(Vec_3d b)
		{
			return base.imul(b);
		}

		public static Vec_3d amul(Vec_3d a, Vec_3d b)
		{
			TVec3d product = default(TVec3d);
			a.amul(ref product, b);
			return new Vec_3d(product);
		}

		public Vec_3d amul(Vec_3d b)
		{
			TVec3d product = default(TVec3d);
			amul(ref product, b);
			return new Vec_3d(product);
		}

		public static double det(Vec_3d m_x, Vec_3d m_y, Vec_3d m_z)
		{
			return TVec3d.det(m_x, m_y, m_z);
		}

		public static Vec_3d Cramer(Vec_3d v0, Vec_3d v1, Vec_3d v2, Vec_3d t)
		{
			TVec3d result = default(TVec3d);
			TVec3d.Cramer(ref result, v0, v1, v2, t);
			return new Vec_3d(result);
		}

		public static double cos(Vec_3d a, Vec_3d b)
		{
			return Module1.cos(a, b);
		}

		public static double sin(Vec_3d a, Vec_3d b)
		{
			return Module1.sin(a, b);
		}

		/// <summary>
		/// Orders lexicographically by x, then y, then z, using exact comparisons with no
		/// tolerance; e.g. (1,2,5) sorts before (1,3,0) because x ties and y decides. A non-Vec_3d
		/// argument makes otherVec null and the first member access throws.
		/// </summary>
		public virtual int CompareTo(object other)
		{
			Vec_3d otherVec = other as Vec_3d;
			if (!(x < otherVec.x))
			{
				if (x == otherVec.x && y < otherVec.y)
				{
					return -1;
				}
				if (x == otherVec.x && y == otherVec.y && z < otherVec.z)
				{
					return -1;
				}
				if (!(x > otherVec.x))
				{
					if (x == otherVec.x && y > otherVec.y)
					{
						return 1;
					}
					if (x == otherVec.x && y == otherVec.y && z > otherVec.z)
					{
						return 1;
					}
					return 0;
				}
				return 1;
			}
			return -1;
		}
	}

	/// <summary>
	/// A plane is stored as the equation a*x + b*y + c*z + d = 0; (a,b,c) need not be unit length
	/// unless a routine normalizes it.
	/// </summary>
	public class Plane_3d
	{
		public double a;

		public double b;

		public double c;

		public double d;

		public Plane_3d(double na, double nb, double nc, double nd)
		{
			a = na;
			b = nb;
			c = nc;
			d = nd;
		}

		public Plane_3d()
		{
		}

		/// <summary>
		/// Returns (a,b,c) exactly as stored, which is unnormalized if the plane was built by hand.
		/// </summary>
		public Vec_3d GetNormale()
		{
			return new Vec_3d(a, b, c);
		}
	}

	public class Line_3d
	{
		public Vec_3d p;

		public Vec_3d v;

		/// <summary>
		/// Allocates both members so routines that write components into L.p and L.v in place work
		/// on a fresh line.
		/// </summary>
		public Line_3d()
		{
			p = new Vec_3d();
			v = new Vec_3d();
		}
	}

	public class Triangle
	{
		/// <summary>
		/// The vertex fields keep the references passed in; no copies are made.
		/// </summary>
		public Vec_3d m_pP1;

		public Vec_3d m_pP2;

		public Vec_3d m_pP3;

		public Triangle(Vec_3d p1, Vec_3d p2, Vec_3d p3)
		{
			m_pP1 = p1;
			m_pP2 = p2;
			m_pP3 = p3;
		}
	}

	/// <summary>
	/// Shared status flag: 1 after success, 0 after a degenerate input; it is set by most of the
	/// routines below, including nested calls, so only the last writer's value survives.
	/// </summary>
	public static int Err_3d;

	public static double det(Vec_3d m_x, Vec_3d m_y, Vec_3d m_z)
	{
		return Module1.det(m_x, m_y, m_z);
	}

	public static Vec_3d Cramer(Vec_3d v0, Vec_3d v1, Vec_3d v2, Vec_3d t)
	{
		TVec3d result = default(TVec3d);
		Module1.Cramer(ref result, v0, v1, v2, t);
		return new Vec_3d(result);
	}

	/// <summary>
	/// Solves the plane equation for z at the given P.x and P.y; e.g. for the plane (0,0,1,-5), z =
	/// -(-5)/1 = 5. When |c| &lt; 1e-6 the plane is nearly parallel to the z axis, so P is left
	/// unchanged and Err_3d = 0.
	/// </summary>
	public static void Point_SXY_3d(Plane_3d S, Vec_3d P)
	{
		double denominator = S.c;
		if (Math.Abs(denominator) < 1E-06)
		{
			Err_3d = 0;
			return;
		}
		P.z = 0.0 - (S.b * P.y + S.a * P.x + S.d) / denominator;
		Err_3d = 1;
	}

	public static void Point_SXZ_3d(Plane_3d S, Vec_3d P)
	{
		double denominator = S.b;
		if (Math.Abs(denominator) < 1E-06)
		{
			Err_3d = 0;
			return;
		}
		P.y = 0.0 - (S.c * P.z + S.a * P.x + S.d) / denominator;
		Err_3d = 1;
	}

	public static void Point_SYZ_3d(Plane_3d S, Vec_3d P)
	{
		double denominator = S.a;
		if (Math.Abs(denominator) < 1E-06)
		{
			Err_3d = 0;
			return;
		}
		P.x = 0.0 - (S.c * P.z + S.b * P.y + S.d) / denominator;
		Err_3d = 1;
	}

	public static void Point_LL_3d(Line_3d L1, Line_3d L2, Vec_3d P)
	{
		Point_LL_3d(L1, L2, P, 1E-06);
	}

	/// <summary>
	/// Builds a plane through each line that contains the amul product of the two directions, then
	/// intersects each line with the other line's plane. This gives one point on each line. If the
	/// two points lie within delta of each other, P becomes their midpoint.
	/// </summary>
	public static void Point_LL_3d(Line_3d L1, Line_3d L2, Vec_3d P, double delta)
	{
		Vec_3d normal = new Vec_3d();
		TVec3d cross = default(TVec3d);
		L1.v.amul(ref cross, L2.v);
		Vec_3d assignedNormal = default(Vec_3d);
		normal.op_Assign(ref assignedNormal, new Vec_3d(cross));
		// Nearly parallel directions give a near-zero product, so no unique intersection exists
		// and P is left unchanged.
		if (Math.Sqrt(normal.Value2()) < 1E-06)
		{
			Err_3d = 0;
			return;
		}
		Plane_3d S = new Plane_3d();
		Plane_3d S2 = new Plane_3d();
		Vec_3d Pu = new Vec_3d();
		Vec_3d Pu2 = new Vec_3d();
		// The nested Plane_PVV_3d and Point_LS_3d calls overwrite Err_3d, so it is set again below
		// once the final decision is known.
		Plane_PVV_3d(L1.p, L1.v, normal, S);
		Plane_PVV_3d(L2.p, L2.v, normal, S2);
		Point_LS_3d(L2, S, Pu);
		Point_LS_3d(L1, S2, Pu2);
		TVec3d difference = default(TVec3d);
		Pu.op_Subtraction(ref difference, Pu2);
		// Skew lines whose closest points lie further apart than delta fail here; the default
		// overload uses delta = 1e-6.
		if (Math.Sqrt(difference.Value2()) <= delta)
		{
			Err_3d = 1;
			double scalar = 2.0;
			TVec3d sum = default(TVec3d);
			TVec3d middle = default(TVec3d);
			Pu.op_Addition(ref sum, Pu2);
			sum.op_Division(ref middle, ref scalar);
			Vec_3d assignedPoint = default(Vec_3d);
			P.op_Assign(ref assignedPoint, middle);
		}
		else
		{
			Err_3d = 0;
		}
	}

	/// <summary>
	/// Intersects the line p - t*v with the plane, where t = (plane value at p) / (normal · v).
	/// E.g. p = (0,0,2), v = (0,0,1) and the plane z = 0 give t = 2, so P = (0,0,0).
	/// </summary>
	public static void Point_LS_3d(Line_3d L, Plane_3d S, Vec_3d P)
	{
		Vec_3d v = L.v;
		double b = S.b;
		double directionX = v.x;
		double a = S.a;
		double c = S.c;
		double denominator = v.y * b + a * directionX + v.z * c;
		// A direction nearly parallel to the plane gives no intersection; P is left unchanged and
		// Err_3d = 0.
		if (Math.Abs(denominator) < 1E-06)
		{
			Err_3d = 0;
			return;
		}
		Vec_3d p = L.p;
		double pointX = p.x;
		double factor = (p.y * b + pointX * a + p.z * c + S.d) / denominator;
		P.x = pointX - directionX * factor;
		P.y = p.y - v.y * factor;
		P.z = p.z - v.z * factor;
		Err_3d = 1;
	}

	/// <summary>
	/// Writes P2 - P1, the vector pointing from P1 to P2, into V.
	/// </summary>
	public static void Vekt_PP_3d(Vec_3d P1, Vec_3d P2, Vec_3d V)
	{
		TVec3d difference = default(TVec3d);
		P2.op_Subtraction(ref difference, P1);
		Vec_3d assigned = default(Vec_3d);
		V.op_Assign(ref assigned, difference);
	}

	public static void Vekt_ProdV_3d(Vec_3d V1, Vec_3d V2, Vec_3d V)
	{
		TVec3d product = default(TVec3d);
		V1.amul(ref product, V2);
		Vec_3d assigned = default(Vec_3d);
		V.op_Assign(ref assigned, product);
	}

	/// <summary>
	/// Produces a unit vector perpendicular to V. It zeroes the component with the smallest
	/// magnitude and swaps the other two, negating one. E.g. V = (1,2,3) gives (0,3,-2), whose dot
	/// product with V is 0 + 6 - 6 = 0, and that result is then normalized.
	/// </summary>
	public static void Vekt_Rectangular(Vec_3d V, Vec_3d erg)
	{
		Vec_3d assigned = default(Vec_3d);
		erg.op_Assign(ref assigned, V);
		// The original components are read after the copy into erg, because the branches below
		// overwrite erg's fields in place.
		double oldX = erg.x;
		double absX = Math.Abs(oldX);
		double oldY = erg.y;
		double absY = Math.Abs(oldY);
		if (absX <= absY && absX <= Math.Abs(erg.z))
		{
			erg.y = erg.z;
			erg.z = 0.0 - oldY;
			erg.x = 0.0;
		}
		else if (absY <= absX && absY <= Math.Abs(erg.z))
		{
			erg.x = erg.z;
			erg.z = 0.0 - oldX;
			erg.y = 0.0;
		}
		else
		{
			erg.x = oldY;
			erg.y = 0.0 - oldX;
			erg.z = 0.0;
		}
		erg.Normalize();
	}

	/// <summary>
	/// Finds the line where two planes meet. The direction is the explicit cross product of the two
	/// plane normals. The anchor is found by zeroing the coordinate in which the direction is
	/// largest and solving the remaining 2x2 system.
	/// </summary>
	public static void Line_SS_3d(Plane_3d S1, Plane_3d S2, Line_3d L)
	{
		Vec_3d direction = L.v;
		direction.x = S1.b * S2.c - S1.c * S2.b;
		direction.y = S1.c * S2.a - S1.a * S2.c;
		direction.z = S1.a * S2.b - S1.b * S2.a;
		Err_3d = 1;
		Vec_3d v = L.v;
		double directionX = v.x;
		double absX = Math.Abs(directionX);
		double directionY = v.y;
		double absY = Math.Abs(directionY);
		// With x = 0, solving b1*y + c1*z = -d1 and b2*y + c2*z = -d2 by Cramer's rule gives the
		// denominators below, which equal +direction.x and -direction.x. The nonzero check
		// therefore guarantees no division by zero.
		if (absX >= absY && absX >= Math.Abs(v.z) && directionX != 0.0)
		{
			Vec_3d p = L.p;
			p.x = 0.0;
			double c = S1.c;
			double c2 = S2.c;
			p.y = (S2.d * c - S1.d * c2) / (S1.b * c2 - S2.b * c);
			double b = S1.b;
			double b2 = S2.b;
			p.z = (S2.d * b - S1.d * b2) / (S1.c * b2 - S2.c * b);
		}
		else if (absY >= absX && absY >= Math.Abs(v.z) && directionY != 0.0)
		{
			double c = S1.c;
			double c2 = S2.c;
			Vec_3d p = L.p;
			p.x = (S2.d * c - S1.d * c2) / (S1.a * c2 - S2.a * c);
			p.y = 0.0;
			double a = S1.a;
			double a2 = S2.a;
			p.z = (S2.d * a - S1.d * a2) / (S1.c * a2 - S2.c * a);
		}
		else
		{
			double directionZ = v.z;
			double absZ = Math.Abs(directionZ);
			if (absZ >= absX && absZ >= absY && directionZ != 0.0)
			{
				double b = S1.b;
				double b2 = S2.b;
				Vec_3d p = L.p;
				p.x = (S2.d * b - S1.d * b2) / (S1.a * b2 - S2.a * b);
				double a = S1.a;
				double a2 = S2.a;
				p.y = (S2.d * a - S1.d * a2) / (S1.b * a2 - S2.b * a);
				p.z = 0.0;
			}
			else
			{
				// A zero direction means the planes are parallel; L.v holds that zero vector and
				// L.p is left unchanged.
				Err_3d = 0;
			}
		}
		// Moves the anchor to the foot of the perpendicular from the origin, which gives a
		// canonical point for the same line. Plane_PN_3d and Point_LS_3d then set Err_3d again.
		if (Err_3d == 1)
		{
			Plane_3d plane = new Plane_3d();
			Vec_3d foot = new Vec_3d();
			L.v.Normalize();
			Plane_PN_3d(new Vec_3d(0.0, 0.0, 0.0), L.v, plane);
			Point_LS_3d(L, plane, foot);
			L.p = new Vec_3d(foot);
		}
	}

	/// <summary>
	/// The direction is P1 - P2, pointing from P2 towards P1, and the anchor is P1; both are
	/// written into L's existing vectors rather than replacing them.
	/// </summary>
	public static void Line_PP_3d(Vec_3d P1, Vec_3d P2, Line_3d L)
	{
		Vec_3d v = L.v;
		v.x = P1.x - P2.x;
		v.y = P1.y - P2.y;
		v.z = P1.z - P2.z;
		Vec_3d p = L.p;
		p.x = P1.x;
		p.y = P1.y;
		p.z = P1.z;
	}

	public static void Line_VP_3d(Vec_3d V, Vec_3d P, Line_3d L)
	{
		Vec_3d v = L.v;
		v.x = V.x;
		v.y = V.y;
		v.z = V.z;
		Vec_3d p = L.p;
		p.x = P.x;
		p.y = P.y;
		p.z = P.z;
	}

	/// <summary>
	/// The normal is the cross product of V1 and V2, scaled to unit length, and d = -normal · P, so
	/// P satisfies the equation.
	/// </summary>
	public static void Plane_PVV_3d(Vec_3d P, Vec_3d V1, Vec_3d V2, Plane_3d S)
	{
		Err_3d = 1;
		S.a = V1.y * V2.z - V1.z * V2.y;
		S.b = V1.z * V2.x - V1.x * V2.z;
		double c = V1.x * V2.y - V1.y * V2.x;
		S.c = c;
		double length = Math.Sqrt(Math.Pow(S.b, 2.0) + Math.Pow(S.a, 2.0) + Math.Pow(c, 2.0));
		// Parallel or zero spanning vectors fail here; S then keeps the unnormalized cross product
		// and its old d, and Err_3d = 0.
		if (length <= 1E-06)
		{
			Err_3d = 0;
			return;
		}
		double normalA = S.a / length;
		S.a = normalA;
		double normalB = S.b / length;
		S.b = normalB;
		double normalC = S.c / length;
		S.c = normalC;
		double d = 0.0 - P.x * normalA - P.y * normalB - P.z * normalC;
		S.d = d;
		if (normalA == 0.0 && normalB == 0.0 && S.c == 0.0 && d == 0.0)
		{
			Err_3d = 0;
		}
	}

	/// <summary>
	/// Divides N by its length without a zero check, so N must be nonzero. E.g. P = (0,0,5) and N =
	/// (0,0,2) give (0,0,1,-5).
	/// </summary>
	public static void Plane_PN_3d(Vec_3d P, Vec_3d N, Plane_3d S)
	{
		Err_3d = 1;
		double length = Math.Sqrt(N.Value2());
		S.a = N.x / length;
		S.b = N.y / length;
		double normalC = N.z / length;
		S.c = normalC;
		double normalA = S.a;
		double normalB = S.b;
		double d = 0.0 - P.x * normalA - P.y * normalB - P.z * normalC;
		S.d = d;
		if (normalA == 0.0 && normalB == 0.0 && S.c == 0.0 && d == 0.0)
		{
			Err_3d = 0;
		}
	}

	public static double Length_V_3d(Vec_3d V)
	{
		return Math.Sqrt(V.Value2());
	}

	/// <summary>
	/// Returns the shortest distance between two lines, and sets Err_3d to 0 when the lines
	/// coincide.
	/// </summary>
	public static double Dist_LL_3d(Line_3d L1, Line_3d L2)
	{
		Vec_3d normal = new Vec_3d();
		Err_3d = 1;
		TVec3d difference = default(TVec3d);
		TVec3d parallelDifference = default(TVec3d);
		TVec3d cross = default(TVec3d);
		L1.v.amul(ref cross, L2.v);
		Vec_3d assigned = default(Vec_3d);
		normal.op_Assign(ref assigned, new Vec_3d(cross));
		// For parallel lines, both are cut by one plane perpendicular to L1, and the distance
		// between the two cut points is the gap between the lines.
		if (Math.Sqrt(normal.Value2()) < 1E-06)
		{
			Plane_3d S = new Plane_3d();
			Vec_3d Pu = new Vec_3d();
			Vec_3d Pu2 = new Vec_3d();
			Plane_PN_3d(L1.p, L1.v, S);
			Point_LS_3d(L1, S, Pu);
			Point_LS_3d(L2, S, Pu2);
			Pu.op_Subtraction(ref parallelDifference, Pu2);
			double distance = Math.Sqrt(parallelDifference.Value2());
			// A zero gap means the lines coincide.
			if (distance == 0.0)
			{
				Err_3d = 0;
			}
			return distance;
		}
		// For skew lines, this finds the two closest points as Point_LL_3d does and returns their
		// distance; Err_3d keeps the value from the last nested call.
		Plane_3d S2 = new Plane_3d();
		Plane_3d S3 = new Plane_3d();
		Vec_3d Pu3 = new Vec_3d();
		Vec_3d Pu4 = new Vec_3d();
		Plane_PVV_3d(L1.p, L1.v, normal, S2);
		Plane_PVV_3d(L2.p, L2.v, normal, S3);
		Point_LS_3d(L2, S2, Pu3);
		Point_LS_3d(L1, S3, Pu4);
		Pu3.op_Subtraction(ref difference, Pu4);
		return Math.Sqrt(difference.Value2());
	}

	/// <summary>
	/// Normalizes S in place, so the caller's plane changes, then returns the signed distance,
	/// which is positive on the side the normal points to. E.g. the plane (0,0,2,-10) becomes
	/// (0,0,1,-5), and P = (0,0,8) gives 3.
	/// </summary>
	public static double Dist_PS_3d(Vec_3d P, Plane_3d S)
	{
		double a = S.a;
		double b = S.b;
		double c = S.c;
		double length = Math.Sqrt(a * a + b * b + c * c);
		if (Math.Abs(length) < 1E-06)
		{
			Err_3d = 0;
			return 0.0;
		}
		S.a = a / length;
		S.b = b / length;
		S.c = c / length;
		S.d = S.d / length;
		Err_3d = 1;
		return P.y * S.b + P.x * S.a + P.z * S.c + S.d;
	}

	/// <summary>
	/// Normalizes both planes in place and returns S1.d - S2.d. E.g. z = 0 as (0,0,1,0) and z = 3
	/// as (0,0,1,-3) give 0 - (-3) = 3.
	/// </summary>
	public static double Dist_SS_3d(Plane_3d S1, Plane_3d S2)
	{
		Err_3d = 1;
		double a = S1.a;
		double b = S1.b;
		double c = S1.c;
		double length = Math.Sqrt(a * a + b * b + c * c);
		if (Math.Abs(length) < 1E-06)
		{
			Err_3d = 0;
			return 0.0;
		}
		S1.a = a / length;
		S1.b = b / length;
		S1.c = c / length;
		S1.d = S1.d / length;
		double a2 = S2.a;
		double b2 = S2.b;
		double c2 = S2.c;
		length = Math.Sqrt(a2 * a2 + b2 * b2 + c2 * c2);
		if (Math.Abs(length) < 1E-06)
		{
			Err_3d = 0;
			return 0.0;
		}
		double normalA2 = S2.a / length;
		S2.a = normalA2;
		double normalB2 = S2.b / length;
		S2.b = normalB2;
		double normalC2 = S2.c / length;
		S2.c = normalC2;
		double normalD2 = S2.d / length;
		S2.d = normalD2;
		// The unit normals must match component-wise within 1e-6, so parallel planes with opposite
		// normals, n and -n, also return 0 with Err_3d = 0.
		if (Math.Abs(S1.a - normalA2) > 1E-06)
		{
			Err_3d = 0;
			return 0.0;
		}
		if (Math.Abs(S1.b - normalB2) > 1E-06)
		{
			Err_3d = 0;
			return 0.0;
		}
		if (Math.Abs(S1.c - normalC2) > 1E-06)
		{
			Err_3d = 0;
			return 0.0;
		}
		return S1.d - normalD2;
	}

	/// <summary>
	/// Builds the plane through P perpendicular to L, intersects L with it to get the foot point,
	/// and returns the distance from P to that foot; L.v must be nonzero.
	/// </summary>
	public static double Dist_PL_3d(Vec_3d P, Line_3d L)
	{
		Plane_3d S = new Plane_3d();
		Vec_3d foot = new Vec_3d();
		Plane_PN_3d(P, L.v, S);
		Point_LS_3d(L, S, foot);
		TVec3d difference = default(TVec3d);
		P.op_Subtraction(ref difference, foot);
		return Math.Sqrt(difference.Value2());
	}

	/// <summary>
	/// Projects P0 orthogonally onto the plane. Dividing by |n|^2 makes this work for unnormalized
	/// planes: e.g. (1,2,7) onto (0,0,1,0) gives factor 7 and P = (1,2,0). Err_3d is not touched,
	/// and a zero normal divides by zero.
	/// </summary>
	public static void Proj_N_3d(Vec_3d P0, Plane_3d S, Vec_3d P)
	{
		double b = S.b;
		double x = P0.x;
		double a = S.a;
		double c = S.c;
		double factor = (P0.y * b + a * x + P0.z * c + S.d) / (a * a + b * b + c * c);
		P.x = x - a * factor;
		P.y = P0.y - S.b * factor;
		P.z = P0.z - S.c * factor;
	}

	/// <summary>
	/// Projects P0 onto the plane along direction V by the same formula as Point_LS_3d, and fails
	/// with Err_3d = 0 when V is nearly parallel to the plane.
	/// </summary>
	public static void Proj_V_3d(Vec_3d P0, Vec_3d V, Plane_3d S, Vec_3d P)
	{
		double b = S.b;
		double x = V.x;
		double a = S.a;
		double c = S.c;
		double denominator = V.y * b + a * x + V.z * c;
		if (Math.Abs(denominator) < 1E-06)
		{
			Err_3d = 0;
		}
		else
		{
			double pointX = P0.x;
			double factor = (P0.y * b + pointX * a + P0.z * c + S.d) / denominator;
			P.x = pointX - x * factor;
			P.y = P0.y - V.y * factor;
			P.z = P0.z - V.z * factor;
			Err_3d = 1;
		}
	}

	/// <summary>
	/// Rotates P about the x axis by the angle whose sine and cosine are given; the two must belong
	/// to the same angle. The copy is needed because P.y is overwritten before P.z is computed from
	/// the old y.
	/// </summary>
	public static void Rot_X_3d(Vec_3d P, double sinwx, double coswx)
	{
		Vec_3d original = new Vec_3d(P);
		P.x = original.x;
		P.y = original.y * coswx - original.z * sinwx;
		P.z = original.y * sinwx + original.z * coswx;
	}

	public static void Rot_Y_3d(Vec_3d P, double sinwy, double coswy)
	{
		Vec_3d original = new Vec_3d(P);
		P.x = original.z * sinwy + original.x * coswy;
		P.y = original.y;
		P.z = original.z * coswy - original.x * sinwy;
	}

	public static void Rot_Z_3d(Vec_3d P, double sinwz, double coswz)
	{
		Vec_3d original = new Vec_3d(P);
		P.x = original.x * coswz - original.y * sinwz;
		P.y = original.x * sinwz + original.y * coswz;
		P.z = original.z;
	}

	/// <summary>
	/// Rotates P about line L by working in steps. It translates L.p to the origin, uses two axis
	/// rotations to align L.v with +z, rotates about z, then undoes the steps in reverse order.
	/// </summary>
	public static void Rot_L_3d(Vec_3d P, Line_3d L, double sinwl, double coswl)
	{
		TVec3d shifted = default(TVec3d);
		P.op_Subtraction(ref shifted, L.p);
		Vec_3d assignedShifted = default(Vec_3d);
		P.op_Assign(ref assignedShifted, shifted);
		double ySquared = Module1.Pow(L.v.y, 2);
		double lengthYZ = Math.Sqrt(Module1.Pow(L.v.z, 2) + ySquared);
		// The x rotation with sine vy/lyz and cosine vz/lyz maps the direction to (vx, 0, lyz);
		// its y component becomes vy*vz/lyz - vz*vy/lyz = 0.
		if (lengthYZ > 0.0)
		{
			Vec_3d v = L.v;
			Rot_X_3d(P, v.y / lengthYZ, v.z / lengthYZ);
		}
		double xSquared = Module1.Pow(L.v.x, 2);
		double ySquared2 = Module1.Pow(L.v.y, 2);
		double length = Math.Sqrt(Module1.Pow(L.v.z, 2) + (ySquared2 + xSquared));
		// The y rotation with sine -vx/length then maps (vx, 0, lyz) to (0, 0, length), so the
		// axis lies along +z. An axis along x skips the first step, and a zero direction skips
		// both.
		if (length > 0.0)
		{
			Rot_Y_3d(P, 0.0 - L.v.x / length, lengthYZ / length);
		}
		Rot_Z_3d(P, sinwl, coswl);
		if (length > 0.0)
		{
			Rot_Y_3d(P, L.v.x / length, lengthYZ / length);
		}
		if (lengthYZ > 0.0)
		{
			Vec_3d v2 = L.v;
			Rot_X_3d(P, 0.0 - v2.y / lengthYZ, v2.z / lengthYZ);
		}
		TVec3d restored = default(TVec3d);
		P.op_Addition(ref restored, L.p);
		Vec_3d assignedRestored = default(Vec_3d);
		P.op_Assign(ref assignedRestored, restored);
	}

	/// <summary>
	/// Performs the same alignment and rotation as Rot_L_3d, but about an axis through the origin,
	/// so no translation is applied.
	/// </summary>
	public static void Rot_Achse_3d(Vec_3d P, Vec_3d A, double sinwl, double coswl)
	{
		double ySquared = Module1.Pow(A.y, 2);
		double lengthYZ = Math.Sqrt(Module1.Pow(A.z, 2) + ySquared);
		if (lengthYZ > 0.0)
		{
			Rot_X_3d(P, A.y / lengthYZ, A.z / lengthYZ);
		}
		double xSquared = Module1.Pow(A.x, 2);
		double ySquared2 = Module1.Pow(A.y, 2);
		double length = Math.Sqrt(Module1.Pow(A.z, 2) + (ySquared2 + xSquared));
		if (length > 0.0)
		{
			Rot_Y_3d(P, 0.0 - A.x / length, lengthYZ / length);
		}
		Rot_Z_3d(P, sinwl, coswl);
		if (length > 0.0)
		{
			Rot_Y_3d(P, A.x / length, lengthYZ / length);
		}
		if (lengthYZ > 0.0)
		{
			Rot_X_3d(P, 0.0 - A.y / lengthYZ, A.z / lengthYZ);
		}
	}

	public static bool InLine_3d(Vec_3d P1, Vec_3d P2, Vec_3d P)
	{
		return InLine_3d(P1, P2, P, 0.001);
	}

	/// <summary>
	/// Tests whether P lies on segment P1–P2 within Punktmindestabstand. E.g. P1 = (0,0,0), P2 =
	/// (10,0,0) and P = (5,0.0005,0) give along ≈ 5 and across ≈ 0.0005, so the result is true.
	/// </summary>
	public static bool InLine_3d(Vec_3d P1, Vec_3d P2, Vec_3d P, double Punktmindestabstand)
	{
		TVec3d segment = default(TVec3d);
		P2.op_Subtraction(ref segment, P1);
		Vec_3d segmentVec = new Vec_3d(segment);
		TVec3d offset = default(TVec3d);
		P.op_Subtraction(ref offset, P1);
		Vec_3d offsetVec = new Vec_3d(offset);
		// A point within the tolerance of P1 counts as on the segment straight away; this also
		// avoids computing angles against a near-zero offset.
		if (Math.Sqrt(offsetVec.Value2()) > Punktmindestabstand)
		{
			double along = Module1.cos(segmentVec, offsetVec) * Math.Sqrt(offsetVec.Value2());
			double across = Module1.sin(segmentVec, offsetVec) * Math.Sqrt(offsetVec.Value2());
			// Here "along" is the distance along the segment and "across" is the perpendicular
			// offset; both ends are extended by the tolerance.
			return along >= 0.0 - Punktmindestabstand && along <= Math.Sqrt(segmentVec.Value2()) + Punktmindestabstand && across <= Punktmindestabstand;
		}
		return true;
	}

	public static bool InLineWithoutEndPoints_3d(Vec_3d P1, Vec_3d P2, Vec_3d P)
	{
		return InLineWithoutEndPoints_3d(P1, P2, P, 0.001);
	}

	/// <summary>
	/// Like InLine_3d, but tolerance zones around both endpoints are excluded, so a point near P1
	/// returns false. A segment no longer than twice the tolerance never returns true.
	/// </summary>
	public static bool InLineWithoutEndPoints_3d(Vec_3d P1, Vec_3d P2, Vec_3d P, double Punktmindestabstand)
	{
		TVec3d segment = default(TVec3d);
		P2.op_Subtraction(ref segment, P1);
		Vec_3d segmentVec = new Vec_3d(segment);
		TVec3d offset = default(TVec3d);
		P.op_Subtraction(ref offset, P1);
		Vec_3d offsetVec = new Vec_3d(offset);
		if (Math.Sqrt(offsetVec.Value2()) > Punktmindestabstand)
		{
			double along = Module1.cos(segmentVec, offsetVec) * Math.Sqrt(offsetVec.Value2());
			double across = Module1.sin(segmentVec, offsetVec) * Math.Sqrt(offsetVec.Value2());
			return along >= Punktmindestabstand && along <= Math.Sqrt(segmentVec.Value2()) - Punktmindestabstand && across <= Punktmindestabstand;
		}
		return false;
	}

	/// <summary>
	/// Uses the sign of a 2D cross product in XY and ignores z. It returns true when P is right of,
	/// or on, the directed line P1→P2. E.g. P1 = (0,0), P2 = (1,0) gives true for P = (0,-1) and
	/// false for P = (0,1).
	/// </summary>
	public static bool UpperPP_XY(Vec_3d P, Vec_3d P1, Vec_3d P2)
	{
		double x1 = P1.x;
		double y1 = P1.y;
		if ((P2.y - y1) * (P.x - x1) - (P.y - y1) * (P2.x - x1) < 0.0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Derives a unit normal from the first three points, so PV needs at least three entries. The
	/// normal is the amul product of the edges p0-p1 and p2-p1.
	/// </summary>
	public static void GetNormale(ref Vec_3d erg, Vec_3d[] PV)
	{
		Vec_3d point0 = new Vec_3d();
		Vec_3d point1 = new Vec_3d();
		Vec_3d point2 = new Vec_3d();
		Vec_3d assigned0 = default(Vec_3d);
		Vec_3d assigned1 = default(Vec_3d);
		Vec_3d assigned2 = default(Vec_3d);
		point0.op_Assign(ref assigned0, PV[0]);
		point1.op_Assign(ref assigned1, PV[1]);
		point2.op_Assign(ref assigned2, PV[2]);
		Vec_3d edge1 = new Vec_3d();
		Vec_3d edge2 = new Vec_3d();
		Vec_3d normal = new Vec_3d();
		TVec3d difference1 = default(TVec3d);
		point0.op_Subtraction(ref difference1, point1);
		Vec_3d assignedEdge1 = default(Vec_3d);
		edge1.op_Assign(ref assignedEdge1, difference1);
		TVec3d difference2 = default(TVec3d);
		point2.op_Subtraction(ref difference2, point1);
		Vec_3d assignedEdge2 = default(Vec_3d);
		edge2.op_Assign(ref assignedEdge2, difference2);
		TVec3d cross = default(TVec3d);
		edge1.amul(ref cross, edge2);
		Vec_3d assignedNormal = default(Vec_3d);
		normal.op_Assign(ref assignedNormal, cross);
		normal.Normalize();
		// A length under 0.999 after Normalize means the three points gave no usable normal, for
		// example because they are collinear. The normal is then recomputed by ComputePlane from
		// the whole array.
		if (Math.Sqrt(normal.Value2()) < 0.999)
		{
			Vec_3d planePoint = new Vec_3d();
			ComputePlane(PV, planePoint, normal);
			normal.Normalize();
		}
		erg = new Vec_3d(normal);
	}

	public static void GetNormale(ref Vec_3d erg, Vec_3d[][] points)
	{
		Vec_3d normal = new Vec_3d();
		Vec_3d planePoint = new Vec_3d();
		ComputePlane(points, planePoint, normal);
		normal.Normalize();
		erg = new Vec_3d(normal);
	}

	/// <summary>
	/// Applies the spherical excess formula r^2 * (A + B + C - π). Each vertex angle comes from the
	/// other two vertices projected onto the tangent plane at that vertex, whose normal runs along
	/// the radius. The radius r is the mean distance of the three points from Mittelpunkt.
	/// </summary>
	public static double AreaSphereTriangle(Vec_3d P1, Vec_3d P2, Vec_3d P3, Vec_3d Mittelpunkt)
	{
		Vec_3d Pu = new Vec_3d();
		Vec_3d Pu2 = new Vec_3d();
		Plane_3d S = new Plane_3d();
		TVec3d radius1 = default(TVec3d);
		TVec3d radius2 = default(TVec3d);
		TVec3d radius3 = default(TVec3d);
		P1.op_Subtraction(ref radius1, Mittelpunkt);
		P2.op_Subtraction(ref radius2, Mittelpunkt);
		P3.op_Subtraction(ref radius3, Mittelpunkt);
		double radius1Squared = radius1.Value2();
		double radius2Length = Math.Sqrt(radius2.Value2());
		double radius3Squared = radius3.Value2();
		TVec3d normal1 = default(TVec3d);
		P1.op_Subtraction(ref normal1, Mittelpunkt);
		Plane_PN_3d(P1, new Vec_3d(normal1), S);
		Proj_N_3d(P2, S, Pu);
		Proj_N_3d(P3, S, Pu2);
		TVec3d result1 = default(TVec3d);
		TVec3d result2 = default(TVec3d);
		TVec3d result3 = default(TVec3d);
		TVec3d result4 = default(TVec3d);
		TVec3d result5 = default(TVec3d);
		TVec3d result6 = default(TVec3d);
		Pu.op_SubtractionAssignment(ref result1, P1);
		Pu2.op_SubtractionAssignment(ref result2, P1);
		double angle1 = Math.Acos(Module1.cos(Pu, Pu2));
		TVec3d normal2 = default(TVec3d);
		P2.op_Subtraction(ref normal2, Mittelpunkt);
		Plane_PN_3d(P2, new Vec_3d(normal2), S);
		Proj_N_3d(P3, S, Pu);
		Proj_N_3d(P1, S, Pu2);
		Pu.op_SubtractionAssignment(ref result3, P2);
		Pu2.op_SubtractionAssignment(ref result4, P2);
		double angle2 = Math.Acos(Module1.cos(Pu, Pu2));
		TVec3d normal3 = default(TVec3d);
		P3.op_Subtraction(ref normal3, Mittelpunkt);
		Plane_PN_3d(P3, new Vec_3d(normal3), S);
		Proj_N_3d(P1, S, Pu);
		Proj_N_3d(P2, S, Pu2);
		Pu.op_SubtractionAssignment(ref result5, P3);
		Pu2.op_SubtractionAssignment(ref result6, P3);
		double angle3 = Math.Acos(Module1.cos(Pu, Pu2));
		return Module1.Pow((Math.Sqrt(radius1Squared) + radius2Length + Math.Sqrt(radius3Squared)) / 3.0, 2) * (angle2 + angle1 + angle3 - Math.PI);
	}

	/// <summary>
	/// E.g. the octant triangle on a unit sphere has three angles of π/2, giving 3π/2 - π = π/2,
	/// which is one eighth of 4π.
	/// </summary>
	public static double AreaSphereTriangle(double alpha, double beta, double gamma, double radius)
	{
		return Module1.Pow(radius, 2) * (alpha + beta + gamma - Math.PI);
	}

	/// <summary>
	/// The center is taken as the origin and each point serves as its own tangent-plane normal.
	/// Only the excess A + B + C - π is returned, with no radius factor, as a float.
	/// </summary>
	public static float AreaSphereTriangle_Normalized(Vec_3d P1, Vec_3d P2, Vec_3d P3)
	{
		Vec_3d Pu = new Vec_3d();
		Vec_3d Pu2 = new Vec_3d();
		Plane_3d S = new Plane_3d();
		TVec3d result1 = default(TVec3d);
		TVec3d result2 = default(TVec3d);
		TVec3d result3 = default(TVec3d);
		TVec3d result4 = default(TVec3d);
		TVec3d result5 = default(TVec3d);
		TVec3d result6 = default(TVec3d);
		Plane_PN_3d(P1, P1, S);
		Proj_N_3d(P2, S, Pu);
		Proj_N_3d(P3, S, Pu2);
		Pu.op_SubtractionAssignment(ref result1, P1);
		Pu2.op_SubtractionAssignment(ref result2, P1);
		double angle1 = Math.Acos(Module1.cos(Pu, Pu2));
		Plane_PN_3d(P2, P2, S);
		Proj_N_3d(P3, S, Pu);
		Proj_N_3d(P1, S, Pu2);
		Pu.op_SubtractionAssignment(ref result3, P2);
		Pu2.op_SubtractionAssignment(ref result4, P2);
		double angle2 = Math.Acos(Module1.cos(Pu, Pu2));
		Plane_PN_3d(P3, P3, S);
		Proj_N_3d(P1, S, Pu);
		Proj_N_3d(P2, S, Pu2);
		Pu.op_SubtractionAssignment(ref result5, P3);
		Pu2.op_SubtractionAssignment(ref result6, P3);
		double angle3 = Math.Acos(Module1.cos(Pu, Pu2));
		return (float)(angle3 + (angle2 + angle1) - Math.PI);
	}

	/// <summary>
	/// Splits the quad into triangles (P1,P2,P3) and (P1,P3,P4) and adds their areas. The average
	/// of the two center copies is then written back into Mittelpunkt.
	/// </summary>
	public static double AreaSphereQuad(Vec_3d P1, Vec_3d P2, Vec_3d P3, Vec_3d P4, Vec_3d Mittelpunkt)
	{
		Vec_3d center1 = new Vec_3d(Mittelpunkt);
		Vec_3d center2 = new Vec_3d(Mittelpunkt);
		double area = AreaSphereTriangle(P1, P3, P4, center2) + AreaSphereTriangle(P1, P2, P3, center1);
		Vec_3d assigned = default(Vec_3d);
		double divisor = 2.0;
		TVec3d sum = default(TVec3d);
		TVec3d middle = default(TVec3d);
		center1.op_Addition(ref sum, center2);
		sum.op_Division(ref middle, ref divisor);
		Mittelpunkt.op_Assign(ref assigned, middle);
		return area;
	}

	public static float AreaSphereQuad_Normalized(Vec_3d P1, Vec_3d P2, Vec_3d P3, Vec_3d P4)
	{
		double firstArea = AreaSphereTriangle_Normalized(P1, P2, P3);
		return (float)(AreaSphereTriangle_Normalized(P1, P3, P4) + firstArea);
	}

	/// <summary>
	/// Computes the shoelace sum in XY, closing the loop from the last point back to the first, and
	/// ignores z. A counterclockwise unit square (0,0),(1,0),(1,1),(0,1) gives terms 0, 0, 2 and 0,
	/// so the area is 1. Clockwise order gives a negative area, and an empty array gives 0.
	/// </summary>
	public static void AreaLoopXY(Vec_3d[] poly, ref double area)
	{
		Vec_3d current = new Vec_3d();
		Vec_3d next = new Vec_3d();
		area = 0.0;
		int index = 0;
		Vec_3d assignedCurrent = default(Vec_3d);
		Vec_3d assignedNext = default(Vec_3d);
		Vec_3d assignedFirst = default(Vec_3d);
		while (index < poly.Length)
		{
			current.op_Assign(ref assignedCurrent, poly[index]);
			if (index < poly.Length - 1)
			{
				next.op_Assign(ref assignedNext, poly[index + 1]);
			}
			else
			{
				next.op_Assign(ref assignedFirst, poly[0]);
			}
			area = (current.x - next.x) * (next.y + current.y) + area;
			index++;
		}
		area *= 0.5;
	}

	/// <summary>
	/// Expresses each vertex, relative to the first one, in coordinates from Module1.Cramer over
	/// the axes vx, vy and normale, then applies the shoelace sum to the local x and y. poly must
	/// be non-empty because poly[0] is read unguarded.
	/// </summary>
	public static void AreaLoopAngle(Vec_3d[] poly, ref double area, Vec_3d vx, Vec_3d vy, Vec_3d normale)
	{
		Vec_3d previous = new Vec_3d();
		Vec_3d current = new Vec_3d();
		Vec_3d origin = new Vec_3d();
		area = 0.0;
		current.x = poly[0].x;
		current.y = poly[0].y;
		current.z = poly[0].z;
		TVec3d localPoint = default(TVec3d);
		TVec3d relativePoint = default(TVec3d);
		TVec3d firstLocal = default(TVec3d);
		TVec3d firstRelative = default(TVec3d);
		Vec_3d assignedLocal = default(Vec_3d);
		Vec_3d assignedFirst = default(Vec_3d);
		Vec_3d assignedNext = default(Vec_3d);
		Vec_3d assignedPrevious = default(Vec_3d);
		Vec_3d assignedFirstLocal = default(Vec_3d);
		Vec_3d assignedOrigin = default(Vec_3d);
		origin.op_Assign(ref assignedOrigin, current);
		current.op_Subtraction(ref firstRelative, origin);
		Module1.Cramer(ref firstLocal, vx, vy, normale, firstRelative);
		current.op_Assign(ref assignedFirstLocal, firstLocal);
		int index = 0;
		while (index < poly.Length)
		{
			previous.op_Assign(ref assignedPrevious, current);
			if (index < poly.Length - 1)
			{
				// The final pass reloads poly[0], so the closing edge from the last vertex back to
				// the first is included.
				current.op_Assign(ref assignedNext, poly[index + 1]);
			}
			else
			{
				current.op_Assign(ref assignedFirst, poly[0]);
			}
			current.op_Subtraction(ref relativePoint, origin);
			Module1.Cramer(ref localPoint, vx, vy, normale, relativePoint);
			current.op_Assign(ref assignedLocal, localPoint);
			area = (previous.x - current.x) * (current.y + previous.y) + area;
			index++;
		}
		area *= 0.5;
	}

	/// <summary>
	/// Builds an in-plane frame from the loop's normal: axisX is perpendicular to the normal, and
	/// axisY is the amul product of axisX and the normal. The resulting area is signed, and its
	/// sign follows the loop's orientation in that frame.
	/// </summary>
	public static void AreaLoop(Vec_3d[] poly, ref double area)
	{
		TVec3d cross = default(TVec3d);
		Vec_3d polyNormal = default(Vec_3d);
		GetNormale(ref polyNormal, poly);
		Vec_3d normal = new Vec_3d(polyNormal);
		Vec_3d axisX = new Vec_3d();
		Vec_3d axisY = new Vec_3d();
		Vekt_Rectangular(normal, axisX);
		axisX.amul(ref cross, normal);
		Vec_3d assigned = default(Vec_3d);
		axisY.op_Assign(ref assigned, cross);
		axisX.Normalize();
		axisY.Normalize();
		AreaLoopAngle(poly, ref area, axisX, axisY, normal);
	}

	/// <summary>
	/// Uses Heron's formula; e.g. sides 3, 4 and 5 give s = 6 and area = sqrt(6*3*2*1) = 6. For
	/// collinear points the product is zero up to rounding, and Math.Sqrt returns NaN if rounding
	/// makes it negative.
	/// </summary>
	public static void AreaTriangle(Vec_3d p1, Vec_3d p2, Vec_3d p3, ref double area)
	{
		TVec3d side1 = default(TVec3d);
		TVec3d side2 = default(TVec3d);
		TVec3d side3 = default(TVec3d);
		p1.op_Subtraction(ref side1, p2);
		double length1 = Math.Sqrt(side1.Value2());
		p2.op_Subtraction(ref side2, p3);
		double length2 = Math.Sqrt(side2.Value2());
		p3.op_Subtraction(ref side3, p1);
		double length3 = Math.Sqrt(side3.Value2());
		double halfPerimeter = (length2 + length1 + length3) * 0.5;
		area = Math.Sqrt((halfPerimeter - length1) * halfPerimeter * (halfPerimeter - length2) * (halfPerimeter - length3));
	}

	/// <summary>
	/// The first loop is treated as the outer boundary and every later loop as a hole, using
	/// absolute values, so orientation does not matter. E.g. an outer area of 10 with holes of 2
	/// and 3 gives 5.
	/// </summary>
	public static void AreaPoly(Vec_3d[][] points, ref double area)
	{
		Vec_3d normal = new Vec_3d();
		double loopArea = 0.0;
		bool first = true;
		TVec3d cross = default(TVec3d);
		Vec_3d planePoint = new Vec_3d();
		Vec_3d axisX = new Vec_3d();
		Vec_3d axisY = new Vec_3d();
		ComputePlane(points, planePoint, normal);
		Vekt_Rectangular(normal, axisX);
		axisX.amul(ref cross, normal);
		Vec_3d assigned = default(Vec_3d);
		axisY.op_Assign(ref assigned, cross);
		axisX.Normalize();
		axisY.Normalize();
		area = 0.0;
		int index = 0;
		while (index < points.Length)
		{
			AreaLoopAngle(points[index], ref loopArea, axisX, axisY, normal);
			if (first)
			{
				first = false;
				area = Math.Abs(loopArea);
			}
			else
			{
				area -= Math.Abs(loopArea);
			}
			index++;
		}
	}

	/// <summary>
	/// Measures only points[0] in the frame of the whole polygon's plane, so holes are ignored; an
	/// empty array gives 0.
	/// </summary>
	public static void AreaPoly_OuterLoop(Vec_3d[][] points, ref double area)
	{
		Vec_3d normal = new Vec_3d();
		double loopArea = 0.0;
		TVec3d cross = default(TVec3d);
		Vec_3d planePoint = new Vec_3d();
		Vec_3d axisX = new Vec_3d();
		Vec_3d axisY = new Vec_3d();
		ComputePlane(points, planePoint, normal);
		Vekt_Rectangular(normal, axisX);
		axisX.amul(ref cross, normal);
		Vec_3d assigned = default(Vec_3d);
		axisY.op_Assign(ref assigned, cross);
		axisX.Normalize();
		axisY.Normalize();
		area = 0.0;
		if (0 < points.Length)
		{
			AreaLoopAngle(points[0], ref loopArea, axisX, axisY, normal);
			area = Math.Abs(loopArea);
		}
	}

	/// <summary>
	/// Computes the 3x3 matrix A^T * A, where A holds size rows of three doubles stored
	/// consecutively. E.g. a single row (1,2,3) gives rows (1,2,3), (2,4,6) and (3,6,9). Each
	/// result is written to the first double of a cell, with cells taken to be 8 bytes apart; size
	/// 0 gives all zeros.
	/// </summary>
	public static unsafe void ComputeKMatrix(uint size, double* A, KMatrixCell* K)
	{
		double* rowStart = A;
		KMatrixCell* target = K;
		for (uint row = 3u; row > 0; row--)
		{
			double* columnStart = A;
			KMatrixCell* cell = target;
			for (uint column = 3u; column > 0; column--)
			{
				*(double*)cell = 0.0;
				if (0 < size)
				{
					double* left = rowStart;
					double* right = columnStart;
					for (uint remaining = size; remaining > 0; remaining--)
					{
						*(double*)cell = *right * *left + *(double*)cell;
						right += 3;
						left += 3;
					}
				}
				cell = (KMatrixCell*)((byte*)cell + 8);
				columnStart++;
			}
			target = cell;
			rowStart++;
		}
	}

	/// <summary>
	/// Performs the same A^T * A product as ComputeKMatrix, but writes into nine consecutive
	/// doubles in row-major order.
	/// </summary>
	public static unsafe void ComputeKMatrix2(uint size, double* A, double* K)
	{
		double* rowStart = A;
		double* target = K;
		for (uint row = 3u; row > 0; row--)
		{
			double* columnStart = A;
			double* cell = target;
			for (uint column = 3u; column > 0; column--)
			{
				*cell = 0.0;
				if (0 < size)
				{
					double* left = rowStart;
					double* right = columnStart;
					for (uint remaining = size; remaining > 0; remaining--)
					{
						*cell = *right * *left + *cell;
						right += 3;
						left += 3;
					}
				}
				cell++;
				columnStart++;
			}
			target = cell;
			rowStart++;
		}
	}

	/// <summary>
	/// Returns the angle of the point in XY, measured counterclockwise from the +y axis, in [0,
	/// 2π). E.g. (-1,1) gives π/4, (0,-1) gives 0 + π, and (1,1) gives -π/4 + 2π.
	/// </summary>
	public static double GetXYAngle(Vec_3d point)
	{
		double pointY = point.y;
		double angle;
		// A y within ±1e-6 is treated as zero, which avoids dividing by it; the fixed angles then
		// depend only on the sign of x.
		if (Math.Abs(pointY) > 1E-06)
		{
			double pointX = point.x;
			angle = Math.Atan((0.0 - pointX) / pointY);
		}
		else if (point.x < 0.0)
		{
			angle = Math.PI / 2.0;
		}
		else
		{
			angle = 4.71238898038469;
		}
		if (pointY < -1E-06)
		{
			angle += Math.PI;
		}
		if (angle < 0.0)
		{
			do
			{
				angle += Math.PI * 2.0;
			}
			while (angle < 0.0);
		}
		return angle;
	}

	/// <summary>
	/// Returns the angle from v1 to v2 around upVector in [0, 2π). upVector is normalized in place,
	/// so the caller's vector changes. Both vectors are expressed in a frame perpendicular to
	/// upVector and their GetXYAngle values are subtracted.
	/// </summary>
	public static double GetAngle(Vec_3d v1, Vec_3d v2, Vec_3d upVector)
	{
		upVector.Normalize();
		Vec_3d axisX = new Vec_3d();
		Vec_3d axisY = new Vec_3d();
		Vekt_Rectangular(upVector, axisX);
		TVec3d local2 = default(TVec3d);
		TVec3d local1 = default(TVec3d);
		TVec3d cross = default(TVec3d);
		axisX.amul(ref cross, upVector);
		Vec_3d assigned = default(Vec_3d);
		axisY.op_Assign(ref assigned, cross);
		axisX.Normalize();
		axisY.Normalize();
		Module1.Cramer(ref local1, axisX, axisY, upVector, v1);
		Vec_3d localVec1 = new Vec_3d(local1);
		Module1.Cramer(ref local2, axisX, axisY, upVector, v2);
		double angle = GetXYAngle(new Vec_3d(local2)) - GetXYAngle(localVec1);
		if (angle < 0.0)
		{
			do
			{
				angle += Math.PI * 2.0;
			}
			while (angle < 0.0);
		}
		if (angle > Math.PI * 2.0)
		{
			do
			{
				angle -= Math.PI * 2.0;
			}
			while (angle > Math.PI * 2.0);
		}
		return angle;
	}

	public static bool In_Poly_3d(Vec_3d[][] points, Vec_3d test_point)
	{
		return In_Poly_3d(points, test_point, 0.001);
	}

	/// <summary>
	/// Returns false for no loops, or when the test point is further than rand from the polygon's
	/// plane. Otherwise the loops are tesselated on every call and the point is tested against the
	/// resulting triangles. Dist_PS_3d normalizes S as a side effect.
	/// </summary>
	public static bool In_Poly_3d(Vec_3d[][] points, Vec_3d test_point, double rand)
	{
		Plane_3d S = new Plane_3d();
		Vec_3d normal = new Vec_3d();
		Vec_3d outer_point = new Vec_3d();
		Triangle[] triangles = null;
		if (points.Length == 0)
		{
			return false;
		}
		ComputePlane(points, outer_point, normal);
		normal.Normalize();
		Plane_PN_3d(outer_point, normal, S);
		if (Math.Abs(Dist_PS_3d(test_point, S)) > rand)
		{
			return false;
		}
		COpenGLTesselator.Tesselate(points, ref triangles);
		return In_Poly_Plane_3d(S, triangles, test_point, rand);
	}

	/// <summary>
	/// Projects the test point onto the plane along its normal, then returns true at the first
	/// triangle that contains it; no triangles gives false.
	/// </summary>
	public static bool In_Poly_Plane_3d(Plane_3d plane, Triangle[] triangles, Vec_3d test_point, double rand)
	{
		Line_3d L = new Line_3d();
		Vec_3d projected = new Vec_3d();
		Line_VP_3d(plane.GetNormale(), test_point, L);
		Point_LS_3d(L, plane, projected);
		foreach (Triangle triangle in triangles)
		{
			if (In_Triangle_3d(triangle.m_pP1, triangle.m_pP2, triangle.m_pP3, projected, rand))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A point within rand of any edge counts as inside. Otherwise the point is inside when the
	/// three sub-triangle areas sum to the full area within 0.1 percent. E.g. for (0,0),(2,0),(0,2)
	/// and the point (0.5,0.5), 0.5 + 1 + 0.5 = 2.
	/// </summary>
	public static bool In_Triangle_3d(Vec_3d triangle_p1, Vec_3d triangle_p2, Vec_3d triangle_p3, Vec_3d test_point, double rand)
	{
		if (InLine_3d(triangle_p1, triangle_p2, test_point, rand) || InLine_3d(triangle_p2, triangle_p3, test_point, rand) || InLine_3d(triangle_p3, triangle_p1, test_point, rand))
		{
			return true;
		}
		double area = 0.0;
		double area2 = 0.0;
		double area3 = 0.0;
		double area4 = 0.0;
		AreaTriangle(triangle_p1, triangle_p2, triangle_p3, ref area);
		AreaTriangle(triangle_p1, triangle_p2, test_point, ref area2);
		AreaTriangle(triangle_p2, triangle_p3, test_point, ref area3);
		AreaTriangle(triangle_p3, triangle_p1, test_point, ref area4);
		// A zero-area triangle makes this ratio infinite or NaN, so the test fails and only the
		// edge test above can accept such a triangle.
		return Math.Abs((area3 + area2 + area4) / area - 1.0) <= 0.001;
	}

	public static bool Poly_In_Poly(Vec_3d[][] testPoly, Vec_3d[][] outerPoly)
	{
		return Poly_In_Poly(testPoly, outerPoly, 0.001);
	}

	/// <summary>
	/// Every test triangle's corners and centroid must lie in the outer polygon. The centroid check
	/// also rejects a triangle whose corners touch the outer boundary but whose interior crosses a
	/// hole or notch. Points are projected onto the outer polygon's plane, with no distance check.
	/// </summary>
	public static bool Poly_In_Poly(Vec_3d[][] testPoly, Vec_3d[][] outerPoly, double rand)
	{
		Vec_3d normal = new Vec_3d();
		Vec_3d planePoint = new Vec_3d();
		Plane_3d S = new Plane_3d();
		Triangle[] testTriangles = null;
		Triangle[] outerTriangles = null;
		if (testPoly.Length == 0)
		{
			return false;
		}
		if (outerPoly.Length == 0)
		{
			return false;
		}
		ComputePlane(outerPoly, planePoint, normal);
		normal.Normalize();
		Plane_PN_3d(planePoint, normal, S);
		COpenGLTesselator.Tesselate(testPoly, ref testTriangles);
		COpenGLTesselator.Tesselate(outerPoly, ref outerTriangles);
		foreach (Triangle triangle in testTriangles)
		{
			// The centroid is the mean of the three vertices, built with the Vec_3d + and /
			// operators.
			Vec_3d center = (triangle.m_pP1 + triangle.m_pP2 + triangle.m_pP3) / 3.0;
			if (!In_Poly_Plane_3d(S, outerTriangles, triangle.m_pP1, rand) || !In_Poly_Plane_3d(S, outerTriangles, triangle.m_pP2, rand) || !In_Poly_Plane_3d(S, outerTriangles, triangle.m_pP3, rand) || !In_Poly_Plane_3d(S, outerTriangles, center, rand))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Checks every edge of every loop, including the closing edge from the last vertex to the
	/// first; each loop must be non-empty because loop[count - 1] is read first.
	/// </summary>
	public static bool On_Poly_Border_3d(Vec_3d[][] testPoly, Vec_3d testPoint, double rand)
	{
		int loopIndex = 0;
		while (loopIndex < testPoly.Length)
		{
			Vec_3d[] loop = testPoly[loopIndex];
			int count = loop.Length;
			Vec_3d previous = loop[count - 1];
			for (int index = 0; index < count; index++)
			{
				Vec_3d current = loop[index];
				if (InLine_3d(previous, current, testPoint, rand))
				{
					return true;
				}
				previous = current;
			}
			loopIndex++;
		}
		return false;
	}

	/// <summary>
	/// There are no resources to release here; the parameterless Dispose calls this with true and
	/// then suppresses finalization.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
