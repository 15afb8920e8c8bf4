/*
 * Describes a helix curve by an axis point, a unit axis, a start point, pitch, number of turns and
 * taper, plus two flags that classify its shape. The full constructor derives the flags from taper
 * and pitch, but the flag properties are also freely settable and are not recomputed when Pitch or
 * Taper change later. Equality includes the flags, and Validate rejects invalid points, a null
 * axis and non-finite numbers.
 */
using System;

namespace Autodesk.GeometryUtilities.PrimitivesAPI
{
	public class Helix : Curve, IEquatable<Helix>
	{
		Point3d _axisPoint = Point3d.Origin;
		Vector3d _axis = Vector3d.ZAxis;
		Point3d _startPoint = Point3d.Origin;
		
		public double Turns { get; set; } = 1.0;

		/// <summary>
		/// Leaves pitch and taper at zero, turns at one and both flags false.
		/// </summary>
		public Helix() { }

		public Helix(Point3d axisPoint, Vector3d axis, Point3d startPoint, double pitch, double turns, double taper)
		{
			AxisPoint = axisPoint;
			Axis = axis;
			StartPoint = startPoint;
			Pitch = pitch;
			Turns = turns;
			Taper = taper;
			// Taper 0.1 with pitch 0 makes the helix both tapered and a spiral; taper 0 makes it
			// neither, whatever the pitch.
			IsTapered = !Tolerance.AreEssentiallyEqual(taper, 0.0, 1e-11);
			IsSpiral = IsTapered && Tolerance.AreEssentiallyEqual(pitch, 0.0, 1e-11);
		}

		public Point3d AxisPoint
		{
			get { return _axisPoint; }
			set { _axisPoint = value ?? Point3d.Origin; }
		}

		public Vector3d Axis
		{
			get { return _axis; }
			set { _axis = value != null ? value.Unit : Vector3d.ZAxis; }
		}

		public Point3d StartPoint
		{
			get { return _startPoint; }
			set { _startPoint = value ?? Point3d.Origin; }
		}

		public double Pitch { get; set; }
		public double Taper { get; set; }
		public bool IsSpiral { get; set; }
		public bool IsTapered { get; set; }

		public bool Equals(Helix other)
		{
			if (other is null)
				return false;

			if (ReferenceEquals(this, other))
				return true;

			// The flags are compared exactly, while the doubles use a 1e-11 tolerance.
			return base.Equals(other) &&
				AxisPoint.Equals(other.AxisPoint) &&
				Axis.Equals(other.Axis) &&
				StartPoint.Equals(other.StartPoint) &&
				Tolerance.AreEssentiallyEqual(Pitch, other.Pitch, 1e-11) &&
				Tolerance.AreEssentiallyEqual(Turns, other.Turns, 1e-11) &&
				Tolerance.AreEssentiallyEqual(Taper, other.Taper, 1e-11) &&
				IsSpiral == other.IsSpiral && IsTapered == other.IsTapered;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Helix);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^
				AxisPoint.GetHashCode() ^ Axis.GetHashCode() ^ StartPoint.GetHashCode() ^ Pitch.GetHashCode() ^
				Turns.GetHashCode() ^ Taper.GetHashCode() ^ IsSpiral.GetHashCode() ^ IsTapered.GetHashCode();
		}

		public static bool operator ==(Helix left, Helix right)
		{
			return left?.Equals(right) ?? right is null;
		}

		public static bool operator !=(Helix left, Helix right)
		{
			return !(left == right);
		}

		public override void Validate()
		{
			base.Validate();

			if (!AxisPoint.IsValid)
			{
				throw new ValidateGeometryException("Helix axis point contains bad data.");
			}
			if (!Axis.IsValid || Axis.IsNull(1e-06))
			{
				throw new ValidateGeometryException("Helix axis vector contains bad data or is null.");
			}
			if (!StartPoint.IsValid)
			{
				throw new ValidateGeometryException("Helix start point contains bad data.");
			}
			if (!Axis.IsUnit)
			{
				Axis.Unitize();
			}
			// Any finite pitch passes, including zero and negative values.
			if (double.IsNaN(Pitch) || double.IsInfinity(Pitch))
			{
				throw new ValidateGeometryException("Helix pitch must be finite.");
			}
			// Turns must be strictly positive, so zero turns throws, as do NaN and infinity.
			if (Turns <= 0.0 || double.IsNaN(Turns) || double.IsInfinity(Turns))
			{
				throw new ValidateGeometryException("Helix turns must be positive and finite.");
			}
			// Taper may be any finite value; its sign is not checked.
			if (double.IsNaN(Taper) || double.IsInfinity(Taper))
			{
				throw new ValidateGeometryException("Helix taper must be finite.");
			}
		}
	}
}
