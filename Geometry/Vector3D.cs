namespace ZalmeVan.Geometry
{
    /// <summary>A 3D vector of CGeom3d's geometry, with X, Y and Z over its x, y and z.</summary>
    public class Vector3D : CGeom3d.Vec_3d
    {
        public Vector3D()
        {
        }

        public Vector3D(double x, double y, double z) : base(x, y, z)
        {
        }

        public double X { get => x; set => x = value; }
        public double Y { get => y; set => y = value; }
        public double Z { get => z; set => z = value; }
    }
}
