/*
 * Converts sphere surface data to and from two JSON layouts: a versioned change-set layout where
 * values are grouped under type-id keys, and a flat APS layout keyed by name. Each field is read
 * or written through its own math wrapper: two parameter ranges, a center point, and the radius
 * and axis vectors. On parse, the wrappers' Data are combined into a new sphere object; on write,
 * they are filled from the current one. Serializing needs a non-null Data.
 */
using System;

using Newtonsoft.Json.Linq;

using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Math;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;

using GUPrimitiveAPI = Autodesk.GeometryUtilities.PrimitivesAPI;
using static Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
  public class Sphere : Surface
  {
    #region Constructors

    public Sphere() : base()
    { }

    public Sphere(string json) : this()
    {
      Parse(json);
    }

    public Sphere(string version, JToken jsonToken) : this()
    {
      Parse(version, jsonToken);
    }

    #endregion

    /// <summary>
    /// The getter casts base.Data, so it throws InvalidCastException when the base holds data of
    /// another type.
    /// </summary>
    public new GUPrimitiveAPI.Sphere Data
    {
      get { return (GUPrimitiveAPI.Sphere)base.Data; }

      set { base.Data = value; }
    }

    public override TypeId TypeId { get { return Ids.Sphere; } }

    internal override void ParseChangeSetJSON(string version, JToken jsonToken)
    {
      #region v1.0.0, v2.0.0
      // Other versions throw JSONVersionException from outside the try, so it reaches the caller
      // unwrapped.
      if (version == VERSION_1_0_0 || version == VERSION_2_0_0)
      {
        try
        {
          JObject jsonObject = (JObject)jsonToken;
          // Both ranges share one ParamRange type entry, read by the keys uRange and vRange; the
          // type found by the lookup is passed to each wrapper.
          var (rangeType, rangeToken) = jsonObject.LookupTypedProperty(Ids.ParamRange);
          var uRange = new ParamRange(rangeType, rangeToken["uRange"]);
          var vRange = new ParamRange(rangeType, rangeToken["vRange"]);
          var (ptType, ptToken) = jsonObject.LookupTypedProperty(Ids.Point3d);
          var center = new IO.Math.Point3d(ptType, ptToken["center"]);
          // Radius and axis are both read from the single Vector3d type entry, with one type
          // shared by the two wrappers.
          var (vectorType, vectorToken) = jsonObject.LookupTypedProperty(Ids.Vector3d);
          var radius = new IO.Math.Vector3d(vectorType, vectorToken["radius"]);
          var axis = new IO.Math.Vector3d(vectorType, vectorToken["axis"]);

          // The three vectors go to the constructor; the ranges are then assigned by the object
          // initializer after the constructor runs.
          Data = new GUPrimitiveAPI.Sphere(center.Data, radius.Data, axis.Data) { URange = uRange.Data, VRange = vRange.Data };
        }
        catch (Exception e)
        {
          // Any failure in the lookups, casts or wrapper parsing is rethrown as JSONParseException
          // with the original as inner exception.
          throw new JSONParseException("Error parsing sphere JSON.", e);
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

    /// <summary>
    /// Reads each field from its own top-level key; each wrapper parses its own token, and only its
    /// Data is kept.
    /// </summary>
    internal override void ParseAPSJSON(JToken jsonToken)
    {
      try
      {
        var uRange = new ParamRange();
        uRange.ParseAPSJSON(jsonToken["uRange"]);
        var vRange = new ParamRange();
        vRange.ParseAPSJSON(jsonToken["vRange"]);
        var center = new IO.Math.Point3d();
        center.ParseAPSJSON(jsonToken["center"]);
        var radius = new IO.Math.Vector3d();
        radius.ParseAPSJSON(jsonToken["radius"]);
        var axis = new IO.Math.Vector3d();
        axis.ParseAPSJSON(jsonToken["axis"]);

        Data = new GUPrimitiveAPI.Sphere(center.Data, radius.Data, axis.Data) { URange = uRange.Data, VRange = vRange.Data };
      }
      catch (Exception e)
      {
        throw new JSONParseException("Error parsing sphere JSON.", e);
      }
    }

    internal override JObject ToChangeSetJSON(bool includeTypeId = false)
    {
      if (Data == null)
      {
        throw new JSONSerializeException("Null data object on serialization.");
      }

      var uRange = new ParamRange() { Data = Data.URange };
      var vRange = new ParamRange() { Data = Data.VRange };
      var center = new IO.Math.Point3d() { Data = Data.Center };
      var radius = new IO.Math.Vector3d() { Data = Data.Radius };
      var axis = new IO.Math.Vector3d() { Data = Data.Axis };

      // Grouping mirrors the lookups in ParseChangeSetJSON: both ranges go under the ParamRange
      // id, the center under Point3d, and radius and axis under Vector3d.
      return new JObject()
      { [Ids.ParamRange.FullId] = new JObject() { ["uRange"] = uRange.ToChangeSetJSON(),
                                                  ["vRange"] = vRange.ToChangeSetJSON() },
        [Ids.Point3d.FullId] = new JObject() { ["center"] = center.ToChangeSetJSON() },
        [Ids.Vector3d.FullId] = new JObject() { ["radius"] = radius.ToChangeSetJSON(),
                                                ["axis"] = axis.ToChangeSetJSON() } }
        .ConditionallyType(TypeId, includeTypeId);
    }

    internal override JObject ToAPSJSON(bool includeTypeId = false)
    {
      if (Data == null)
      {
        throw new JSONSerializeException("Null data object on serialization.");
      }

      var uRange = new ParamRange() { Data = Data.URange };
      var vRange = new ParamRange() { Data = Data.VRange };
      var center = new IO.Math.Point3d() { Data = Data.Center };
      var radius = new IO.Math.Vector3d() { Data = Data.Radius };
      var axis = new IO.Math.Vector3d() { Data = Data.Axis };

      return new JObject()
      { ["uRange"] = uRange.ToAPSJSON(),
        ["vRange"] = vRange.ToAPSJSON(),
        ["center"] = center.ToAPSJSON(),
        ["radius"] = radius.ToAPSJSON(),
        ["axis"] = axis.ToAPSJSON() }
        .ConditionallyType(TypeId, includeTypeId);
    }

    public override bool Equals(object obj)
    {
      var o = obj as Sphere;

      if (o == null)
      {
        return false;
      }

      // A null or non-Sphere argument gives false; otherwise it relies on == for the sphere data
      // type.
      return Data == o.Data;
    }

    public override void Validate()
    {
      Data.Validate();
    }
  }
}
