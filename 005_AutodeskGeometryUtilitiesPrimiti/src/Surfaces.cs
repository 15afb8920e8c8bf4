/*
 * Analytic and B-spline surface shapes, each a Surface holding its defining parameters as settable
 * properties. The analytic shapes back their point and vector properties with fields that start as
 * fresh origin and axis instances, and their setters swap null for those same defaults, so these
 * getters never hand back null. Each Equals joins Surface's own comparison with an exact
 * field-by-field match, and each GetHashCode folds fields into Surface's hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI
{
	/// <summary>
	/// B-spline surface: degrees and knots in U and V, control points row by row and optional
	/// weights.
	/// </summary>
	public class BSurface : Surface
	{
		public int UDegree { get; set; }
		public int VDegree { get; set; }
		/// <summary>
		/// Lists start empty rather than null, and Equals reads them directly with SequenceEqual.
		/// </summary>
		public List<double> UKnots { get; set; } = new List<double>();
		public List<double> VKnots { get; set; } = new List<double>();
		/// <summary>
		/// Control points sit row by row in one flat list; SequenceEqual compares them pairwise
		/// with Point3d.Equals, so their order matters.
		/// </summary>
		public List<Point3d> ControlPoints { get; set; } = new List<Point3d>();
		public List<double> Weights { get; set; } = new List<double>();
		public bool UserURange { get; set; }
		public bool UserVRange { get; set; }

		/// <summary>
		/// Reads URange from Surface; true only when its Type is Complete.
		/// </summary>
		public bool IsDefaultURange { get { return URange.Type == ParamRange.RangeType.Complete; } }
		public bool IsDefaultVRange { get { return VRange.Type == ParamRange.RangeType.Complete; } }

		public override bool Equals(object obj)
		{
			// Two surfaces match only when the knot, control point and weight lists have the same
			// lengths and exactly equal elements in the same order, besides equal degrees and
			// range flags.
			return base.Equals(obj) && obj is BSurface other &&
				UDegree == other.UDegree && VDegree == other.VDegree &&
				UKnots.SequenceEqual(other.UKnots) && VKnots.SequenceEqual(other.VKnots) &&
				ControlPoints.SequenceEqual(other.ControlPoints) && Weights.SequenceEqual(other.Weights) &&
				UserURange == other.UserURange && UserVRange == other.UserVRange;
		}

		/// <summary>
		/// Hashes only the degrees and the control point count, not list contents, so equal
		/// surfaces still hash alike while different surfaces with the same counts share a hash.
		/// </summary>
		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), UDegree, VDegree, ControlPoints.Count); }
	}

	/// <summary>
	/// Plane through an origin with a normal and the direction of its U axis.
	/// </summary>
	public class Plane : Surface
	{
		/// <summary>
		/// Point3d.Origin and the axis properties build a new instance on each read, so every plane
		/// owns its own defaults and editing one plane's vectors leaves other planes untouched.
		/// </summary>
		Point3d _origin = Point3d.Origin;
		Vector3d _normal = Vector3d.ZAxis;
		Vector3d _uAxis = Vector3d.XAxis;

		public Plane() { }

		/// <summary>
		/// Assigns through the properties, so a null argument falls back to the origin, the Z axis
		/// or the X axis.
		/// </summary>
		public Plane(Point3d origin, Vector3d normal, Vector3d uAxis)
		{
			Origin = origin;
			Normal = normal;
			UAxis = uAxis;
		}

		/// <summary>
		/// The setters keep the caller's instance itself, so later edits to that point or vector
		/// also change this plane.
		/// </summary>
		public Point3d Origin { get { return _origin; } set { _origin = value ?? Point3d.Origin; } }
		public Vector3d Normal { get { return _normal; } set { _normal = value ?? Vector3d.ZAxis; } }
		public Vector3d UAxis { get { return _uAxis; } set { _uAxis = value ?? Vector3d.XAxis; } }

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is Plane other &&
				Origin.Equals(other.Origin) && Normal.Equals(other.Normal) && UAxis.Equals(other.UAxis);
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), Origin, Normal, UAxis); }
	}

	/// <summary>
	/// Cone given by a center, an axis, a radius vector at the center, the half angle and a scale.
	/// </summary>
	public class Cone : Surface
	{
		Point3d _center = Point3d.Origin;
		Vector3d _axis = Vector3d.ZAxis;
		Vector3d _radius = Vector3d.XAxis;

		public Cone() { }

		/// <summary>
		/// Arguments go center, axis, radius; Sphere's constructor takes radius before axis, so
		/// check the order when switching between shapes.
		/// </summary>
		public Cone(Point3d center, Vector3d axis, Vector3d radius, double angle, double genCoordScale)
		{
			Center = center;
			Axis = axis;
			Radius = radius;
			Angle = angle;
			GenCoordScale = genCoordScale;
		}

		public Point3d Center { get { return _center; } set { _center = value ?? Point3d.Origin; } }
		public Vector3d Axis { get { return _axis; } set { _axis = value ?? Vector3d.ZAxis; } }
		public Vector3d Radius { get { return _radius; } set { _radius = value ?? Vector3d.XAxis; } }
		public double Angle { get; set; }
		/// <summary>
		/// Stays 1.0 when the parameterless constructor is used, while Angle starts at 0.
		/// </summary>
		public double GenCoordScale { get; set; } = 1.0;

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is Cone other &&
				Center.Equals(other.Center) && Axis.Equals(other.Axis) && Radius.Equals(other.Radius) &&
				Angle == other.Angle && GenCoordScale == other.GenCoordScale;
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), Center, Axis, Radius, Angle, GenCoordScale); }
	}

	/// <summary>
	/// Cylinder given by a center, an axis, a radius vector and a scale.
	/// </summary>
	public class Cylinder : Surface
	{
		Point3d _center = Point3d.Origin;
		Vector3d _axis = Vector3d.ZAxis;
		Vector3d _radius = Vector3d.XAxis;

		public Cylinder() { }

		public Cylinder(Point3d center, Vector3d axis, Vector3d radius, double genCoordScale)
		{
			Center = center;
			Axis = axis;
			Radius = radius;
			GenCoordScale = genCoordScale;
		}

		public Point3d Center { get { return _center; } set { _center = value ?? Point3d.Origin; } }
		public Vector3d Axis { get { return _axis; } set { _axis = value ?? Vector3d.ZAxis; } }
		public Vector3d Radius { get { return _radius; } set { _radius = value ?? Vector3d.XAxis; } }
		/// <summary>
		/// Starts at 1.0, as on Cone, unless the constructor sets it.
		/// </summary>
		public double GenCoordScale { get; set; } = 1.0;

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is Cylinder other &&
				Center.Equals(other.Center) && Axis.Equals(other.Axis) && Radius.Equals(other.Radius) &&
				GenCoordScale == other.GenCoordScale;
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), Center, Axis, Radius, GenCoordScale); }
	}

	/// <summary>
	/// Sphere given by a center, a radius vector whose length is the radius, and its pole axis.
	/// </summary>
	public class Sphere : Surface
	{
		Point3d _center = Point3d.Origin;
		Vector3d _radius = Vector3d.XAxis;
		Vector3d _axis = Vector3d.ZAxis;

		public Sphere() { }

		/// <summary>
		/// Radius comes before Axis here, unlike the Cone and Cylinder constructors.
		/// </summary>
		public Sphere(Point3d center, Vector3d radius, Vector3d axis)
		{
			Center = center;
			Radius = radius;
			Axis = axis;
		}

		public Point3d Center { get { return _center; } set { _center = value ?? Point3d.Origin; } }
		public Vector3d Radius { get { return _radius; } set { _radius = value ?? Vector3d.XAxis; } }
		public Vector3d Axis { get { return _axis; } set { _axis = value ?? Vector3d.ZAxis; } }

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is Sphere other &&
				Center.Equals(other.Center) && Radius.Equals(other.Radius) && Axis.Equals(other.Axis);
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), Center, Radius, Axis); }
	}

	/// <summary>
	/// Torus given by a center, an axis, major and minor radii, the direction where U starts, and
	/// whether it is the lemon-shaped part of a self-intersecting torus.
	/// </summary>
	public class Torus : Surface
	{
		Point3d _center = Point3d.Origin;
		Vector3d _axis = Vector3d.ZAxis;
		Vector3d _coordAxis = Vector3d.XAxis;

		public Torus() { }

		/// <summary>
		/// The radii and the Lemon flag are stored as plain values; only Center, Axis and CoordAxis
		/// get null defaults.
		/// </summary>
		public Torus(Point3d center, Vector3d axis, double majorRadius, double minorRadius, Vector3d coordAxis, bool lemon)
		{
			Center = center;
			Axis = axis;
			MajorRadius = majorRadius;
			MinorRadius = minorRadius;
			CoordAxis = coordAxis;
			Lemon = lemon;
		}

		public Point3d Center { get { return _center; } set { _center = value ?? Point3d.Origin; } }
		public Vector3d Axis { get { return _axis; } set { _axis = value ?? Vector3d.ZAxis; } }
		public double MajorRadius { get; set; }
		public double MinorRadius { get; set; }
		public Vector3d CoordAxis { get { return _coordAxis; } set { _coordAxis = value ?? Vector3d.XAxis; } }
		public bool Lemon { get; set; }

		public override bool Equals(object obj)
		{
			// Radii compare with exact ==, so a torus rebuilt from rounded values is unequal to
			// the one it came from.
			return base.Equals(obj) && obj is Torus other &&
				Center.Equals(other.Center) && Axis.Equals(other.Axis) && CoordAxis.Equals(other.CoordAxis) &&
				MajorRadius == other.MajorRadius && MinorRadius == other.MinorRadius && Lemon == other.Lemon;
		}

		/// <summary>
		/// HashCode.Combine takes at most eight values; this call already passes seven.
		/// </summary>
		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), Center, Axis, MajorRadius, MinorRadius, CoordAxis, Lemon); }
	}
}
