/*
 * Provides static creation methods for the value types, curves and surfaces of the primitives API.
 * The point, vector, matrix and bounding box creators construct the object and then throw
 * ValidateGeometryException if its IsValid check fails. Circle and ellipse overloads that take
 * scalar radii reject zero radii and build the radius vector from a reference direction, and the
 * arc variants add a finite parameter range. The remaining creators pass their arguments straight
 * to constructors or initializers without calling Validate, so callers that need those checks must
 * call Validate themselves.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.GeometryUtilities.PrimitivesAPI
{
	public static class Factory
	{
		public static Point3d CreatePoint3d() 
		{
			var geometry = new Point3d();

			if (!geometry.IsValid)
			{
				throw new ValidateGeometryException("Point contains bad data.");
			}
			return geometry;
		}

		public static Point3d CreatePoint3d(double x, double y, double z) 
		{
			var geometry = new Point3d(x, y, z);

			if (!geometry.IsValid)
			{
				throw new ValidateGeometryException("Point contains bad data.");
			}
			return geometry;
		}

		public static Point2d CreatePoint2d()
		{
			var geometry = new Point2d();

			if (!geometry.IsValid)
			{
				throw new ValidateGeometryException("Point contains bad data.");
			}
			return geometry;
		}

		public static Point2d CreatePoint2d(double x, double y)
		{
			var geometry = new Point2d(x, y);

			if (!geometry.IsValid)
			{
				throw new ValidateGeometryException("Point contains bad data.");
			}
			return geometry;
		}

		public static Vector2d CreateVector2d()
		{
			var geometry = new Vector2d();

			if (!geometry.IsValid)
			{
				throw new ValidateGeometryException("Vector contains bad data.");
			}
			return geometry;
		}

		public static Vector2d CreateVector2d(double x, double y)
		{
			var geometry = new Vector2d(x, y);

			if (!geometry.IsValid)
			{
				throw new ValidateGeometryException("Vector contains bad data.");
			}
			return geometry;
		}

		public static Vector3d CreateVector3d() 
		{
			var geometry = new Vector3d();

			if (!geometry.IsValid)
			{
				throw new ValidateGeometryException("Vector contains bad data.");
			}
			return geometry;
		}

		public static Vector3d CreateVector3d(double x, double y, double z) 
		{
			var geometry = new Vector3d(x, y, z);

			if (!geometry.IsValid)
			{
				throw new ValidateGeometryException("Vector contains bad data.");
			}
			return geometry;
		}

		public static Matrix3d CreateMatrix3d()
		{
			var geometry = new Matrix3d();

			if (!geometry.IsValid)
			{
				throw new ValidateGeometryException("Matrix contains bad data.");
			}
			return geometry;
		}

		/// <summary>
		/// Only a 4 by 4 array is accepted; any other shape throws ArgumentException before any
		/// matrix is built.
		/// </summary>
		public static Matrix3d CreateMatrix3d(double[,] values)
		{
			var m = values.GetLength(0);
			var n = values.GetLength(1);

			if (m != 4 || n != 4)
			{
				throw new ArgumentException("Input values must be in the form of a double[4,4] array.");
			}

			var geometry = new Matrix3d();

			// Copies element by element, so values[i, j] is written to the matrix at index [i, j].
			for (var i = 0; i < 4; ++i)
			{
				for (var j = 0; j < 4; ++j)
				{
					geometry[i, j] = values[i, j];
				}
			}
			// Validity is checked only after all sixteen entries are copied, so a bad value
			// anywhere throws.
			if (!geometry.IsValid)
			{
				throw new ValidateGeometryException("Matrix contains bad data.");
			}
			return geometry;
		}

		public static BoundingBox3d CreateBoundingBox3d()
		{
			var geometry = new BoundingBox3d();

			if (!geometry.IsValid)
			{
				throw new ValidateGeometryException("Bounding box contains bad data.");
			}
			return geometry;
		}

		public static BoundingBox3d CreateBoundingBox3d(Point3d min, Point3d max)
		{
			var geometry = new BoundingBox3d(min, max);

			if (!geometry.IsValid)
			{
				throw new ValidateGeometryException("Bounding box contains bad data.");
			}
			return geometry;
		}

		public static Circle CreateCircle()
		{
			return new Circle();
		}

		/// <summary>
		/// Passes the vectors straight to the constructor; no zero-radius check is made.
		/// </summary>
		public static Circle CreateCircle(Point3d center, Vector3d normal, Vector3d radius)
		{
			return new Circle(center, normal, radius);
		}

		public static Circle CreateCircle(Point3d center, Vector3d normal, double radius, Vector3d referenceVector)
		{
			if (Tolerance.IsEssentiallyZero(radius, 1e-11))
			{
				throw new ValidateGeometryException("Radius cannot be zero.");
			}
			// The reference vector supplies only direction: radius 2 with reference (0,3,0) yields
			// radius vector (0,2,0).
			return new Circle(center, normal, referenceVector.Unit * radius);
		}

		public static Circle CreateArc(Point3d center, Vector3d normal, Vector3d radius, double startAngle, double endAngle)
		{
			var circle = new Circle(center, normal, radius);
			// The angles are stored as the Low and High ends of a Finite range, with no ordering
			// check between them.
			circle.Range = new ParamRange(ParamRange.RangeType.Finite, startAngle, endAngle);
			return circle;
		}

		public static Circle CreateArc(Point3d center, Vector3d normal, double radius, Vector3d referenceVector, double startAngle, double endAngle)
		{
			if (Tolerance.IsEssentiallyZero(radius, 1e-11))
			{
				throw new ValidateGeometryException("Radius cannot be zero.");
			}
			var circle = new Circle(center, normal, referenceVector.Unit * radius);
			circle.Range = new ParamRange(ParamRange.RangeType.Finite, startAngle, endAngle);
			return circle;
		}

		public static Ellipse CreateEllipse(Point3d center, Vector3d normal, Vector3d majorRadius, double radiusRatio)
		{
			return new Ellipse(center, normal, majorRadius, radiusRatio);
		}

		public static Ellipse CreateEllipse(Point3d center, Vector3d normal, double majorRadius, double minorRadius, Vector3d referenceVector)
		{
			if (Tolerance.IsEssentiallyZero(majorRadius, 1e-11) ||
				Tolerance.IsEssentiallyZero(minorRadius, 1e-11))
			{
				throw new ValidateGeometryException("Radius cannot be zero.");
			}
			// Equal radii pass and give ratio 1.0; only a minor radius strictly larger than the
			// major throws.
			if (minorRadius > majorRadius)
			{
				throw new ValidateGeometryException("Major radius must be greater than minor radius.");
			}
			// The ratio is minor over major: major 4, minor 1 and reference (1,0,0) give major
			// vector (4,0,0) and ratio 0.25.
			return new Ellipse(center, normal, referenceVector.Unit * majorRadius, minorRadius / majorRadius);
		}

		public static Ellipse CreateEllipticalArc(Point3d center, Vector3d normal, Vector3d majorRadius, double radiusRatio, double startAngle, double endAngle)
		{
			// Unlike the scalar overload, this one performs no radius or ratio checks.
			var ellipse = new Ellipse(center, normal, majorRadius, radiusRatio);
			ellipse.Range = new ParamRange(ParamRange.RangeType.Finite, startAngle, endAngle);
			return ellipse;
		}

		public static Ellipse CreateEllipticalArc(Point3d center, Vector3d normal, double majorRadius, double minorRadius, Vector3d referenceVector, double startAngle, double endAngle)
		{
			if (Tolerance.IsEssentiallyZero(majorRadius, 1e-11) ||
				Tolerance.IsEssentiallyZero(minorRadius, 1e-11))
			{
				throw new ValidateGeometryException("Radius cannot be zero.");
			}
			// These are the same checks as in CreateEllipse, so the ellipse part matches the
			// full-ellipse form before the range is added.
			if (minorRadius > majorRadius)
			{
				throw new ValidateGeometryException("Major radius must be greater than minor radius.");
			}
			var ellipse = new Ellipse(center, normal, referenceVector.Unit * majorRadius, minorRadius / majorRadius);
			ellipse.Range = new ParamRange(ParamRange.RangeType.Finite, startAngle, endAngle);
			return ellipse;
		}

		public static Helix CreateHelix()
		{
			return new Helix();
		}

		public static Helix CreateHelix(Point3d axisPoint, Vector3d axis, Point3d startPoint, double pitch, double turns, double taper)
		{
			// Pitch, turns and taper go to the constructor, which also derives the tapered and
			// spiral flags from them.
			return new Helix(axisPoint, axis, startPoint, pitch, turns, taper);
		}

		public static Line CreateLine()
		{
			return new Line();
		}

		public static Line CreateLine(Point3d position, Vector3d direction)
		{
			return new Line(position, direction);
		}

		public static BCurve CreateBCurve()
		{
			return new BCurve();
		}

		/// <summary>
		/// Assigns the inputs through an object initializer; degree, knot count, control point
		/// count and weight count are not checked against each other here.
		/// </summary>
		public static BCurve CreateBCurve(int degree, List<double> knots, List<Point3d> controlPoints, List<double> weights)
		{
			return new BCurve()
			{
				Degree = degree,
				Knots = knots,
				ControlPoints = controlPoints,
				Weights = weights,
			};
		}

		public static Plane CreatePlane()
		{
			return new Plane();
		}

		public static Plane CreatePlane(Point3d origin, Vector3d normal, Vector3d uAxis)
		{
			// Origin, normal and u axis go to the constructor as given, with no orthogonality
			// check.
			return new Plane(origin, normal, uAxis);
		}

		public static Point CreatePoint()
		{
			return new Point();
		}

		public static Point CreatePoint(double x, double y, double z)
		{
			return new Point(x, y, z);
		}

		/// <summary>
		/// Wraps an existing position rather than separate coordinates.
		/// </summary>
		public static Point CreatePoint(Point3d position)
		{
			return new Point(position);
		}
	}
}
