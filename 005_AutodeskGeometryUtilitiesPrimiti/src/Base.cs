using System;

namespace Autodesk.GeometryUtilities.PrimitivesAPI
{
	/// <summary>
	/// Root of every geometry model type. Equality is by value: two objects are equal when they
	/// are of the same type and each level of the hierarchy finds its own members equal, so
	/// subclasses start their Equals and GetHashCode from these.
	/// </summary>
	public abstract class Base
	{
		public override bool Equals(object obj)
		{
			return obj is Base && obj.GetType() == GetType();
		}

		public override int GetHashCode()
		{
			return GetType().GetHashCode();
		}

		public static bool operator ==(Base left, Base right)
		{
			return ReferenceEquals(left, right) || (left is not null && left.Equals(right));
		}

		public static bool operator !=(Base left, Base right)
		{
			return !(left == right);
		}
	}

	/// <summary>
	/// Geometry with one parameter range.
	/// </summary>
	public abstract class Curve : Geometry
	{
		ParamRange _range = new ParamRange();

		public ParamRange Range
		{
			get { return _range; }
			set { _range = value ?? new ParamRange(); }
		}

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && Range.Equals(((Curve)obj).Range);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ Range.GetHashCode();
		}
	}

	/// <summary>
	/// Geometry with a U and a V parameter range.
	/// </summary>
	public abstract class Surface : Geometry
	{
		ParamRange _uRange = new ParamRange();
		ParamRange _vRange = new ParamRange();

		public ParamRange URange
		{
			get { return _uRange; }
			set { _uRange = value ?? new ParamRange(); }
		}

		public ParamRange VRange
		{
			get { return _vRange; }
			set { _vRange = value ?? new ParamRange(); }
		}

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && URange.Equals(((Surface)obj).URange) && VRange.Equals(((Surface)obj).VRange);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ URange.GetHashCode() ^ (VRange.GetHashCode() * 31);
		}
	}

	/// <summary>
	/// Comparisons of doubles within a given tolerance.
	/// </summary>
	public static class Tolerance
	{
		public static bool IsEssentiallyZero(double value, double tolerance)
		{
			return System.Math.Abs(value) <= tolerance;
		}

		public static bool AreEssentiallyEqual(double a, double b, double tolerance)
		{
			return System.Math.Abs(a - b) <= tolerance;
		}
	}
}
