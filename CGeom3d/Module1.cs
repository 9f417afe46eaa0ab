/*
 * CGeom3d's own helpers for vector angles, powers and 3×3 systems (not FW_GPU_NET's Module1).
 */
using System;

public static class Module1
{
	/// <summary>Cosine of the angle between a and b.</summary>
	public static double cos(TVec3d a, TVec3d b)
	{
		return a.imul(b) / Math.Sqrt(a.Value2() * b.Value2());
	}

	/// <summary>Sine of the angle between a and b, never negative.</summary>
	public static double sin(TVec3d a, TVec3d b)
	{
		TVec3d cross = null;
		a.amul(ref cross, b);
		return Math.Sqrt(cross.Value2() / (a.Value2() * b.Value2()));
	}

	/// <summary>x to the power n.</summary>
	public static double Pow(double x, int n)
	{
		return Math.Pow(x, n);
	}

	public static double det(TVec3d m_x, TVec3d m_y, TVec3d m_z)
	{
		return TVec3d.det(m_x, m_y, m_z);
	}

	public static void Cramer(ref TVec3d result, TVec3d v0, TVec3d v1, TVec3d v2, TVec3d t)
	{
		TVec3d.Cramer(ref result, v0, v1, v2, t);
	}
}
