using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;
using System;
using static Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes;
using static Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.Extensions;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
  /// <summary>
  /// JSON (de)serialization for <see cref="GeometryUtilities.PrimitivesAPI.Cone"/> surfaces.
  /// The structure of the JSON matches the actual object structure.
  /// </summary>
  public class Cone : Surface
  {
    public Cone() { }

    /// <summary>
    /// Construct a new object populated from JSON.
    /// </summary>
    /// <param name="json">source JSON</param>
    /// <exception cref="JSONParseException">failure in parsing the JSON</exception>
    /// <exception cref="JSONVersionException">unsupported JSON version</exception>
    public Cone(string json) : base()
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
    public Cone(string version, JToken jsonToken) : base()
    {
      Parse(version, jsonToken);
    }

    /// <summary>
    /// The object data.
    /// </summary>
    new public GeometryUtilities.PrimitivesAPI.Cone Data { get { return (GeometryUtilities.PrimitivesAPI.Cone)base.Data; } set { base.Data = value; } }

    /// <summary>
    /// Indicates the data type of the .Data object.
    /// </summary>
    public override TypeId TypeId { get { return DXTypes.Ids.Cone; } }

    /// <summary>
    /// Parse change-set-derived JSON on construction or call to the .ParseChangeSetJSON() method.
    /// </summary>
    /// <param name="version">The json version.</param>
    /// <param name="jsonToken">The json token.</param>
    /// <exception cref="JSONVersionException">thrown when the JSON contains an unsupported version</exception>
    /// <exception cref="JSONParseException">thrown when the object's Json cannot be properly parsed</exception>
    internal override void ParseChangeSetJSON(string version, JToken jsonToken)
    {
      // Only schema versions 1.0.0 and 2.0.0 are accepted; any other string, including null, falls
      // to the else branch and raises JSONVersionException rather than JSONParseException.
      if (version == VERSION_1_0_0 || version == VERSION_2_0_0)
      {
        // Any failure inside this block, such as a missing property, a wrong token type or a
        // failed cast to double, is rewrapped as JSONParseException with the original kept as the
        // inner exception.
        try
        {
          // NOTE: it's important that the compiler see this as JObject rather than JToken.
          var jo = (JObject)jsonToken;
          // The two ranges share one typed ParamRange property and are read with its schema
          // version, so both ranges always parse under the same version.
          (string schemaVersion, JToken value) urpJson = jo.LookupTypedProperty(Ids.ParamRange);
          var uRange = new ParamRange(urpJson.schemaVersion, urpJson.value["uRange"]);
          var vRange = new ParamRange(urpJson.schemaVersion, urpJson.value["vRange"]);
          (string schemaVersion, JToken value) cpJson = jo.LookupTypedProperty(Ids.Point3d);
          var center = new Math.Point3d(cpJson.schemaVersion, cpJson.value["center"]);
          // Axis and radius both come from the single Vector3d property; a cone with only one of
          // the two vectors fails here.
          (string schemaVersion, JToken value) vpJson = jo.LookupTypedProperty(Ids.Vector3d);
          var axis = new Math.Vector3d(vpJson.schemaVersion, vpJson.value["axis"]);
          var radius = new Math.Vector3d(vpJson.schemaVersion, vpJson.value["radius"]);
          // Angle has no version-dependent name; it is read from the Float64 property in both
          // 1.0.0 and 2.0.0.
          var angle = (double)jsonToken[Ids.Float64.FullId]["angle"];
          // The scale is named "uCoordScale" in 1.0.0 and "genCoordScale" in 2.0.0; reading the
          // wrong name yields a null token and the cast throws, which the catch turns into a parse
          // error.
          var uCoordScale = version == VERSION_1_0_0 ? (double)jsonToken[Ids.Float64.FullId]["uCoordScale"] : (double)jsonToken[Ids.Float64.FullId]["genCoordScale"];
          var data = new GeometryUtilities.PrimitivesAPI.Cone(center.Data, axis.Data, radius.Data, angle, uCoordScale);
          // Ranges are set after construction, so the constructor's own range values are
          // overwritten by the parsed ones.
          data.URange = uRange.Data; data.VRange = vRange.Data;
          // Data is assigned only after every part parsed, so a failed parse leaves the previous
          // Data unchanged.
          Data = data;
        }
        catch (Exception e)
        {
          throw new JSONParseException("Error parsing cone JSON.", e);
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
        // The web-service format has no version and no typed wrappers; every part is a plain named
        // property of the token.
        var uRange = new ParamRange(); uRange.ParseAPSJSON(jsonToken["uRange"]);
        var vRange = new ParamRange(); vRange.ParseAPSJSON(jsonToken["vRange"]);
        var center = new Math.Point3d(); center.ParseAPSJSON(jsonToken["center"]);
        var axis = new Math.Vector3d(); axis.ParseAPSJSON(jsonToken["axis"]);
        var radius = new Math.Vector3d(); radius.ParseAPSJSON(jsonToken["radius"]);
        var angle = (double)jsonToken["angle"];
        // This format always uses "genCoordScale", whatever the schema setting.
        var uCoordScale = (double)jsonToken["genCoordScale"];
        var data = new GeometryUtilities.PrimitivesAPI.Cone(center.Data, axis.Data, radius.Data, angle, uCoordScale);
        data.URange = uRange.Data; data.VRange = vRange.Data;
        Data = data;
      }
      catch (Exception e)
      {
        throw new JSONParseException("Error parsing cone JSON.", e);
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
      // Serializing requires populated Data; the same check guards both output formats.
      if (Data == null) throw new JSONSerializeException("Null data object on serialization.");

      var uRange = new ParamRange() { Data = Data.URange };
      var vRange = new ParamRange() { Data = Data.VRange };
      var center = new Math.Point3d() { Data = Data.Center };
      var axis = new Math.Vector3d() { Data = Data.Axis };
      var radius = new Math.Vector3d() { Data = Data.Radius };
      var angle = Data.Angle;
      var uCoordScale = Data.GenCoordScale;
      // Parts are grouped under their type id, mirroring the layout ParseChangeSetJSON expects.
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
        [Ids.Float64.FullId] = new JObject()
        {
          ["angle"] = angle,
        },
      };

      // The scale key follows the global schema setting to match what each parser version reads;
      // if the schema is neither V1 nor V2, no scale is written and the Float64 object holds only
      // the angle.
      if (DXTypes.Schema == SchemaVersion.V1)
        jo[Ids.Float64.FullId]["uCoordScale"] = uCoordScale;
      else if (DXTypes.Schema == SchemaVersion.V2)
        jo[Ids.Float64.FullId]["genCoordScale"] = uCoordScale;

      // The outer type wrapper is added only when includeTypeId is true.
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
      var angle = Data.Angle;
      var uCoordScale = Data.GenCoordScale;
      var jo = new JObject()
      {
        ["uRange"] = uRange.ToAPSJSON(),
        ["vRange"] = vRange.ToAPSJSON(),
        ["center"] = center.ToAPSJSON(),
        ["axis"] = axis.ToAPSJSON(),
        ["radius"] = radius.ToAPSJSON(),
        ["angle"] = angle,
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
      // Only another Cone can be equal; a Cylinder with the same fields is not.
      var other = obj as Cone;
      if (other == null) return false;
      // Equality is delegated to the data type's == operator, so two objects that both hold null
      // Data compare equal.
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
      // Null Data hashes to 0, consistent with two null-Data objects being equal.
      return Data?.GetHashCode() ?? 0;
    }
    #endregion

    /// <summary>
    /// Evaluates the object data for validity.
    /// </summary>
    /// <exception cref="JSONParseException">Thrown when the object is invalid.</exception>
    public override void Validate()
    {
      // Throws if Data is null, since no null check precedes the call.
      Data.Validate();
    }
  }
}
