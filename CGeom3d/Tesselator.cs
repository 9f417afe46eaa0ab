/*
 * Splits a planar polygon (outer loop first, then its holes) into triangles, working in the plane's
 * own 2D axes and handing the triangulation on to Poly2Tri.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Poly2Tri;

/// <summary>An 8-byte matrix cell, as CGeom3d.ComputeKMatrix writes it.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct KMatrixCell
{
}

namespace Tess
{
	public static class COpenGLTesselator
	{
		public static void Tesselate(CGeom3d.Vec_3d[][] loops, ref CGeom3d.Triangle[] triangles)
		{
			CGeom3d.Vec_3d origin = new CGeom3d.Vec_3d();
			CGeom3d.Vec_3d normal = new CGeom3d.Vec_3d();
			CGeom3d.ComputePlane(loops, origin, normal);
			CGeom3d.Vec_3d axisX = new CGeom3d.Vec_3d();
			CGeom3d.Vekt_Rectangular(normal, axisX);
			axisX.Normalize();
			CGeom3d.Vec_3d axisY = normal.amul(axisX);
			axisY.Normalize();
			List<CGeom3d.Vec_3d> all = new List<CGeom3d.Vec_3d>();
			Polygon outer = null;
			foreach (CGeom3d.Vec_3d[] loop in loops)
			{
				List<PolygonPoint> points = new List<PolygonPoint>();
				foreach (CGeom3d.Vec_3d p in loop)
				{
					CGeom3d.Vec_3d d = p - origin;
					points.Add(new PolygonPoint(d.imul(axisX), d.imul(axisY), all.Count));
					all.Add(p);
				}
				Polygon polygon = new Polygon(points);
				if (outer == null)
					outer = polygon;
				else
					outer.AddHole(polygon);
			}
			if (outer == null)
			{
				triangles = new CGeom3d.Triangle[0];
				return;
			}
			P2T.Triangulate(outer);
			List<CGeom3d.Triangle> result = new List<CGeom3d.Triangle>();
			foreach (DelaunayTriangle t in outer.Triangles)
			{
				result.Add(new CGeom3d.Triangle(all[t.Points[0].Index], all[t.Points[1].Index], all[t.Points[2].Index]));
			}
			triangles = result.ToArray();
		}
	}
}
