/*
 * Abstract base for curve readers and writers; its Data narrows the inherited value to the curve
 * data type, casting on read.
 */
using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryPrimitives.IO.Geometry
{
    using Data;
    using Newtonsoft.Json;

    public abstract class Curve : Geometry
    {
        public Curve()
        {
        }

        public new Data.Curve Data
        {
            get { return (Data.Curve)base.Data; }
            set { base.Data = value; }
        }
    }
}
