/*
 * Base for surface geometry wrappers; it retypes the inherited Data as surface data, casting on
 * read and storing into the base on write.
 */
using Newtonsoft.Json.Linq;
using GUPrimitiveAPI = Autodesk.GeometryUtilities.PrimitivesAPI;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry
{
  public abstract class Surface : Geometry
  {
    #region Constructors

    public Surface() : base()
    { }
    #endregion

    public new GUPrimitiveAPI.Surface Data
    {
      get { return (GUPrimitiveAPI.Surface)base.Data; }

      set { base.Data = value; }
    }
  }
}
