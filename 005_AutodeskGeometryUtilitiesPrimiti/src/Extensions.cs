/*
 * Adds scalar get and set helpers to Circle and Ellipse, translating plain radii, reference
 * directions and angles into the vector-plus-range form those curves store. A radius length lives
 * in the magnitude of the radius vector and a direction in its unit vector, so each setter changes
 * one and keeps the other. The angle helpers read or write the ends of the curve's Range, and
 * setting either end forces the range type to Finite.
 */
namespace Autodesk.GeometryUtilities.PrimitivesAPI
{
	public static class Extensions
	{
		public static double Radius(this Circle circle) { return circle.Radius.Magnitude; }
		public static void Radius(this Circle circle, double radius)
		{
			// A near-zero radius vector has no direction to scale, so it is first replaced by the
			// X axis; setting 5 on (0,3,0) gives (0,5,0).
			if (circle.Radius.IsNull(1e-06))
			{
				circle.Radius = Vector3d.XAxis;
			}
			circle.Radius = circle.Radius.Unit * radius;
		}

		public static Vector3d ReferenceVector(this Circle circle) { return circle.Radius.Unit; }
		public static void ReferenceVector(this Circle circle, Vector3d referenceVector)
		{
			var radius = circle.Radius.Magnitude;
			// With no usable length to keep, the given vector is stored as is, and its own length
			// becomes the radius.
			if (Tolerance.IsEssentiallyZero(radius, 1e-11))
			{
				circle.Radius = referenceVector;
			}
			else
			{
				circle.Radius = referenceVector.Unit * radius;
			}
		}

		public static double StartAngle(this Circle circle)
		{
			// Reading throws unless the range type is Finite.
			if (circle.Range.Type != ParamRange.RangeType.Finite)
			{
				throw new ValidateGeometryException("Range type is not finite.");
			}
			return circle.Range.Low;
		}
		public static void StartAngle(this Circle circle, double startAngle)
		{
			// Only Low changes; High keeps whatever value it already had.
			circle.Range.Type = ParamRange.RangeType.Finite;
			circle.Range.Low = startAngle;
		}

		public static double EndAngle(this Circle circle)
		{
			if (circle.Range.Type != ParamRange.RangeType.Finite)
			{
				throw new ValidateGeometryException("Range type is not finite.");
			}
			return circle.Range.High;
		}
		public static void EndAngle(this Circle circle, double endAngle)
		{
			circle.Range.Type = ParamRange.RangeType.Finite;
			circle.Range.High = endAngle;
		}

		public static double MajorRadius(this Ellipse ellipse) { return ellipse.MajorRadius.Magnitude; }
		public static double MinorRadius(this Ellipse ellipse) { return ellipse.MajorRadius.Magnitude * ellipse.RadiusRatio; }
		public static void MajorRadius(this Ellipse ellipse, double majorRadius)
		{
			if (Tolerance.IsEssentiallyZero(majorRadius, 1e-11))
			{
				throw new ValidateGeometryException("The major radius should not be set to zero.");
			}
			if (ellipse.MajorRadius.IsNull(1e-06))
			{
				ellipse.MajorRadius = Vector3d.XAxis;
			}
			// The minor length is read before the major vector changes, so it is preserved: major
			// 4 with ratio 0.5 has minor 2, and setting major 8 makes the ratio 0.25.
			var minorRadius = ellipse.MinorRadius();
			ellipse.MajorRadius = ellipse.MajorRadius.Unit * majorRadius;
			ellipse.RadiusRatio = minorRadius / majorRadius;
		}
		public static void MinorRadius(this Ellipse ellipse, double minorRadius)
		{
			if (Tolerance.IsEssentiallyZero(minorRadius, 1e-11))
			{
				throw new ValidateGeometryException("The minor radius should not be set to zero.");
			}
			if (ellipse.MajorRadius.IsNull(1e-06))
			{
				ellipse.MajorRadius = Vector3d.XAxis;
			}
			// The ratio is recomputed against the current major length, so major 4 and minor 1
			// give ratio 0.25; the major vector itself is left untouched.
			var majorRadius = ellipse.MajorRadius();
			if (!Tolerance.IsEssentiallyZero(majorRadius, 1e-11))
			{
				ellipse.RadiusRatio = minorRadius / majorRadius;
			}
		}

		public static Vector3d ReferenceVector(this Ellipse ellipse) { return ellipse.MajorRadius.Unit; }
		public static void ReferenceVector(this Ellipse ellipse, Vector3d referenceVector)
		{
			var majorRadius = ellipse.MajorRadius.Magnitude;
			if (Tolerance.IsEssentiallyZero(majorRadius, 1e-11))
			{
				ellipse.MajorRadius = referenceVector;
			}
			else
			{
				ellipse.MajorRadius = referenceVector.Unit * majorRadius;
			}
		}

		public static double StartAngle(this Ellipse ellipse)
		{
			if (ellipse.Range.Type != ParamRange.RangeType.Finite)
			{
				throw new ValidateGeometryException("Range type is not finite.");
			}
			return ellipse.Range.Low;
		}
		public static void StartAngle(this Ellipse ellipse, double startAngle)
		{
			ellipse.Range.Type = ParamRange.RangeType.Finite;
			ellipse.Range.Low = startAngle;
		}

		public static double EndAngle(this Ellipse ellipse)
		{
			if (ellipse.Range.Type != ParamRange.RangeType.Finite)
			{
				throw new ValidateGeometryException("Range type is not finite.");
			}
			return ellipse.Range.High;
		}
		public static void EndAngle(this Ellipse ellipse, double endAngle)
		{
			ellipse.Range.Type = ParamRange.RangeType.Finite;
			ellipse.Range.High = endAngle;
		}
	}
}
