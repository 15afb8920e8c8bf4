using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components;

/// <summary>
/// Supports identifying BaseComponent objects.
/// Note that this is not an exact representation of a BaseComponent object in on the axiom server.
/// </summary>
public class BaseComponent : Base
{
    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    public BaseComponent()
    {
    }

    /// <summary>
    /// Constructor with initial JSON parsing.
    /// </summary>
    /// <param name="json"></param>
    public BaseComponent(string json)
    {
        Parse(json);
    }

    /// <summary>
    /// Constructor with initial JR VSON parsing.
    /// </summary>
    /// <param name="version"></param>
    /// <param name="jsonToken"></param>
    public BaseComponent(string version, JToken jsonToken)
    {
        Parse(version, jsonToken);
    }

    #endregion Constructors

    /// <summary>
    /// Gets the JSON ID type data.
    /// </summary>
    public override TypeId TypeId => DXTypes.Ids.BaseComponent;

    /// <summary>
    /// Gets or sets source id.
    /// </summary>
    public string SourceId { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets name.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets revision.
    /// </summary>
    public string Revision { get; set; } = string.Empty;

    #region JSON parsing overrides

    ///<inheritdoc/>
    internal override void ParseChangeSetJSON(string version, JToken jsonToken)
    {
        // Versions 1.0.0 and 2.0.0 share one layout; any other version string throws
        // JSONVersionException.
        if (version == VERSION_1_0_0 ||
            version == VERSION_2_0_0)
        {
            try
            {
                // All three fields sit under the string-typed block of "objectInfo"; a missing
                // container throws and is wrapped, while a missing field becomes null.
                SourceId = (string)jsonToken["objectInfo"][DXTypes.Ids.String.FullId]["sourceId"];
                Name = (string)jsonToken["objectInfo"][DXTypes.Ids.String.FullId]["name"];
                Revision = (string)jsonToken["objectInfo"][DXTypes.Ids.String.FullId]["revision"];
            }
            catch (Exception ex)
            {
                throw new JSONParseException("Error parsing \"" + GetType().Name + "\" JSON.", ex);
            }
        }
        else
        {
            throw new JSONVersionException("Unknown version parsing \"" + GetType().Name + "\" JSON.");
        }
    }

    ///<inheritdoc/>
    internal override JObject ToChangeSetJSON(bool includeTypeId = false)
    {
        // Writes the same "objectInfo" layout the parser reads, so the three strings round trip;
        // the defaults give empty strings.
        return new JObject()
        {
            ["objectInfo"] = new JObject()
            {
                [DXTypes.Ids.String.FullId] =
                new JObject()
                {
                    ["sourceId"] = SourceId,
                    ["name"] = Name,
                    ["revision"] = Revision
                }
            }
        }.ConditionallyType(TypeId, includeTypeId);
    }
    #endregion JSON parsing overrides


    #region APS Serialization overrides

    ///<inheritdoc/>
    internal override void ParseAPSJSON(JToken jsonToken)
    {
        throw new NotImplementedException();
    }

    ///<inheritdoc/>
    internal override JObject ToAPSJSON(bool includeTypeId = false)
    {
        throw new NotImplementedException();
    }
    #endregion
}
