using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;
using System;
using static Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes;
using static Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.Extensions;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
  /// <summary>
  /// JSON (de)serialization for <see cref="GeometryUtilities.PrimitivesAPI.Cylinder"/> surfaces.
  /// The structure of the JSON matches the actual object structure.
  /// </summary>
  public class Cylinder : Surface
  {
    public Cylinder() { }

    /// <summary>
    /// Construct a new object populated from JSON.
    /// </summary>
    /// <param name="json">source JSON</param>
    /// <exception cref="JSONParseException">failure in parsing the JSON</exception>
    /// <exception cref="JSONVersionException">unsupported JSON version</exception>
    public Cylinder(string json) : base()
    {
      Parse(json);
    }

    /// <summary>
    /// Construct a new object populated from JSON.
    /// </summary>
    /// <param name="version">source json version</param>
    /// <param name="jsonToken">source json token</param>
    /// <exception cref="JSONParseException">failure in parsing the JSON</exception>
    /// <exception cref="JSONVersionException">unsupported JSON version</exception>
    public Cylinder(string version, JToken jsonToken) : base()
    {
      Parse(version, jsonToken);
    }

    /// <summary>
    /// The object data.
    /// </summary>
    new public GeometryUtilities.PrimitivesAPI.Cylinder Data { get { return (GeometryUtilities.PrimitivesAPI.Cylinder)base.Data; } set { base.Data = value; } }

    /// <summary>
    /// Indicates the data type of the .Data object.
    /// </summary>
    public override TypeId TypeId { get { return DXTypes.Ids.Cylinder; } }

    /// <summary>
    /// Parse change-set-derived JSON on construction or call to the .ParseChangeSetJSON() method.
    /// </summary>
    /// <param name="version">The json version.</param>
    /// <param name="jsonToken">The json token.</param>
    /// <exception cref="JSONVersionException">thrown when the JSON contains an unsupported version</exception>
    /// <exception cref="JSONParseException">thrown when the object's Json cannot be properly parsed</exception>
    internal override void ParseChangeSetJSON(string version, JToken jsonToken)
    {
      // Only schema versions 1.0.0 and 2.0.0 are accepted; any other string falls to the else
      // branch and raises JSONVersionException.
      if (version == VERSION_1_0_0 || version == VERSION_2_0_0)
      {
        // Any failure while reading parts, such as a missing property or a failed double cast, is
        // rewrapped as JSONParseException with the cause as the inner exception.
        try
        {
          // NOTE: it's important that the compiler see this as JObject rather than JToken.
          var jo = (JObject)jsonToken;
          // Both ranges come from one typed ParamRange property and share its schema version.
          (string schemaVersion, JToken value) urpJson = jo.LookupTypedProperty(Ids.ParamRange);
          var uRange = new ParamRange(urpJson.schemaVersion, urpJson.value["uRange"]);
          var vRange = new ParamRange(urpJson.schemaVersion, urpJson.value["vRange"]);
          (string schemaVersion, JToken value) cpJson = jo.LookupTypedProperty(Ids.Point3d);
          var center = new Math.Point3d(cpJson.schemaVersion, cpJson.value["center"]);
          // Axis and radius are both read from the single Vector3d property.
          (string schemaVersion, JToken value) vpJson = jo.LookupTypedProperty(Ids.Vector3d);
          var axis = new Math.Vector3d(vpJson.schemaVersion, vpJson.value["axis"]);
          var radius = new Math.Vector3d(vpJson.schemaVersion, vpJson.value["radius"]);
          // A cylinder has no angle; only the scale sits under Float64, named "uCoordScale" in
          // 1.0.0 and "genCoordScale" in 2.0.0.
          var uCoordScale = version == VERSION_1_0_0 ? (double)jsonToken[Ids.Float64.FullId]["uCoordScale"] : (double)jsonToken[Ids.Float64.FullId]["genCoordScale"];
          var data = new GeometryUtilities.PrimitivesAPI.Cylinder(center.Data, axis.Data, radius.Data, uCoordScale);
          // Parsed ranges overwrite whatever ranges the constructor set.
          data.URange = uRange.Data; data.VRange = vRange.Data;
          // Data is replaced only after every part parsed successfully.
          Data = data;
        }
        catch (Exception e)
        {
          throw new JSONParseException("Error parsing cylinder JSON.", e);
        }
      }
      else
        throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON.");
    }

    /// <summary>
    /// Parse "APS" formatted JSON.
    /// </summary>
    /// <param name="jsonToken">The json token.</param>
    /// <exception cref="JSONVersionException">thrown when the JSON contains an unsupported version</exception>
    /// <exception cref="JSONParseException">thrown when the object's Json cannot be properly parsed</exception>
    internal override void ParseAPSJSON(JToken jsonToken)
    {
      try
      {
        // Web-service format: plain named properties, no version and no type wrappers.
        var uRange = new ParamRange(); uRange.ParseAPSJSON(jsonToken["uRange"]);
        var vRange = new ParamRange(); vRange.ParseAPSJSON(jsonToken["vRange"]);
        var center = new Math.Point3d(); center.ParseAPSJSON(jsonToken["center"]);
        var axis = new Math.Vector3d(); axis.ParseAPSJSON(jsonToken["axis"]);
        var radius = new Math.Vector3d(); radius.ParseAPSJSON(jsonToken["radius"]);
        // This format always uses "genCoordScale".
        var uCoordScale = (double)jsonToken["genCoordScale"];
        var data = new GeometryUtilities.PrimitivesAPI.Cylinder(center.Data, axis.Data, radius.Data, uCoordScale);
        data.URange = uRange.Data; data.VRange = vRange.Data;
        Data = data;
      }
      catch (Exception e)
      {
        throw new JSONParseException("Error parsing cylinder JSON.", e);
      }
    }

    /// <summary>
    /// Serialize object data to change-set-derived JSON.
    /// </summary>
    /// <param name="includeTypeId">indicates whether to include an outer wrapping object with the name of the object type</param>
    /// <exception cref="JSONSerializeException">Occurs when object has not been populated correctly, e.g. null Data.</exception>
    /// <returns>The JSON value of the object.</returns>
    internal override JObject ToChangeSetJSON(bool includeTypeId = false)
    {
      // Serializing requires populated Data.
      if (Data == null) throw new JSONSerializeException("Null data object on serialization.");

      var uRange = new ParamRange() { Data = Data.URange };
      var vRange = new ParamRange() { Data = Data.VRange };
      var center = new Math.Point3d() { Data = Data.Center };
      var axis = new Math.Vector3d() { Data = Data.Axis };
      var radius = new Math.Vector3d() { Data = Data.Radius };
      var uCoordScale = Data.GenCoordScale;
      var jo = new JObject()
      {
        [Ids.ParamRange.FullId] = new JObject()
        {
          ["uRange"] = uRange.ToChangeSetJSON(),
          ["vRange"] = vRange.ToChangeSetJSON(),
        },
        [Ids.Point3d.FullId] = new JObject()
        {
          ["center"] = center.ToChangeSetJSON(),
        },
        [Ids.Vector3d.FullId] = new JObject()
        {
          ["axis"] = axis.ToChangeSetJSON(),
          ["radius"] = radius.ToChangeSetJSON(),
        },
      };

      // Unlike the cone, the Float64 object exists only to hold the scale, so it is created here;
      // under any schema other than V1 or V2 the Float64 property is omitted entirely.
      if (DXTypes.Schema == SchemaVersion.V1)
        jo[Ids.Float64.FullId] = new JObject() { ["uCoordScale"] = uCoordScale };
      else if (DXTypes.Schema == SchemaVersion.V2)
        jo[Ids.Float64.FullId] = new JObject() { ["genCoordScale"] = uCoordScale };

      // The type wrapper is added only when includeTypeId is true.
      return jo.ConditionallyType(TypeId, includeTypeId);
    }

    /// <summary>
    /// Serialize object data to "APS" formatted JSON.
    /// </summary>
    /// <param name="includeTypeId">indicates whether to include an outer wrapping object with the name of the object type</param>
    /// <exception cref="JSONSerializeException">Occurs when object has not been populated correctly, e.g. null Data.</exception>
    /// <returns>The JSON value of the object.</returns>
    internal override JObject ToAPSJSON(bool includeTypeId = false)
    {
      if (Data == null) throw new JSONSerializeException("Null data object on serialization.");

      var uRange = new ParamRange() { Data = Data.URange };
      var vRange = new ParamRange() { Data = Data.VRange };
      var center = new Math.Point3d() { Data = Data.Center };
      var axis = new Math.Vector3d() { Data = Data.Axis };
      var radius = new Math.Vector3d() { Data = Data.Radius };
      var uCoordScale = Data.GenCoordScale;
      var jo = new JObject()
      {
        ["uRange"] = uRange.ToAPSJSON(),
        ["vRange"] = vRange.ToAPSJSON(),
        ["center"] = center.ToAPSJSON(),
        ["axis"] = axis.ToAPSJSON(),
        ["radius"] = radius.ToAPSJSON(),
        ["genCoordScale"] = uCoordScale,
      };

      return jo.ConditionallyType(TypeId, includeTypeId);
    }

    #region extensions of object
    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">obj object.</param>
    /// <returns>
    ///   <c>true</c> if the specified object is equal to the current object; otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals(object obj)
    {
      // Only another Cylinder can be equal, never a Cone.
      var other = obj as Cylinder;
      if (other == null) return false;
      // Uses the data type's == operator; two null-Data objects compare equal.
      return Data == other.Data;
    }

    /// <summary>
    /// Returns a hash code for this object.
    /// </summary>
    /// <returns>
    /// A hash code for this object, suitable for use in hashing algorithms and data structures like a hash table. 
    /// </returns>
    public override int GetHashCode()
    {
      // Null Data hashes to 0 to stay consistent with Equals.
      return Data?.GetHashCode() ?? 0;
    }
    #endregion

    /// <summary>
    /// Evaluates the object data for validity.
    /// </summary>
    /// <exception cref="JSONParseException">Thrown when the object is invalid.</exception>
    public override void Validate()
    {
      // Throws if Data is null, since it is not checked first.
      Data.Validate();
    }
  }
}
