/*
 * Holds a 3D vector of doubles in public fields and does its arithmetic through instance methods
 * that write the result into a ref parameter. The plain operations (addition, subtraction,
 * multiply, division) leave this unchanged and return a new vector. The Assignment variants and
 * op_Assign change this first and then return an independent copy. Normalize, the dot and cross
 * products, the determinant and Cramer are built from these.
 */
using System;

[Serializable]
public class TVec3d {
	public double x;
	public double y;
	public double z;
	
	/// <summary>
	/// Compares components exactly, so values that differ only by rounding count as unequal.
	/// </summary>
	public bool op_Equality(TVec3d b)
	{
		return (x==b.x && y==b.y && z==b.z);
	}

	public bool op_Inequality(TVec3d b)
	{
		return !(x==b.x && y==b.y && z==b.z);
	}

	/// <summary>
	/// Copies b into this, then gives a a new vector copied from this, so later changes to a don't
	/// affect this.
	/// </summary>
	public void op_Assign(ref TVec3d @a, TVec3d b) 
	{
		x = b.x;
		y = b.y;
		z = b.z;
		@a = new TVec3d(this);
	}

	/// <summary>
	/// The ref parameters are only read; their doubles are copied into the fields, so no aliasing
	/// remains.
	/// </summary>
	public TVec3d(ref double xt, ref double yt, ref double zt) 
	{
		x = xt;
		y = yt;
		z = zt;
	}

	public TVec3d(TVec3d b) 
	{
		x = b.x;
		y = b.y;
		z = b.z;
	}
	public TVec3d() 
	{
		x = 0;
		y = 0;
		z = 0;
	}

	public double Value2()
	{
		double temp=0;
		temp += this.x*this.x;
		temp += this.y*this.y;
		temp += this.z*this.z;
		return temp;
	}

	public double Value()
	{
		double value2=0;
		value2 += this.x*this.x;
		value2 += this.y*this.y;
		value2 += this.z*this.z;
		return System.Math.Sqrt(value2);
	}

	public int IsZero() 
	{
		return(x==0 && y==0 && z==0)?1:0;
	}

	/// <summary>
	/// Scales this in place, because op_DivisionAssignment changes this; the copy it returns
	/// through a is discarded. For (3,0,4) the length is 5 and the result is (0.6,0,0.8). A zero
	/// vector is left unchanged and gives false.
	/// </summary>
	public bool Normalize() 
	{
		double value=System.Math.Sqrt(Value2());
		if (value==0)
			return false;
		TVec3d a=new TVec3d();
		op_DivisionAssignment(ref a, ref value);
		return true;
	}





	public void op_Addition(ref TVec3d @a, TVec3d b) 
	{
		double tx = x + b.x;
		double ty = y + b.y;
		double tz = z + b.z;
		@a= new TVec3d(ref tx, ref ty, ref tz);
	}

	public void op_Subtraction(ref TVec3d @a, TVec3d b) {
		double tx = x - b.x;
		double ty = y - b.y;
		double tz = z - b.z;
		@a= new TVec3d(ref tx, ref ty, ref tz);
	}

	public void op_AdditionAssignment(ref TVec3d @a, TVec3d b) 
	{
		x += b.x;
		y += b.y;
		z += b.z;
		@a= new TVec3d(ref x, ref y, ref z);
	}

	public void op_SubtractionAssignment(ref TVec3d @a, TVec3d b) 
	{
		x -= b.x;
		y -= b.y;
		z -= b.z;
		@a= new TVec3d(ref x, ref y, ref z);
	}


	public void op_Division(ref TVec3d @a, ref double b) 
	{
		double div = b;
		double tx = x / div;
		double ty = y / div;
		double tz = z / div;
		@a= new TVec3d(ref tx, ref ty, ref tz);
	}
	
	public void op_Multiply(ref TVec3d @a, ref double b) 
	{
		double mul = b;
		double tx = x * mul;
		double ty = y * mul;
		double tz = z * mul;
		@a= new TVec3d(ref tx, ref ty, ref tz);
	}

	public void op_DivisionAssignment(ref TVec3d @a, ref double b)
	{
		x /= b;
		y /= b;
		z /= b;
		@a= new TVec3d(ref x, ref y, ref z);
	}

	/// <summary>
	/// Divides component by component; for doubles a zero in b gives infinite or NaN components
	/// rather than an exception.
	/// </summary>
	public void op_DivisionAssignment(ref TVec3d @a, TVec3d b)
	{
		x /= b.x;
		y /= b.y;
		z /= b.z;
		@a= new TVec3d(ref x, ref y, ref z);
	}

	public void op_MultiplicationAssignment(ref TVec3d @a, TVec3d b)
	{
		x *= b.x;
		y *= b.y;
		z *= b.z;
		@a= new TVec3d(ref x, ref y, ref z);
	}


	/// <summary>
	/// Dot product: (1,2,3)·(4,5,6) = 4+10+18 = 32.
	/// </summary>
	public double imul(TVec3d b) 
	{
		return (x * b.x + y * b.y + z * b.z);
	}

	/// <summary>
	/// Cross product this × b: (1,0,0)×(0,1,0) gives dx=0, dy=0, dz=1.
	/// </summary>
	public void amul(ref TVec3d @a, TVec3d b) 
	{
		double dx, dy, dz;
		dx =   y * b.z - z * b.y;
		dy = - x * b.z + z * b.x;
		dz =   x * b.y - y * b.x;
		@a = new TVec3d(ref dx, ref dy, ref dz);
	}

	/// <summary>
	/// Expands along the first row, taking the three vectors as the rows of the matrix.
	/// </summary>
	static public double det(TVec3d m_x, TVec3d m_y, TVec3d m_z) 
	{
		return m_x.x*(m_y.y*m_z.z-m_y.z*m_z.y)-m_x.y*(m_y.x*m_z.z-m_y.z*m_z.x)+m_x.z*(m_y.x*m_z.y-m_y.y*m_z.x);
	}


	/// <summary>
	/// Finds x, y, z with x*v0 + y*v1 + z*v2 = t by replacing each vector with t in turn; a zero
	/// determinant gives infinite or NaN components.
	/// </summary>
	static public void Cramer(ref TVec3d @a, TVec3d v0, TVec3d v1, TVec3d v2, TVec3d t) 
	{
		TVec3d @out = new TVec3d();
		double d = det(v0, v1, v2);
		@out.x = det(t, v1, v2)/d;
		@out.y = det(v0, t, v2)/d;
		@out.z = det(v0, v1, t)/d;
		@a = new TVec3d(@out);
	}
};
