using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design;

/// <summary>
/// Specifies an array of Point objects.
/// </summary>
internal class PointArray : GeometryArray<Geometry.Point>
{
    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    public PointArray()
    { }

    /// <summary>
    /// Array with JSON token parsing.
    /// </summary>
    /// <param name="jsonToken"></param>
    /// <param name="propName"></param>
    public PointArray(JToken jsonToken, string propName)
        : base(jsonToken, propName)
    {
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Gets the JSON ID type data.
    /// </summary>
    public static string PropertyName => DXTypes.Ids.Point.FullArrayId;
    #endregion
}
