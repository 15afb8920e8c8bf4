using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry;

/// <summary>
/// Class for serializing/deserializing geometry JSON data.
/// </summary>
public class GeometryData : Geometry
{
    /// <summary>  
    /// Constructor for serializing geometry JSON data.  
    /// </summary>  
    public GeometryData() : base() { }

    /// <summary>  
    /// Constructor for deserializing geometry JSON data.  
    /// </summary>  
    public GeometryData(string json): base()
    {
        Parse(json);
    }

    /// <summary>  
    /// Constructor for deserializing geometry JSON data.  
    /// </summary>  
    public GeometryData(string version, JToken jsonToken) : base()
    {
        Parse(version, jsonToken);
    }

    /// <summary>
    /// JSON TypeId of the geometry enclosed in a GeometryData component.
    /// </summary>
    public TypeId GeometryTypeId
    {
        get; set;
    }

    /// <summary>
    /// Type Id of a Geometry Data component.
    /// </summary>
    public override TypeId TypeId => DXTypes.Ids.GeometryData;

    /// <summary>
    /// Parse a JToken reference in over the changeset format.
    /// </summary>
    /// <param name="version">Version of the JSON schema we are parsing.</param>
    /// <param name="jsonToken">Raw JSON object containing the changeset data format.</param>
    internal override void ParseChangeSetJSON(string version, JToken jsonToken)
    {
        if (version == VERSION_1_0_0 || version == VERSION_2_0_0)
        {
            try
            {
                 // The "geometry" object must hold exactly two properties: the platform changeset
                 // marker and the geometry type id, in either order.
                 JObject geometryObject = jsonToken["geometry"] as JObject;
                 if (geometryObject == null)
                    throw new JSONParseException($"Error parsing geometry type from \"{GetType().Name}\".");
                 // Anything other than two properties is rejected, so neither name can be absent
                 // and no extra entry is allowed.
                 if (geometryObject.Properties().Count() != 2)
                    throw new JSONParseException($"Error parsing geometry type from \"{GetType().Name}\".");
                 var callName =  geometryObject.Properties().ElementAt(0);
                 var geomName =  geometryObject.Properties().ElementAt(1);
                 // Whichever of the two property names is not the platform changeset marker
                 // becomes the geometry type id. If neither is the marker, the first name is used.
                 GeometryTypeId = DXTypes.Ids.AdskPlatformChangeset == callName.Name ? new TypeId(geomName.Name) : new TypeId(callName.Name);           
            }
            catch (Exception e)
            {
                throw new JSONParseException($"Error parsing \"{GetType().Name}\" JSON.", e);
            }
        }
        else
        {
            throw new JSONVersionException($"Unknown version parsing \"{GetType().Name}\" JSON.");
        }        
    }
   
    /// <summary>
    /// Serialize to a changeset format JSON string.
    /// </summary>
    internal override JObject ToChangeSetJSON(bool includeTypeId = false)
    {
        // Without a type id there is no key to write the geometry entry under.
        if (this.GeometryTypeId is null) { throw new JSONSerializeException("No geometry type id specified for the component."); }
        var result = new JObject()
        {
            ["geometry"] = new JObject()
            {
                [DXTypes.Ids.AdskPlatformChangeset.FullId] = new JObject() {["binaryFormat"] = new JObject() },
                [this.GeometryTypeId.FullId] = new JObject() { ["geometryTypeId"] = new JObject() },
            },
        };

        return result.ConditionallyType(TypeId, includeTypeId);
    }

    /// <summary>
    /// Test geometry data members for equality.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is not GeometryData o) { return false; }
        // Only the type id is compared; the equality used is TypeId's == operator.
        return this.GeometryTypeId == o.GeometryTypeId;
    }

    internal override void ParseAPSJSON(JToken jsonToken)
    {
        throw new NotSupportedException("APS JSON is not supported for \"" + GetType().Name + "\".");
    }

    internal override JObject ToAPSJSON(bool includeTypeId = false)
    {
        throw new NotSupportedException("APS JSON is not supported for \"" + GetType().Name + "\".");
    }
}
