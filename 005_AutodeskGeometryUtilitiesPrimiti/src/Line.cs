/*
 * Describes a line curve by a position point and a direction vector, with null inputs replaced by
 * the origin and the X axis. Unlike the axis setters of the other primitives, Direction is stored
 * without normalizing, so its length is part of what Equals and GetHashCode see. Validate rejects
 * an invalid position and a direction that is invalid or near null.
 */
using System;

namespace Autodesk.GeometryUtilities.PrimitivesAPI
{
	public class Line : Curve, IEquatable<Line>
	{
		Point3d _position = Point3d.Origin;
		Vector3d _direction = Vector3d.XAxis;

		public Line() { }

		public Line(Point3d position, Vector3d direction)
		{
			Position = position;
			Direction = direction;
		}

		public Point3d Position
		{
			get { return _position; }
			set { _position = value ?? Point3d.Origin; }
		}

		public Vector3d Direction
		{
			get { return _direction; }
			set { _direction = value ?? Vector3d.XAxis; }
		}

		public bool Equals(Line other)
		{
			if (other is null)
				return false;

			if (ReferenceEquals(this, other))
				return true;

			return base.Equals(other) &&
				Position.Equals(other.Position) &&
				Direction.Equals(other.Direction);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Line);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ Position.GetHashCode() ^ Direction.GetHashCode();
		}

		public static bool operator ==(Line left, Line right)
		{
			return left?.Equals(right) ?? right is null;
		}

		public static bool operator !=(Line left, Line right)
		{
			return !(left == right);
		}

		public override void Validate()
		{
			base.Validate();

			if (!Position.IsValid)
			{
				throw new ValidateGeometryException("Line position point contains bad data.");
			}
			// A direction that IsNull treats as zero at tolerance 1e-06 throws, as does one with
			// bad data.
			if (!Direction.IsValid || Direction.IsNull(1e-06))
			{
				throw new ValidateGeometryException("Line direction vector contains bad data or is null.");
			}
		}
	}
}
