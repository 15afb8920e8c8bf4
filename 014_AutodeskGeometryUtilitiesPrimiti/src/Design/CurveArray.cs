using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using Newtonsoft.Json.Linq;
using DXTypes = Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.DXTypes;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design
{
    // Declared here to win over the core type of this name in the enclosing namespace.
    using Curve = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry.Curve;

    /// <summary>
    /// List of curves stored as a typed array under PropertyName.
    /// </summary>
    internal class CurveArray : GeometryArray<Curve>
    {
        #region Constructors

        public CurveArray() { }

        public CurveArray(JToken jsonToken, string propName) : base(jsonToken, propName) { }
        #endregion

        #region Properties
        /// <summary>
        /// Key used for curve arrays in the change-set format.
        /// </summary>
        public static string PropertyName => DXTypes.Ids.Curve.FullArrayId;
        #endregion
    }
}
