using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design;

/// <summary>
/// Represents a container of geometry primitives with binary data.
/// </summary>
/// <remarks>
/// Currently the <see cref="BinaryGeometry.Identifier"/> value is used only for serialization/deserialization
/// code in this assembly. In the future the ability to specify a unique identifier on the object will allow
/// the geometry container to be used with component based geometry when the data is only available in a serialized
/// form.
/// </remarks>
public class GeometryContainer : BinaryGeometry
{
    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    public GeometryContainer()
    {
    }

    /// <summary>
    /// Constructor with JSON parsing.
    /// </summary>
    /// <param name="json"></param>
    public GeometryContainer(string json)
    {
        // Parsing runs through Base.Parse, which reads the JSON string and dispatches with the
        // version from TypeId, so an unsupported version throws JSONVersionException.
        Parse(json);
    }

    /// <summary>
    /// Constructor with JSON object parsing.
    /// </summary>
    /// <param name="version"></param>
    /// <param name="jsonObj"></param>
    public GeometryContainer(string version, JObject jsonObj)
    {
        // Dispatches on the default format specification, so only the change-set path is reached
        // unless a caller chooses APS JSON.
        Parse(version, jsonObj);
    }

    #endregion

    #region Base geometry properties

    /// <summary>
    /// Gets or sets underlying GeometryContainer object. This property can safely be null.
    /// </summary>
    public new DX.GeometryContainer Data
    {
        get => (DX.GeometryContainer)base.Data;
        set => base.Data = value;
    }

    /// <summary>
    /// Gets the JSON ID type data.
    /// </summary>
    public override TypeId TypeId => DXTypes.Ids.GeometryContainer;

    #endregion

    #region Serialization overrides

    ///<inheritdoc/>
    internal override void ParseChangeSetJSON(string version, JToken jsonToken)
    {
        // The token must be an object holding a "geometry" object; anything else fails the cast
        // before the version is checked, and so escapes the JSONParseException wrapping.
        JObject geoJson = (JObject)jsonToken["geometry"];

        // Versions 1.0.0 and 2.0.0 share one layout; any other version string is rejected, not
        // parsed on a best-effort basis.
        if (version == VERSION_1_0_0 ||
            version == VERSION_2_0_0)
        {
            try
            {
                // A fresh container replaces any earlier Data, so parsing twice never accumulates
                // primitives from both inputs.
                Data = new DX.GeometryContainer();

                //Parse curves;
                if (geoJson.ContainsKey(CurveArray.PropertyName))
                {
                    // Each kind of primitive is optional; a missing array key leaves that
                    // collection empty rather than failing.
                    foreach (var curve in new CurveArray(
                                 geoJson[CurveArray.PropertyName], "curves"))
                    {
                        Data.Curves.Add(curve.Data);
                    }
                }

                //Parse points
                if (geoJson.ContainsKey(PointArray.PropertyName))
                {
                    foreach (var point in new PointArray(
                                 geoJson[PointArray.PropertyName], "points"))
                    {
                        Data.Points.Add(point.Data);
                    }
                }

                //Parse surfaces
                if (geoJson.ContainsKey(SurfaceArray.PropertyName))
                {
                    foreach (var surface in new SurfaceArray(
                                 geoJson[SurfaceArray.PropertyName], "surfaces"))
                    {
                        Data.Surfaces.Add(surface.Data);
                    }
                }

                //Parse breps
                if (geoJson.ContainsKey(BRepArray.PropertyName))
                {
                    foreach (var brep in new BRepArray(
                                 geoJson[BRepArray.PropertyName], "breps"))
                    {
                        Data.BReps.Add(brep.Data);
                    }
                }

                //Parse meshes
                if (geoJson.ContainsKey(MeshArray.PropertyName))
                {
                    foreach (var mesh in new MeshArray(
                                 geoJson[MeshArray.PropertyName], "polygonmeshes"))
                    {
                        Data.Meshes.Add(mesh.Data);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in any of the five arrays is wrapped here, so the inner exception
                // carries the real cause whatever the message says.
                throw new JSONParseException("Error parsing point JSON.", ex);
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
        // The property notes that Data may be null, but serialization refuses it because there
        // would be no geometry to write.
        if (Data == null)
        {
            throw new JSONSerializeException("Null data object on serialization.");
        }

        JObject geoJson = new JObject();

        //Serialize curves
        CurveArray curveSet = new CurveArray();
        foreach (var curve in Data.Curves)
        {
            // Curves and surfaces convert through ToIOObject, while points, breps and meshes are
            // wrapped directly, so each kind has its own wrapper type.
            curveSet.Add((Geometry.Curve)curve.ToIOObject());
        }
        // Empty collections are left out of the output, matching the parser, which treats a
        // missing key as empty.
        if (curveSet.Count > 0)
            geoJson[CurveArray.PropertyName] = curveSet.ToHFDMArray("curves");

        //Serialize points
        PointArray pointSet = new PointArray();
        foreach (var point in Data.Points)
        {
            pointSet.Add(new Geometry.Point() { Data = point });
        }
        if (pointSet.Count > 0)
            geoJson[PointArray.PropertyName] = pointSet.ToHFDMArray("points");

        //Serialize surfaces
        SurfaceArray surfaceSet = new SurfaceArray();
        foreach (var surface in Data.Surfaces)
        {
            surfaceSet.Add((Geometry.Surface)surface.ToIOObject());
        }

        if (surfaceSet.Count > 0)
            geoJson[SurfaceArray.PropertyName] = surfaceSet.ToHFDMArray("surfaces");

        //Serialize Breps
        BRepArray brepSet = new BRepArray();
        foreach (var brep in Data.BReps)
        {
            brepSet.Add(new BRep() { Data = brep });
        }
        if (brepSet.Count > 0)
            geoJson[BRepArray.PropertyName] = brepSet.ToHFDMArray("breps");

        //Serialize meshes
        MeshArray meshSet = new MeshArray();
        foreach (var mesh in Data.Meshes)
        {
            meshSet.Add(new Mesh() { Data = mesh });
        }
        if (meshSet.Count > 0)
            geoJson[MeshArray.PropertyName] = meshSet.ToHFDMArray("polygonmeshes");

        // Everything is nested under "geometry", the same key ParseChangeSetJSON reads, so output
        // parses back round trip.
        return new JObject() { ["geometry"] = geoJson }.ConditionallyType(TypeId, includeTypeId);
    }
    #endregion

    #region Object identity overrides

    ///<inheritdoc/>
    public override bool Equals(object obj)
    {
        if (obj is not GeometryContainer other)
        {
            return false;
        }

        // Compares the underlying Data with ==, so the outcome depends on how DX.GeometryContainer
        // defines that operator.
        return Data == other.Data;
    }
    #endregion

    #region Validation

    ///<inheritdoc/>
    public override void Validate()
    {
        ((PrimitivesAPI.Geometry)Data).Validate();
    }
    #endregion

    #region APS Serialization overrides

    ///<inheritdoc/>
    internal override void ParseAPSJSON(JToken jsonToken)
    {
        // Only the change-set format is supported; asking for APS JSON throws.
        throw new NotImplementedException();
    }

    ///<inheritdoc/>
    internal override JObject ToAPSJSON(bool includeTypeId = false)
    {
        throw new NotImplementedException();
    }
    #endregion
}
