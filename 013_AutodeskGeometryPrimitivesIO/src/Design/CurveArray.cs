/*
 * Internal GeometryArray of Curve items whose PropertyName returns the full array id of the Curve
 * type.
 */
using Autodesk.GeometryPrimitives.IO.Geometry;
using Autodesk.GeometryPrimitives.IO.JSON;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryPrimitives.IO.Design
{
    internal class CurveArray : GeometryArray<Curve>
    {
        public CurveArray()
        { }

        public CurveArray(JToken jsonToken, string propName) : base(jsonToken, propName)
        { }

        public static string PropertyName => DXTypes.Ids.Curve.FullArrayId;
    }
}
