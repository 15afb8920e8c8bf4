/*
 * Mutable value holders for 3D and 2D positions and 2D directions, all deriving from Base. Point3d
 * pairs with Vector3d through its operators: adding or subtracting a vector moves a point, and
 * subtracting two points gives the vector between them. Equality in every type first defers to
 * Base.Equals and then compares each coordinate exactly, and hash codes fold Base's hash in the
 * same way.
 */
using System;

namespace Autodesk.GeometryUtilities.PrimitivesAPI
{
	/// <summary>
	/// Position in 3D space.
	/// </summary>
	public class Point3d : Base
	{
		/// <summary>
		/// Leaves every coordinate at 0, which is the point Origin returns.
		/// </summary>
		public Point3d() { }

		public Point3d(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }

		/// <summary>
		/// A new point at the origin on every read, so changing it changes no other value.
		/// </summary>
		public static Point3d Origin { get { return new Point3d(); } }

		/// <summary>
		/// False when any coordinate is NaN or positive or negative infinity.
		/// </summary>
		public bool IsValid { get { return double.IsFinite(X) && double.IsFinite(Y) && double.IsFinite(Z); } }

		public static Point3d operator +(Point3d p, Vector3d v) { return new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z); }
		public static Point3d operator -(Point3d p, Vector3d v) { return new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z); }
		/// <summary>
		/// The result points from b to a: (3, 4, 5) - (1, 1, 1) gives the vector (2, 3, 4).
		/// </summary>
		public static Vector3d operator -(Point3d a, Point3d b) { return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }

		public override bool Equals(object obj)
		{
			// Coordinates compare with exact ==, so values that differ only by rounding, such as
			// 0.1 + 0.2 against 0.3, are unequal, and a NaN coordinate makes a point unequal even
			// to itself.
			return base.Equals(obj) && obj is Point3d other && X == other.X && Y == other.Y && Z == other.Z;
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), X, Y, Z); }

		public override string ToString() { return $"({X}, {Y}, {Z})"; }
	}

	/// <summary>
	/// Position in 2D space.
	/// </summary>
	public class Point2d : Base
	{
		public Point2d() { }

		public Point2d(double x, double y)
		{
			X = x;
			Y = y;
		}

		public double X { get; set; }
		public double Y { get; set; }

		public bool IsValid { get { return double.IsFinite(X) && double.IsFinite(Y); } }

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is Point2d other && X == other.X && Y == other.Y;
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), X, Y); }
	}

	/// <summary>
	/// Direction in 2D space.
	/// </summary>
	public class Vector2d : Base
	{
		public Vector2d() { }

		public Vector2d(double x, double y)
		{
			X = x;
			Y = y;
		}

		public double X { get; set; }
		public double Y { get; set; }

		public bool IsValid { get { return double.IsFinite(X) && double.IsFinite(Y); } }

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is Vector2d other && X == other.X && Y == other.Y;
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), X, Y); }
	}
}
