using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI
{
	/// <summary>
	/// Circle or arc given by a center, a normal and a radius vector whose length is the radius.
	/// </summary>
	public class Circle : Curve
	{
		Point3d _center = Point3d.Origin;
		Vector3d _normal = Vector3d.ZAxis;
		Vector3d _radius = Vector3d.XAxis;

		public Circle() { }

		public Circle(Point3d center, Vector3d normal, Vector3d radius)
		{
			Center = center;
			Normal = normal;
			Radius = radius;
		}

		public Point3d Center { get { return _center; } set { _center = value ?? Point3d.Origin; } }
		public Vector3d Normal { get { return _normal; } set { _normal = value ?? Vector3d.ZAxis; } }
		public Vector3d Radius { get { return _radius; } set { _radius = value ?? Vector3d.XAxis; } }

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is Circle other &&
				Center.Equals(other.Center) && Normal.Equals(other.Normal) && Radius.Equals(other.Radius);
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), Center, Normal, Radius); }
	}

	/// <summary>
	/// Ellipse given by a center, a normal, a major radius vector and the minor-to-major ratio.
	/// </summary>
	public class Ellipse : Curve
	{
		Point3d _center = Point3d.Origin;
		Vector3d _normal = Vector3d.ZAxis;
		Vector3d _majorRadius = Vector3d.XAxis;

		public Ellipse() { }

		public Ellipse(Point3d center, Vector3d normal, Vector3d majorRadius, double radiusRatio)
		{
			Center = center;
			Normal = normal;
			MajorRadius = majorRadius;
			RadiusRatio = radiusRatio;
		}

		public Point3d Center { get { return _center; } set { _center = value ?? Point3d.Origin; } }
		public Vector3d Normal { get { return _normal; } set { _normal = value ?? Vector3d.ZAxis; } }
		public Vector3d MajorRadius { get { return _majorRadius; } set { _majorRadius = value ?? Vector3d.XAxis; } }
		public double RadiusRatio { get; set; } = 1.0;

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is Ellipse other &&
				Center.Equals(other.Center) && Normal.Equals(other.Normal) &&
				MajorRadius.Equals(other.MajorRadius) && RadiusRatio == other.RadiusRatio;
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), Center, Normal, MajorRadius, RadiusRatio); }
	}

	/// <summary>
	/// B-spline curve: degree, knots, control points and optional weights (empty when
	/// non-rational).
	/// </summary>
	public class BCurve : Curve
	{
		public int Degree { get; set; }
		public List<double> Knots { get; set; } = new List<double>();
		public List<Point3d> ControlPoints { get; set; } = new List<Point3d>();
		public List<double> Weights { get; set; } = new List<double>();

		/// <summary>
		/// True when the range was chosen by the user rather than left at its default.
		/// </summary>
		public bool UserRange { get; set; }

		/// <summary>
		/// The default range is the complete one, which spans the whole knot vector.
		/// </summary>
		public bool IsDefaultRange { get { return Range.Type == ParamRange.RangeType.Complete; } }

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is BCurve other && Degree == other.Degree &&
				Knots.SequenceEqual(other.Knots) && ControlPoints.SequenceEqual(other.ControlPoints) &&
				Weights.SequenceEqual(other.Weights) && UserRange == other.UserRange;
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), Degree, Knots.Count, ControlPoints.Count); }
	}

	/// <summary>
	/// Chain of curves.
	/// </summary>
	public class CompositeCurve : Curve
	{
		public List<Curve> Curves { get; set; } = new List<Curve>();

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is CompositeCurve other && Curves.SequenceEqual(other.Curves);
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), Curves.Count); }
	}

	/// <summary>
	/// Straight segments through a list of points, closed back to the first point when Closed.
	/// </summary>
	public class Polyline : Curve
	{
		public List<Point3d> Points { get; set; } = new List<Point3d>();
		public bool Closed { get; set; }

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is Polyline other && Closed == other.Closed && Points.SequenceEqual(other.Points);
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), Closed, Points.Count); }
	}

	/// <summary>
	/// Single point as a geometry.
	/// </summary>
	public class Point : Geometry
	{
		Point3d _position = Point3d.Origin;

		public Point() { }

		public Point(double x, double y, double z)
		{
			Position = new Point3d(x, y, z);
		}

		public Point(Point3d position)
		{
			Position = position;
		}

		public Point3d Position { get { return _position; } set { _position = value ?? Point3d.Origin; } }

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is Point other && Position.Equals(other.Position);
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), Position); }
	}
}
