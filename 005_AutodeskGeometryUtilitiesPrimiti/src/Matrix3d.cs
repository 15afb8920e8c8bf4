using System;

namespace Autodesk.GeometryUtilities.PrimitivesAPI
{
	/// <summary>
	/// 4x4 transformation matrix, indexed [row, column]; a new matrix is the identity.
	/// </summary>
	public class Matrix3d : Base
	{
		readonly double[,] _values = new double[4, 4];

		public Matrix3d()
		{
			for (var i = 0; i < 4; ++i)
			{
				_values[i, i] = 1.0;
			}
		}

		public static Matrix3d Identity { get { return new Matrix3d(); } }

		public double this[int row, int column]
		{
			get { return _values[row, column]; }
			set { _values[row, column] = value; }
		}

		public bool IsValid
		{
			get
			{
				foreach (var value in _values)
				{
					if (!double.IsFinite(value))
						return false;
				}
				return true;
			}
		}

		public override bool Equals(object obj)
		{
			if (!base.Equals(obj))
				return false;

			var other = (Matrix3d)obj;
			for (var i = 0; i < 4; ++i)
			{
				for (var j = 0; j < 4; ++j)
				{
					if (_values[i, j] != other._values[i, j])
						return false;
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			var hash = new HashCode();
			hash.Add(base.GetHashCode());
			foreach (var value in _values)
			{
				hash.Add(value);
			}
			return hash.ToHashCode();
		}
	}

	/// <summary>
	/// Box given by its min and max corners; an oriented box also carries the rotation that
	/// places it.
	/// </summary>
	public class BoundingBox3d : Base
	{
		public enum BoundingBoxType
		{
			C_ALIGNED,
			C_ORIENTED
		}

		Point3d _min = Point3d.Origin;
		Point3d _max = Point3d.Origin;

		public BoundingBox3d() { }

		public BoundingBox3d(Point3d min, Point3d max)
		{
			Min = min;
			Max = max;
		}

		public Point3d Min
		{
			get { return _min; }
			set { _min = value ?? Point3d.Origin; }
		}

		public Point3d Max
		{
			get { return _max; }
			set { _max = value ?? Point3d.Origin; }
		}

		public BoundingBoxType Type { get; set; }

		public Matrix3d RotationTransform { get; set; }

		/// <summary>
		/// Both corners must be valid and Min may not exceed Max on any axis.
		/// </summary>
		public bool IsValid
		{
			get { return Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z; }
		}

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is BoundingBox3d other &&
				Min.Equals(other.Min) && Max.Equals(other.Max) && Type == other.Type &&
				Equals(RotationTransform, other.RotationTransform);
		}

		public override int GetHashCode() { return HashCode.Combine(base.GetHashCode(), Min, Max, Type); }
	}
}
