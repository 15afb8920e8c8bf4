using Autodesk.GeometryPrimitives.IO.Components;

namespace Autodesk.GeometryPrimitives.IO.Geometry
{
    /// <summary>
    /// Base class for all geometry in the IO namespace.
    /// </summary>
    public abstract class Geometry : Base
    {
        /// <summary>
        /// Narrows the base Data to Data.Geometry; the cast throws if base.Data holds some other
        /// type.
        /// </summary>
        public new Data.Geometry Data
        {
            get { return (Data.Geometry)base.Data; }
            set { base.Data = value; }
        }

        /// <summary>
        /// Does nothing by default, so geometry that does not override it always passes.
        /// </summary>
        public virtual void Validate()
        {

        }
    }
}
