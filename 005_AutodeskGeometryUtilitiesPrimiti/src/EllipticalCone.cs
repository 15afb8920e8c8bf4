/*
 * Describes an elliptical cone surface by a center point, a unit axis, a major radius vector, the
 * minor-to-major radius ratio, an Angle and a scale. Property setters replace null with a default,
 * so the fields never hold null, and the Axis setter stores the unit vector of what it is given.
 * Equals compares every stored value, with doubles compared within 1e-11. Validate must be called
 * to reject inconsistent combinations, and it throws ValidateGeometryException on the first rule
 * broken.
 */
using System;

namespace Autodesk.GeometryUtilities.PrimitivesAPI
{
	public class EllipticalCone : Surface, IEquatable<EllipticalCone>
	{
		Point3d _center = Point3d.Origin;
		Vector3d _axis = Vector3d.ZAxis;
		Vector3d _majorRadius = Vector3d.XAxis;

		public double RadiusRatio { get; set; } = 0.5;
		public double GenCoordScale { get; set; } = 1.0;

		public EllipticalCone() { }

		/// <summary>
		/// Assigns through the property setters, so a null center, axis or radius falls back to the
		/// origin, the Z axis or the X axis, and a non-unit axis is normalized.
		/// </summary>
		public EllipticalCone(Point3d center, Vector3d axis, Vector3d majorRadius, double radiusRatio, double angle, double genCoordScale)
		{
			Center = center;
			Axis = axis;
			MajorRadius = majorRadius;
			RadiusRatio = radiusRatio;
			Angle = angle;
			GenCoordScale = genCoordScale;
		}

		public Point3d Center
		{
			get { return _center; }
			set { _center = value ?? Point3d.Origin; }
		}

		public Vector3d Axis
		{
			get { return _axis; }
			set { _axis = value != null ? value.Unit : Vector3d.ZAxis; }
		}

		public Vector3d MajorRadius
		{
			get { return _majorRadius; }
			set { _majorRadius = value ?? Vector3d.XAxis; }
		}

		public double Angle { get; set; }

		public bool Equals(EllipticalCone other)
		{
			if (other is null)
				return false;

			if (ReferenceEquals(this, other))
				return true;

			return base.Equals(other) &&
				Center.Equals(other.Center) &&
				Axis.Equals(other.Axis) &&
				MajorRadius.Equals(other.MajorRadius) &&
				Tolerance.AreEssentiallyEqual(RadiusRatio, other.RadiusRatio, 1e-11) &&
				Tolerance.AreEssentiallyEqual(Angle, other.Angle, 1e-11) &&
				Tolerance.AreEssentiallyEqual(GenCoordScale, other.GenCoordScale, 1e-11);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as EllipticalCone);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^
				Center.GetHashCode() ^ Axis.GetHashCode() ^ MajorRadius.GetHashCode() ^
				RadiusRatio.GetHashCode() ^ GenCoordScale.GetHashCode();
		}

		public static bool operator ==(EllipticalCone left, EllipticalCone right)
		{
			// A null left side yields true only when right is also null; otherwise the instance
			// Equals decides, and it returns false for a null right.
			return left?.Equals(right) ?? right is null;
		}

		public static bool operator !=(EllipticalCone left, EllipticalCone right)
		{
			return !(left == right);
		}

		public override void Validate()
		{
			base.Validate();

			if (!Center.IsValid)
			{
				throw new ValidateGeometryException("Elliptical cone center point contains bad data.");
			}
			if (!Axis.IsValid || Axis.IsNull(1e-06))
			{
				throw new ValidateGeometryException("Elliptical cone axis vector contains bad data or is null.");
			}
			if (!MajorRadius.IsValid || MajorRadius.IsNull(1e-06))
			{
				throw new ValidateGeometryException("Elliptical cone radius vector contains bad data or is null.");
			}
			if (!Axis.IsUnit)
			{
				Axis.Unitize();
			}
			// Runs after the null checks above, because a near-zero axis or radius has no
			// direction to test; the tolerance is 1e-10.
			if (!Axis.IsOrthogonalTo(MajorRadius, 1e-10))
			{
				throw new ValidateGeometryException("Elliptical cone axis and radius vectors must be orthogonal.");
			}
			// Accepted ratios lie above 1e-11 and up to 1.0 inclusive: 0.5 and 1.0 pass, while 0.0
			// throws.
			if (RadiusRatio <= 1e-11 || RadiusRatio > 1.0)
			{
				throw new ValidateGeometryException("Elliptical cone radius ratio must be between 0 and 1 (not inclusive).");
			}
			// Both bounds are inclusive, so exactly -PI/2 or PI/2 passes.
			var maxAngle = Math.PI * 0.5;
			if (Angle < -maxAngle || Angle > maxAngle)
			{
				throw new ValidateGeometryException("Cone angle must be between -PI/2 and PI/2.");
			}
			// Rejects zero within 1e-11 and any negative scale.
			if (Tolerance.IsEssentiallyZero(GenCoordScale, 1e-11) || GenCoordScale < 0.0)
			{
				throw new ValidateGeometryException("Elliptical cone scale value must be positive and non-zero.");
			}
		}
	}
}
