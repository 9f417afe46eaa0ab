/*
 * The Vec_3d constructors and the least-squares plane of a point set.
 */
using System;

public partial class CGeom3d
{
	public partial class Vec_3d
	{
		public Vec_3d()
		{
		}

		public Vec_3d(double nx, double ny, double nz)
		{
			x = nx;
			y = ny;
			z = nz;
		}

		public Vec_3d(TVec3d b) : base(b)
		{
		}
	}

	/// <summary>
	/// Fits the plane of the points: writes their centroid into point and the unit normal of the
	/// plane (the eigenvector of the smallest eigenvalue of AᵀA of the centred points) into normal.
	/// </summary>
	public static void ComputePlane(Vec_3d[] points, Vec_3d point, Vec_3d normal)
	{
		ComputePlane(new Vec_3d[][] { points }, point, normal);
	}

	public static unsafe void ComputePlane(Vec_3d[][] loops, Vec_3d point, Vec_3d normal)
	{
		int count = 0;
		double cx = 0.0, cy = 0.0, cz = 0.0;
		foreach (Vec_3d[] loop in loops)
		{
			foreach (Vec_3d p in loop)
			{
				cx += p.x; cy += p.y; cz += p.z;
				count++;
			}
		}
		if (count == 0)
		{
			return;
		}
		point.x = cx / count; point.y = cy / count; point.z = cz / count;
		double[] centred = new double[count * 3];
		int i = 0;
		foreach (Vec_3d[] loop in loops)
		{
			foreach (Vec_3d p in loop)
			{
				centred[i++] = p.x - point.x;
				centred[i++] = p.y - point.y;
				centred[i++] = p.z - point.z;
			}
		}
		double[] k = new double[9];
		fixed (double* a = centred)
		fixed (double* kp = k)
		{
			ComputeKMatrix((uint)count, a, (KMatrixCell*)kp);
		}
		double[] n = SmallestEigenvector(k);
		// Orient the normal by the turning sense of the first loop (right-hand rule, Newell).
		double nx = 0.0, ny = 0.0, nz = 0.0;
		Vec_3d[] first = loops[0];
		for (int j = 0; j < first.Length; j++)
		{
			Vec_3d c = first[j], d = first[(j + 1) % first.Length];
			nx += (c.y - d.y) * (c.z + d.z);
			ny += (c.z - d.z) * (c.x + d.x);
			nz += (c.x - d.x) * (c.y + d.y);
		}
		double sign = (n[0] * nx + n[1] * ny + n[2] * nz) < 0.0 ? -1.0 : 1.0;
		normal.x = sign * n[0]; normal.y = sign * n[1]; normal.z = sign * n[2];
	}

	/// <summary>The unit eigenvector of the smallest eigenvalue of a symmetric 3×3 matrix (Jacobi rotations).</summary>
	private static double[] SmallestEigenvector(double[] m)
	{
		double[,] a = new double[3, 3];
		double[,] v = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
		for (int r = 0; r < 3; r++)
			for (int c = 0; c < 3; c++)
				a[r, c] = m[r * 3 + c];
		for (int sweep = 0; sweep < 50; sweep++)
		{
			double off = Math.Abs(a[0, 1]) + Math.Abs(a[0, 2]) + Math.Abs(a[1, 2]);
			if (off < 1e-15 * (Math.Abs(a[0, 0]) + Math.Abs(a[1, 1]) + Math.Abs(a[2, 2]) + 1e-300))
				break;
			for (int p = 0; p < 2; p++)
			{
				for (int q = p + 1; q < 3; q++)
				{
					if (a[p, q] == 0.0)
						continue;
					double theta = (a[q, q] - a[p, p]) / (2.0 * a[p, q]);
					double t = Math.Sign(theta == 0.0 ? 1.0 : theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1.0));
					double c = 1.0 / Math.Sqrt(t * t + 1.0), s = t * c;
					for (int k = 0; k < 3; k++)
					{
						double akp = a[k, p], akq = a[k, q];
						a[k, p] = c * akp - s * akq;
						a[k, q] = s * akp + c * akq;
					}
					for (int k = 0; k < 3; k++)
					{
						double apk = a[p, k], aqk = a[q, k];
						a[p, k] = c * apk - s * aqk;
						a[q, k] = s * apk + c * aqk;
					}
					for (int k = 0; k < 3; k++)
					{
						double vkp = v[k, p], vkq = v[k, q];
						v[k, p] = c * vkp - s * vkq;
						v[k, q] = s * vkp + c * vkq;
					}
				}
			}
		}
		int smallest = 0;
		for (int i = 1; i < 3; i++)
			if (a[i, i] < a[smallest, smallest])
				smallest = i;
		double[] n = { v[0, smallest], v[1, smallest], v[2, smallest] };
		double length = Math.Sqrt(n[0] * n[0] + n[1] * n[1] + n[2] * n[2]);
		return new[] { n[0] / length, n[1] / length, n[2] / length };
	}
}
