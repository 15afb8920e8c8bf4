using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design;

/// <summary>
/// Represents mesh geometry primitives with binary data.
/// Currently the <see cref="BinaryGeometry.Identifier"/> value is used only for serialization/deserialization
/// code in this assembly. In the future the ability to specify a unique identifier on the object will allow
/// the direct use of stand-along binary primitives.
/// </summary>
public class Mesh : BinaryGeometry
{
    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    public Mesh()
    {
    }

    /// <summary>
    /// Constructor with JSON parsing.
    /// </summary>
    /// <param name="json"></param>
    public Mesh(string json)
        : base(json)
    {
    }

    /// <summary>
    /// Optional constructor with initial JR VSON parsing.
    /// </summary>
    /// <param name="version"></param>
    /// <param name="jsonToken"></param>
    public Mesh(string version, JToken jsonToken)
        : base(version, jsonToken)
    {
    }

    #endregion Constructors

    #region Base geometry properties

    /// <summary>
    /// Gets or sets underlying mesh object.
    /// </summary>
    public new DX.Mesh Data
    {
        // The cast throws if base.Data holds some other primitive type, so Data must be a DX.Mesh
        // or null.
        get => (DX.Mesh)base.Data;
        set => base.Data = value;
    }

    /// <summary>
    /// Gets the JSON ID type data.
    /// </summary>
    public override TypeId TypeId => DXTypes.Ids.Mesh;

    #endregion Base geometry properties

    #region JSON parsing overrides

    ///<inheritdoc/>
    internal override void ParseChangeSetJSON(string version, JToken jsonToken)
    {
        // Data must be a mesh before the base parser runs, because the base fills in the existing
        // object instead of creating one.
        Data = new DX.Mesh();

        base.ParseChangeSetJSON(version, jsonToken);
    }

    #endregion JSON parsing overrides
}

/// <summary>
/// Specifies an array of Mesh objects.
/// </summary>
internal class MeshArray : GeometryArray<Mesh>
{
    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    public MeshArray()
    { }

    /// <summary>
    /// Array with JSON token parsing.
    /// </summary>
    /// <param name="jsonToken"></param>
    /// <param name="propName"></param>
    public MeshArray(JToken jsonToken, string propName)
        : base(jsonToken, propName)
    {
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Gets the JSON ID type data.
    /// </summary>
    public static string PropertyName => DXTypes.Ids.Mesh.FullArrayId;
    #endregion
}
