/*
 * Rounds and compares scalars, complex numbers, MathNet vectors and matrices, and OpenTK vectors
 * within a tolerance. Every rounding overload breaks its input into components and passes each one
 * to Round(double, precision). The overloads without a precision argument read
 * Settings.Default.RoundingPrecision. Equality is a closeness test: doubles match when their
 * absolute difference is at most the tolerance, complex scalars by the magnitude of their
 * difference, and vectors and matrices element by element, stopping at the first mismatch. Generic
 * overloads for IApproximatelyComparable types pass the work to the type's own Round and
 * EqualsApprox.
 */
using System;
using MathNet.Numerics.LinearAlgebra;
using OpenTK;
using ZalmeVan.Geometry.Properties;
using Complex = System.Numerics.Complex;

namespace ZalmeVan.Geometry
{
	/// <summary>
	/// Stateless static helpers; the only outside input is Settings.Default.RoundingPrecision,
	/// which is used whenever no precision is passed.
	/// </summary>
	public static class Approximately
	{
	    public static Complex Round(Complex v)
	    {
	        // Real and imaginary parts are rounded independently, each with the default tolerance.
	        return new Complex(Round(v.Real), Round(v.Imaginary));
	    }

	    public static Complex Round(Complex v, double precision)
	    {
	        return new Complex(Round(v.Real, precision), Round(v.Imaginary, precision));
	    }

        public static double Round(double v)
	    {
    	    // The tolerance is read from Settings.Default on every call rather than cached.
    	    return Round(v, Settings.Default.RoundingPrecision);
	    }

	    public static double Round(double v, double precision)
	    {
	        // vn is v counted in whole precision steps; for example, v = 0.123 with precision 0.01
	        // gives 12.
	        double vn = Math.Round(v/precision);

	        int exp = (int)Math.Round((vn == 0 ? 0 : Math.Log10(Math.Abs(vn)))/2);
	        double ex = Math.Pow(10, exp);

	        double r = Math.Round (v/precision/ex)*ex;
	        if (vn == r)
	            return vn * precision;
	        else
	            return v;
	    }


        public static RMO Round<RMO>(RMO o) where RMO : IApproximatelyComparable<RMO>
        {
            // The generic overloads only forward to the type's own Round and EqualsApprox, so each
            // implementing type decides what the tolerance means.
            return o.Round();
        }

        public static RMO Round<RMO>(RMO o, double precision) where RMO : IApproximatelyComparable<RMO>
        {
            return o.Round(precision);
        }

	    public static bool Equal<RMO>(RMO a, RMO b) where RMO : IApproximatelyComparable<RMO>
	    {
	        return a.EqualsApprox(b);
	    }

	    public static bool Equal<RMO>(RMO a, RMO b, double precision) where RMO : IApproximatelyComparable<RMO>
	    {
	        return a.EqualsApprox(b, precision);
	    }

	    public static bool Equal(double a, double b)
	    {
	        // The bound is inclusive: a difference exactly equal to the tolerance still counts as
	        // equal.
	        return Math.Abs(a - b) <= Settings.Default.RoundingPrecision;
	    }

	    public static bool Equal(double a, double b, double precision)
	    {
	        return Math.Abs(a - b) <= precision;
	    }

	    public static bool Equal(Complex a, Complex b)
	    {
	        // Compares the distance between the two points in the complex plane, so a difference
	        // of (0.6p, 0.8p) has magnitude p and passes, while (p, p) has magnitude about 1.41p
	        // and fails.
	        return (a - b).Magnitude <= Settings.Default.RoundingPrecision;
	    }

	    public static bool Equal(Complex a, Complex b, double precision)
	    {
	        return (a - b).Magnitude <= precision;
	    }

        public static RMO Round<RMO>(Vector<double> o) where RMO : Vector<double>, new()
        {
            // The result comes from RMO's parameterless constructor, so its length is whatever
            // that type defines, and it must be at least o.Count for the writes below.
            RMO result = new RMO();
            for (int i = 0; i < o.Count; i++)
            {
                result[i] = Round(o[i]);
            }
            return result;
        }

        public static RMO Round<RMO>(Vector<Complex> o) where RMO : Vector<Complex>, new()
        {
            RMO result = new RMO();
            for (int i = 0; i < o.Count; i++)
            {
                result[i] = Round(o[i]);
            }
            return result;
        }

