/*
 * Describes an elliptical cylinder surface by a center point, a unit axis, a major radius vector,
 * the minor-to-major radius ratio and a scale. Setters replace null with the origin, the Z axis or
 * the X axis, and the Axis setter keeps the unit vector. Equals compares all of these, with
 * doubles compared within 1e-11, and GetHashCode combines the same values by XOR. Validate checks
 * them in order and throws ValidateGeometryException on the first rule broken.
 */
using System;

namespace Autodesk.GeometryUtilities.PrimitivesAPI
{
	public class EllipticalCylinder : Surface, IEquatable<EllipticalCylinder>
	{
		Point3d _center = Point3d.Origin;
		Vector3d _axis = Vector3d.ZAxis;
		Vector3d _majorRadius = Vector3d.XAxis;

		public double RadiusRatio { get; set; } = 0.5;
		public double GenCoordScale { get; set; } = 1.0;

		public EllipticalCylinder() { }

		/// <summary>
		/// Routes every argument through its setter, so null inputs take their defaults and the
		/// axis is normalized.
		/// </summary>
		public EllipticalCylinder(Point3d center, Vector3d axis, Vector3d majorRadius, double radiusRatio, double genCoordScale)
		{
			Center = center;
			Axis = axis;
			MajorRadius = majorRadius;
			RadiusRatio = radiusRatio;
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

		public bool Equals(EllipticalCylinder other)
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
				Tolerance.AreEssentiallyEqual(GenCoordScale, other.GenCoordScale, 1e-11);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as EllipticalCylinder);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^
				Center.GetHashCode() ^ Axis.GetHashCode() ^ MajorRadius.GetHashCode() ^
				RadiusRatio.GetHashCode() ^ GenCoordScale.GetHashCode();
		}

		public static bool operator ==(EllipticalCylinder left, EllipticalCylinder right)
		{
			// A null left gives true only when right is also null; otherwise the instance Equals
			// decides.
			return left?.Equals(right) ?? right is null;
		}

		public static bool operator !=(EllipticalCylinder left, EllipticalCylinder right)
		{
			return !(left == right);
		}

		public override void Validate()
		{
			base.Validate();

			if (!Center.IsValid)
			{
				throw new ValidateGeometryException("Elliptical cylinder center point contains bad data.");
			}
			if (!Axis.IsValid || Axis.IsNull(1e-06))
			{
				throw new ValidateGeometryException("Elliptical cylinder axis vector contains bad data or is null.");
			}
			if (!MajorRadius.IsValid || MajorRadius.IsNull(1e-06))
			{
				throw new ValidateGeometryException("Elliptical cylinder radius vector contains bad data or is null.");
			}
			if (!Axis.IsUnit)
			{
				Axis.Unitize();
			}
			// Orthogonality is tested only after both vectors have been found non-null, within a
			// 1e-10 tolerance.
			if (!Axis.IsOrthogonalTo(MajorRadius, 1e-10))
			{
				throw new ValidateGeometryException("Elliptical cylinder axis and radius vectors must be orthogonal.");
			}
			// Valid ratios are above 1e-11 and at most 1.0: 0.25 and 1.0 pass, while 0.0 and 1.5
			// throw.
			if (RadiusRatio <= 1e-11 || RadiusRatio > 1.0)
			{
				throw new ValidateGeometryException("Elliptical cylinder radius ratio must be between 0 and 1 (not inclusive).");
			}
			// Zero within 1e-11 and negative values both throw.
			if (Tolerance.IsEssentiallyZero(GenCoordScale, 1e-11) || GenCoordScale < 0.0)
			{
				throw new ValidateGeometryException("Elliptical cylinder scale value must be positive and non-zero.");
			}
		}
	}
}
