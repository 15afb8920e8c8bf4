/*
 * Holds a binary data reference in the inherited Data slot and converts it to and from change-set
 * JSON. Parsing replaces Data with a new object built from a "binary_reference" node, where the id
 * and revision sit under the String type key and start and end sit under the Uint32 type key.
 * Serializing writes that same layout back and requires Data to be set.
 */
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components;

/// <summary>
/// Supports identifying uploaded binary data.
/// </summary>
public class BinaryReferenceComponent : Base
{
    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    public BinaryReferenceComponent()
    {
    }

    /// <summary>
    /// Constructor with initial JSON parsing.
    /// </summary>
    /// <param name="json"></param>
    public BinaryReferenceComponent(string json)
    {
        Parse(json);
    }

    /// <summary>
    /// Constructor with initial JR VSON parsing.
    /// </summary>
    /// <param name="version"></param>
    /// <param name="jsonToken"></param>
    public BinaryReferenceComponent(string version, JToken jsonToken)
    {
        Parse(version, jsonToken);
    }

    #endregion Constructors

    /// <summary>
    /// Gets or sets object data.
    /// </summary>
    public new DX.BinaryReferenceComponent? Data
    {
        // The base Data can hold any PrimitivesAPI.Base. A null passes through this cast, but any
        // other type throws InvalidCastException.
        get => (DX.BinaryReferenceComponent)base.Data;
        set => base.Data = value;
    }

    /// <summary>
    /// Gets the JSON ID type data.
    /// </summary>
    public override TypeId TypeId => DXTypes.Ids.BinaryReferenceComponent;

    #region JSON parsing overrides

    ///<inheritdoc/>
    internal override void ParseChangeSetJSON(string version, JToken jsonToken)
    {
        // Both accepted versions share one layout. Any other version throws JSONVersionException
        // before the token is read.
        if (version == VERSION_1_0_0 ||
            version == VERSION_2_0_0)
        {
            // A missing key or a wrong value type makes the chained lookups or casts throw. The
            // error is rewrapped as JSONParseException with the original as its inner exception.
            try
            {
                string id = (string)jsonToken["binary_reference"][DXTypes.Ids.String.FullId]["id"];
                string revision = (string)jsonToken["binary_reference"][DXTypes.Ids.String.FullId]["revision"];
                // The values live under the Uint32 key but are read as int, so a value above
                // int.MaxValue fails the cast and ends in the catch below.
                int end = (int)jsonToken["binary_reference"][DXTypes.Ids.Uint32.FullId]["end"];
                int start = (int)jsonToken["binary_reference"][DXTypes.Ids.Uint32.FullId]["start"];

                // Data is assigned only after all four reads succeed, so a failed parse leaves the
                // previous Data in place.
                Data = new DX.BinaryReferenceComponent() { Id = id, Revision = revision, Start = start, End = end };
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
        if (Data == null)
        {
            throw new JSONSerializeException("Null data object on serialization.");
        }

        // A null Id or Revision is written as an empty string, so all four keys that parsing reads
        // are always present.
        return new JObject()
        {
            ["binary_reference"] = new JObject()
            {
                [DXTypes.Ids.String.FullId] =
                new JObject()
                {
                    ["id"] = Data.Id ?? string.Empty,
                    ["revision"] = Data.Revision ?? string.Empty
                },
                [DXTypes.Ids.Uint32.FullId] =
                new JObject()
                {
                    ["end"] = Data.End,
                    ["start"] = Data.Start
                }
            }
        }.ConditionallyType(TypeId, includeTypeId);
    }
    #endregion JSON parsing overrides


    #region Object identity overrides

    ///<inheritdoc/>
    public override bool Equals(object? obj)
    {
        // Null or any other component type is never equal.
        if (obj is not BinaryReferenceComponent other)
        {
            return false;
        }

        return Data == other.Data;
    }
    #endregion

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
