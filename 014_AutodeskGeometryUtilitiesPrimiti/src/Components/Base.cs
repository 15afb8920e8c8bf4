using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.ObjectFactory;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components;

/// <summary>
/// Base for all version specific JSON serializations of design objects (when supported).
/// "Contained" by a design object, but never a design object.
/// </summary>
public abstract class Base
{
    /// <summary>
    /// Gets the JSON ID type data.
    /// </summary>
    public abstract TypeId TypeId { get; }

    /// <summary>
    /// The change-set versions every reader accepts.
    /// </summary>
    internal const string VERSION_1_0_0 = "1.0.0";
    internal const string VERSION_2_0_0 = "2.0.0";

    #region Parsing

    /// <summary>
    /// Version specific overridden way of parsing an object specific to JSON unique for the design.
    /// </summary>
    /// <param name="version">Version of the JSON being parsed.</param>
    /// <param name="jsonToken">JSON data being parsed.</param>
    internal abstract void ParseChangeSetJSON(string version, JToken jsonToken);

    /// <summary>
    /// Version specific overridden way of parsing an object specific to APS JSON version.
    /// </summary>
    /// <param name="jsonToken">JSON data being parsed.</param>
    internal abstract void ParseAPSJSON(JToken jsonToken);

    /// <summary>
    /// Serialize as HFDM version JSON with optional TypeID specification.
    /// </summary>
    /// <param name="includeTypeId"></param>
    /// <returns></returns>
    internal abstract JObject ToChangeSetJSON(bool includeTypeId = false);

    /// <summary>
    /// Serialize as standard APS JSON version with optional TypeID specification.
    /// </summary>
    /// <param name="includeTypeId"></param>
    /// <returns></returns>
    internal abstract JObject ToAPSJSON(bool includeTypeId = false);
    #endregion Parsing

    #region Public properties

    /// <summary>
    /// Gets/Sets the design data being manipulated.
    /// The type is expected to be the exact same type as the current object's TypeId.
    /// </summary>
    public PrimitivesAPI.Base? Data { get; set; }
    #endregion

    #region Standard parsing methods

    /// <summary>
    /// Parsing function for changeset version strings.
    /// </summary>
    /// <param name="version">Version of the JSON being parsed.</param>
    /// <param name="jsonToken">JSON data being parsed.</param>
    public virtual void Parse(string version, JToken jsonToken)
    {
        // Parses with the default format specification, so callers that give only a version get
        // that format.
        Parse(version, jsonToken, DefaultJSONFormatSpec);
    }

    /// <summary>
    /// Parsing function for JSON version strings with support for format specification overrides.
    /// </summary>
    /// <param name="version">Version of the JSON being parsed.</param>
    /// <param name="jsonToken">JSON data being parsed.</param>
    /// <param name="formatSpec">Content format requirements.</param>
    public virtual void Parse(string version, JToken jsonToken, JSONFormatSpecification formatSpec)
    {
        // Any specification other than APSJSON is treated as change-set JSON, so adding a new
        // format needs a new branch here.
        if (formatSpec == JSONFormatSpecification.APSJSON)
        {
            ParseAPSJSON(jsonToken);
        }
        else //Currently only have ChangeSet and APSJSON as choices
        {
            ParseChangeSetJSON(version, jsonToken);
        }
    }

    /// <summary>
    /// Parsing function with implicit JSON version determination.
    /// </summary>
    /// <param name="json">Serialized JSON string.</param>
    public virtual void Parse(string json)
    {
        // Only syntax errors are wrapped here; version and content errors come from the parse
        // methods of the concrete types.
        JObject jsonObj;
        try
        {
            jsonObj = JObject.Parse(json);
        }
        catch (Exception ex)
        {
            throw new JSONParseException("Error parsing JSON string for \"" + GetType().Name + "\"", ex);
        }

        // The version comes from this type's own TypeId, so a string parsed this way is always
        // read as the current version of the type.
        Parse(TypeId.Version, jsonObj);
    }

    /// <summary>
    /// Serialize as HFDM version JSON with optional TypeID specification.
    /// </summary>
    /// <param name="includeTypeId"></param>
    /// <returns></returns>
    public virtual JObject ToJSON(bool includeTypeId = false)
    {
        // Shares the default specification with Parse(string, JToken), so default output can be
        // parsed back by default.
        return ToJSON(DefaultJSONFormatSpec, includeTypeId);
    }

    /// <summary>
    /// Serialize as specified JSON version with optional TypeID specification.
    /// </summary>
    /// <param name="version"></param>
    /// <param name="includeTypeId"></param>
    /// <returns></returns>
    public JObject ToJSON(JSONFormatSpecification version, bool includeTypeId = false)
    {
        if (version == JSONFormatSpecification.APSJSON)
        {
            return ToAPSJSON(includeTypeId);
        }

        //Currently the only other option is ChangeSet version
        return ToChangeSetJSON(includeTypeId);
    }

    /// <summary>
    /// Returns a JSON string representation of the object.
    /// Uses full JSON serialization supporting TypeID values.
    /// </summary>
    /// <returns>String representation of the object.</returns>
    public override string ToString()
    {
        return ToString(false);
    }

    /// <summary>
    /// Returns a JSON string of the object.
    /// </summary>
    /// <param name="includeTypeId">Include the TypeID decorator in the serialization.</param>
    /// <returns>String representation of the object.</returns>
    public string ToString(bool includeTypeId)
    {
        // Indented formatting is meant for display; with the default includeTypeId of false the
        // type decorator is left out.
        return JsonConvert.SerializeObject(ToJSON(includeTypeId), Formatting.Indented);
    }

    /// <summary>
    /// Base object equality.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Returns true for equality.</returns>
    public override bool Equals(object? obj)
    {
        // Subclasses that compare values must override this; calling it on a type that does not
        // override it throws.
        throw new NotImplementedException();
    }
    #endregion
}
