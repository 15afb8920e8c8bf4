using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design;

/// <summary>
/// Specifies an array of Surface objects.
/// </summary>
internal class SurfaceArray : GeometryArray<Geometry.Surface>
{
    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    public SurfaceArray()
    { }

    /// <summary>
    /// Array with JSON token parsing.
    /// </summary>
    /// <param name="jsonToken"></param>
    /// <param name="propName"></param>
    public SurfaceArray(JToken jsonToken, string propName)
        : base(jsonToken, propName)
    {
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Gets the JSON ID type data.
    /// </summary>
    public static string PropertyName => DXTypes.Ids.Surface.FullArrayId;
    #endregion
}
