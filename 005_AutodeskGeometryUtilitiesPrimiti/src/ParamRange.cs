namespace Autodesk.GeometryUtilities.PrimitivesAPI
{
	/// <summary>
	/// Parameter interval of a curve or surface: a range type with low and high bounds. The
	/// numeric order of RangeType is written to JSON.
	/// </summary>
	public class ParamRange : Base
	{
		public enum RangeType
		{
			Finite,
			Complete
		}

		public ParamRange() { }

		public ParamRange(RangeType type, double low, double high)
		{
			Type = type;
			Low = low;
			High = high;
		}

		public RangeType Type { get; set; } = RangeType.Complete;
		public double Low { get; set; }
		public double High { get; set; }

		/// <summary>
		/// Bounds must be finite and a finite range must not be reversed.
		/// </summary>
		public bool IsValid
		{
			get { return double.IsFinite(Low) && double.IsFinite(High) && (Type != RangeType.Finite || Low <= High); }
		}

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && obj is ParamRange other &&
				Type == other.Type && Low == other.Low && High == other.High;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() ^ Type.GetHashCode() ^ Low.GetHashCode() ^ (High.GetHashCode() * 31);
		}
	}
}
