using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components;

/// <summary>
/// Supports identifying Geometry objects.
/// </summary>
public class GeometryComponent : Base
{
    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    public GeometryComponent()
    {
    }

    /// <summary>
    /// Constructor with geometry argument.
    /// </summary>
    /// <param name="geometry">Geometry object for the component.</param>
    public GeometryComponent(Geometry.Geometry geometry)
    {
        Geometry = geometry;
    }

    /// <summary>
    /// Constructor with initial JSON parsing.
    /// </summary>
    /// <param name="json"></param>
    public GeometryComponent(string json)
    {
        Parse(json);
    }

    /// <summary>
    /// Constructor with initial JR VSON parsing.
    /// </summary>
    /// <param name="version"></param>
    /// <param name="jsonToken"></param>
    public GeometryComponent(string version, JToken jsonToken)
    {
        Parse(version, jsonToken);
    }

    #endregion Constructors

    #region Geometry component properties

    /// <summary>
    /// Gets or sets underlying geometry object.
    /// </summary>
    public Geometry.Geometry? Geometry
    { get; set; }

    /// <summary>
    /// Gets the JSON ID type data.
    /// </summary>
    public override TypeId TypeId => DXTypes.Ids.GeometryComponent;

    #endregion Geometry component properties

    #region JSON parsing overrides

    ///<inheritdoc/>
    internal override void ParseChangeSetJSON(string version, JToken jsonToken)
    {
        if (version == VERSION_1_0_0 ||
            version == VERSION_2_0_0)
        {
            try
            {
                // The factory decides the concrete geometry type from the contents of "geometry";
                // this method does not check that type.
                Geometry = ObjectFactory.ParseGeometry(jsonToken["geometry"]);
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
        // A component without geometry cannot be written, because the output key is taken from the
        // geometry's TypeId.
        if (Geometry == null)
        {
            throw new JSONSerializeException("No geometry primitive specified for the component.");
        }

        return new JObject()
        {
            ["geometry"] =
            new JObject()
            {
                [Geometry.TypeId.FullId] = Geometry.ToChangeSetJSON(false)
            }
        }.ConditionallyType(TypeId, includeTypeId);
    }
    #endregion JSON parsing overrides


    #region Object identity overrides

    ///<inheritdoc/>
    public override bool Equals(object? obj)
    {
        if (obj is not GeometryComponent other)
        {
            return false;
        }

        // Two components without geometry are equal; otherwise a null Geometry on either side is
        // unequal, and two geometries are compared with the geometry's Equals.
        return object.Equals(Geometry, other.Geometry);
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
