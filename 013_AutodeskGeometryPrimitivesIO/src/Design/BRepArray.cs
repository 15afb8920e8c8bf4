/*
 * A GeometryArray of BRep items that exposes the full array id of the BRep type as PropertyName.
 */
using Autodesk.GeometryPrimitives.IO.JSON;
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryPrimitives.IO.Design
{
    public class BRepArray : GeometryArray<BRep>
    {
        public BRepArray()
        { }

        public BRepArray(JToken jsonToken, string propName) : base(jsonToken, propName)
        { }

        public static string PropertyName => DXTypes.Ids.BRep.FullArrayId;
    }
}
