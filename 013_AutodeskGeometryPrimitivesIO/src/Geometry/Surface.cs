/*
 * Abstract base for surface geometry such as Plane, narrowing Data to the Surface data type by
 * casting on read.
 */
using DXDataType = Autodesk.GeometryPrimitives.Data.Surface;

namespace Autodesk.GeometryPrimitives.IO.Geometry
{
    public abstract class Surface : Geometry
    {
        public Surface()
        {
        }

        new public DXDataType Data
        {
            get { return (DXDataType)base.Data; }
            set { base.Data = value; }
        }
    }
}