        public static RMO Round<RMO>(Matrix<double> o) where RMO : Matrix<double>, new()
        {
            // Same construction rule as the vector overloads: RMO's default size must cover all of
            // o's rows and columns.
            RMO result = new RMO();
            for (int i = 0; i < o.RowCount; i++)
            {
                for (int j = 0; j < o.ColumnCount; j++)
                {
                    result[i,j] = Round(o[i,j]);
                }
            }
            return result;
        }

        public static RMO Round<RMO>(Matrix<Complex> o) where RMO : Matrix<Complex>, new()
        {
            RMO result = new RMO();
            for (int i = 0; i < o.RowCount; i++)
            {
                for (int j = 0; j < o.ColumnCount; j++)
                {
                    result[i,j] = Round(o[i,j]);
                }
            }
            return result;
        }

        public static bool Equal(Vector<double> a, Vector<double> b)
        {
            double precision = Settings.Default.RoundingPrecision;
            // Only a's length drives the loop; b must have at least a.Count entries, and any
            // entries of b beyond that are never compared.
            for (int i = 0; i < a.Count; i++)
            {
                if (Math.Abs(a[i] - b[i]) > precision)
                    return false;
            }
            return true;
        }

        public static bool Equal(Vector<Complex> a, Vector<Complex> b)
        {
            double precision = Settings.Default.RoundingPrecision;
            // Real and imaginary parts are tested separately, so a difference of (p, p) passes
            // here although the scalar Complex overload rejects it by magnitude.
            for (int i = 0; i < a.Count; i++)
            {
                if (Math.Abs(a[i].Real - b[i].Real) > precision)
                    return false;
                if (Math.Abs(a[i].Imaginary - b[i].Imaginary) > precision)
                    return false;
            }
            return true;
        }

        public static bool Equal(Matrix<double> a, Matrix<double> b)
        {
            double precision = Settings.Default.RoundingPrecision;
            // The bounds come from a alone; b must be at least as large in both dimensions.
            for (int i = 0; i < a.RowCount; i++)
            {
                for (int j = 0; j < a.ColumnCount; j++)
                {
                    if (Math.Abs(a[i,j] - b[i,j]) > precision)
                        return false;
                }
            }
            return true;
        }

        public static bool Equal(Matrix<Complex> a, Matrix<Complex> b)
        {
            double precision = Settings.Default.RoundingPrecision;
            for (int i = 0; i < a.RowCount; i++)
            {
                for (int j = 0; j < a.ColumnCount; j++)
                {
                    if (Math.Abs(a[i,j].Real - b[i,j].Real) > precision)
                        return false;
                    if (Math.Abs(a[i,j].Imaginary - b[i,j].Imaginary) > precision)
                        return false;
                }
            }
            return true;
        }

	    public static Vector3d Round(Vector3d o)
	    {
	        return new Vector3d(Round(o.X), Round(o.Y), Round(o.Z));
	    }

        public static Vector3d Round(Vector3d o, double precision)
        {
            return new Vector3d(Round(o.X, precision), Round(o.Y, precision), Round(o.Z, precision));
        }

	    public static bool Equal(Vector3d a, Vector3d b)
	    {
	        // Short-circuits at the first axis outside the tolerance; each axis is tested on its
	        // own, not by Euclidean distance.
	        return Equal(a.X, b.X) && Equal(a.Y, b.Y) && Equal(a.Z, b.Z);
	    }

        public static bool Equal(Vector3d a, Vector3d b, double precision)
        {
            return Equal(a.X, b.X, precision) && Equal(a.Y, b.Y, precision) && Equal(a.Z, b.Z, precision);
        }

        public static Vector2d Round(Vector2d o)
        {
            return new Vector2d(Round(o.X), Round(o.Y));
        }

        public static Vector2d Round(Vector2d o, double precision)
        {
            return new Vector2d(Round(o.X, precision), Round(o.Y, precision));
        }

        public static bool Equal(Vector2d a, Vector2d b)
        {
            return Equal(a.X, b.X) && Equal(a.Y, b.Y);
        }

        public static bool Equal(Vector2d a, Vector2d b, double precision)
        {
            return Equal(a.X, b.X, precision) && Equal(a.Y, b.Y, precision);
        }

	}
}
