namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
  /// <summary>
  /// JSON (de)serialization for Curve geometry.
  /// </summary>
  public abstract class Curve : Geometry
  {
    /// <summary>
    /// Abstract base that narrows the inherited Data to a curve type for curve serializers.
    /// </summary>
    public Curve() : base() { }

    /// <summary>
    /// The object data.
    /// </summary>
    new public GeometryUtilities.PrimitivesAPI.Curve Data { get { return (GeometryUtilities.PrimitivesAPI.Curve)base.Data; } set { base.Data = value; } }
  }
}
