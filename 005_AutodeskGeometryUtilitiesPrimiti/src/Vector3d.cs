using System;

namespace Autodesk.GeometryUtilities.PrimitivesAPI
{
	/// <summary>
	/// Direction and length in 3D space; `*` between two vectors is the cross product.
	/// </summary>
	public class Vector3d : Base
	{
		public Vector3d() { }

		public Vector3d(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }

		/// <summary>
		/// The axes are new vectors on every read, so unitizing or editing one changes no other
		/// value.
		/// </summary>
		public static Vector3d XAxis { get { return new Vector3d(1.0, 0.0, 0.0); } }
		public static Vector3d ZAxis { get { return new Vector3d(0.0, 0.0, 1.0); } }

		public double Magnitude { get { return System.Math.Sqrt(X * X + Y * Y + Z * Z); } }

		/// <summary>
		/// A new vector of length one in the same direction; a zero vector gives a zero copy.
		/// </summary>
		public Vector3d Unit
		{
			get
			{
				var unit = new Vector3d(X, Y, Z);
				unit.Unitize();
				return unit;
			}
		}

		/// <summary>
		/// Scales this vector in place to length one; a zero vector is left as it is.
		/// </summary>
		public void Unitize()
		{
			var length = Magnitude;
			if (length > 0.0)
			{
				X /= length;
				Y /= length;
				Z /= length;
			}
		}

		public bool IsUnit { get { return Tolerance.AreEssentiallyEqual(Magnitude, 1.0, 1e-11); } }

		public bool IsNull(double tolerance) { return Magnitude <= tolerance; }

		/// <summary>
		/// True when the component of this vector along the direction of the other is within the
		/// tolerance, so the test scales with this vector's length only.
		/// </summary>
		public bool IsOrthogonalTo(Vector3d other, double tolerance)
		{
			var otherLength = other.Magnitude;
			return otherLength > 0.0 && System.Math.Abs(DotProduct(other)) <= tolerance * otherLength;
		}

		public bool IsValid { get { return double.IsFinite(X) && double.IsFinite(Y) && double.IsFinite(Z); } }

		public double DotProduct(Vector3d other) { return X * other.X + Y * other.Y + Z * other.Z; }

		public static Vector3d operator *(Vector3d v, double s) { return new Vector3d(v.X * s, v.Y * s, v.Z * s); }
		public static Vector3d operator *(double s, Vector3d v) { return v * s; }

		/// <summary>
		/// Cross product.
		/// </summary>
		public static Vector3d operator *(Vector3d a, Vector3d b)
		{
			return new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		public static Vector3d operator +(Vector3d a, Vector3d b) { return new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
		public static Vector3d operator -(Vector3d a, Vector3d b) { return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
		public static Vector3d operator -(Vector3d v) { return new Vector3d(-v.X, -v.Y, -v.Z); }

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is Vector3d other && X == other.X && Y == other.Y && Z == other.Z;
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), X, Y, Z); }

		public override string ToString() { return $"({X}, {Y}, {Z})"; }
	}
}
