/*
 * Converts between polyline data and two JSON layouts: a versioned change-set layout whose values
 * sit under type-id keys, and a flat APS layout keyed by name. Parsing builds a new data object
 * holding the range, the closed flag and the points, read as X, Y, Z triples from a flat number
 * array. Serializing flattens the points back in the same order. Both serializers refuse a null
 * Data.
 */
using System;

using Newtonsoft.Json.Linq;

using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;

using static Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes;


namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
  public class Polyline : Curve
  {
    #region Constructors

    public Polyline() : base()
    { }

    public Polyline(string json) : this()
    {
      Parse(json);
    }

    public Polyline(string version, JToken jsonToken) : this()
    {
      Parse(version, jsonToken);
    }

    #endregion

    /// <summary>
    /// Hides the base Data with the polyline type; the getter casts, so it throws
    /// InvalidCastException if the base holds some other geometry data.
    /// </summary>
    public new PrimitivesAPI.Polyline Data
    {
      get { return (PrimitivesAPI.Polyline)base.Data; }

      set { base.Data = value; }
    }
    public override TypeId TypeId { get { return Ids.Polyline; } }

    internal override void ParseChangeSetJSON(string version, JToken jsonToken)
    {
      #region v1.0.0-v2.0.0

      // Only the two listed versions are read; any other throws JSONVersionException, which sits
      // outside the try and so is not wrapped.
      if (version == VERSION_1_0_0 || version == VERSION_2_0_0)
      {
        try
        {
          // The range sits under the ParamRange type key, and the type found by the lookup is
          // passed on so ParamRange reads the token with it.
          var (rangeType, rangeToken) = ((JObject)jsonToken).LookupTypedProperty(Ids.ParamRange);
          var range = new ParamRange(rangeType, rangeToken["range"]);
          var closed = (bool)jsonToken[Ids.Bool.FullId]["closed"];

          Data = new PrimitivesAPI.Polyline() { Range = range.Data, Closed = closed };

          JArray points = jsonToken.FromArrayObject("points", Ids.Float64);
          // Reads whole triples only: with 7 numbers, i takes 0 and 3, giving two points and
          // dropping the seventh; an empty array yields no points.
          for (int i = 0; i < points.Count - 2; i += 3)
          {
            Data.Points.Add(new Point3d((double)points[i], (double)points[i + 1], (double)points[i + 2]));
          }
        }
        catch (Exception e)
        {
          // Any failure, such as a missing key or a bad cast, is rethrown as JSONParseException
          // with the cause kept as inner exception.
          throw new JSONParseException("Error parsing polyline JSON.", e);
        }
      }

      #endregion

      #region Unsupported versions

      else
      {
        throw new JSONVersionException("Unknown version parsing \"" + this.GetType().Name + "\" JSON.");
      }

      #endregion
    }

    internal override void ParseAPSJSON(JToken jsonToken)
    {
      try
      {
        var range = new ParamRange();
        range.ParseAPSJSON(jsonToken["range"]);
        var closed = (bool)jsonToken["closed"];

        Data = new PrimitivesAPI.Polyline() { Range = range.Data, Closed = closed };

        // Unlike the change-set form, the points here are a plain JSON array rather than one
        // wrapped under a type id.
        JArray points = (JArray)jsonToken["points"];
        for (int i = 0; i < points.Count - 2; i += 3)
        {
          Data.Points.Add(new Point3d((double)points[i], (double)points[i + 1], (double)points[i + 2]));
        }
      }
      catch (Exception e)
      {
        throw new JSONParseException("Error parsing Polyline curve JSON.", e);
      }
    }

    internal override JObject ToChangeSetJSON(bool includeTypeId = false)
    {
      if (Data == null)
      {
        throw new JSONSerializeException("Null data object on serialization.");
      }

      var range = new ParamRange() { Data = Data.Range };
      var closed = Data.Closed;

      JArray points = new JArray();
      foreach (PrimitivesAPI.Point3d point in Data.Points)
      { points.Add(point.X); points.Add(point.Y); points.Add(point.Z); }

      // Each value is nested under its type-id key; the points use the array form of the Float64
      // id and go through ToHFDMArray.
      return new JObject()
      { [Ids.ParamRange.FullId] = new JObject() { ["range"] = range.ToChangeSetJSON() },
        [Ids.Bool.FullId] = new JObject() { ["closed"] = closed },
        [Ids.Float64.FullArrayId] = new JObject() { ["points"] = points.ToHFDMArray() } }
        .ConditionallyType(TypeId, includeTypeId);
    }

    internal override JObject ToAPSJSON(bool includeTypeId = false)
    {
      if (Data == null)
      {
        throw new JSONSerializeException("Null data object on serialization.");
      }

      var range = new ParamRange() { Data = Data.Range };
      var closed = Data.Closed;

      JArray points = new JArray();
      foreach (PrimitivesAPI.Point3d point in Data.Points)
      { points.Add(point.X); points.Add(point.Y); points.Add(point.Z); }

      return new JObject()
      { ["range"] = range.ToAPSJSON(),
        ["closed"] = closed,
        ["points"] = points }
        .ConditionallyType(TypeId, includeTypeId);
    }

    public override bool Equals(object obj)
    {
      var o = obj as Polyline;

      if (o == null)
      {
        return false;
      }

      // A null or non-Polyline argument gives false; otherwise the result is whatever == means for
      // the polyline data type.
      return Data == o.Data;
    }

    public override void Validate()
    {
      Data.Validate();
    }
  }
}
