using Newtonsoft.Json.Linq;

namespace Autodesk.GeometryToolkit
{
    /// <summary>
    /// Represents configuration options for converting a B-Rep (boundary representation) geometry to a mesh, including tolerances for surface accuracy, normal deviation, edge length, and grid aspect ratio.
    /// </summary>
    /// <remarks>Use this class to customize how B-Rep geometry is tessellated into a mesh. All properties are 
    /// expressed in the native units of the geometry model. Adjust these values to balance between mesh fidelity and 
    /// performance.</remarks>
    public class BRepToMeshOptions
    {
        /// <summary>
        /// The deviation of the mesh from the B-Rep should be lower than this distance.
        /// </summary>
        public double SurfaceTolerance { get; set; }

        /// <summary>
        /// The angle between two sides of a triangle of the resulting mesh should be smaller than 2 * M_PI * normaltol, it means the triangulation error due to normal deviation is invisible for normaltol &lt; 0.01 (0.0017 * 2 PI). Normal tolerance must be in the range &lt;0;0.5). It is disabled by value 0.5.
        /// </summary>
        public double NormalTolerance { get; set; }

        /// <summary>
        /// Specifies max length of edge giving user better control on smoothness of resulting mesh.
        /// Max edge length is only applied to the internal parts of the surface, it does not affect size of edges on the boundary.
        /// Max edge length is in the native units of the B-Rep model.
        /// </summary>
        public double MaxEdgeLength { get; set; }

        /// <summary>
        /// Grid aspect ratio used when performing faceting on parametric surfaces.
        /// The default value is not serialized, which leaves the aspect ratio ignored.
        /// </summary>
        public double GridAspectRatio { get; set; }

        /// <summary>
        /// These defaults act as "not set" markers: ToJSON compares against exactly these values
        /// and leaves out any property that still holds its default.
        /// </summary>
        public BRepToMeshOptions()
        {
            this.SurfaceTolerance = -1;
            this.NormalTolerance = 15;
            this.MaxEdgeLength = 0;
            this.GridAspectRatio = -1;
        }

        /// <summary>
        /// Converts the B-Rep to mesh options to a JSON object representation.
        /// </summary>
        /// <remarks>Only properties whose values differ from their defaults are included in the resulting JSON object.</remarks>
        /// <returns>A JObject that encapsulates the serialized state of the BRepToMeshOptions instance.</returns>
        public JObject ToJSON()
        {
            JObject jObj = new JObject();
            // The comparisons are exact double equality, so a value that only rounds to -1 (for
            // example -1.0000001) is still serialized.
            if (SurfaceTolerance != -1)
            {
                jObj["surface-tolerance"] = SurfaceTolerance;
            }
            if (NormalTolerance != 15)
            {
                jObj["normal-tolerance"] = NormalTolerance;
            }
            if (MaxEdgeLength != 0)
            {
                jObj["max-edge-length"] = MaxEdgeLength;
            }
            if (GridAspectRatio != -1)
            {
                jObj["grid-aspect-ratio"] = GridAspectRatio;
            }
            // If every property is still at its default, the result is an empty object, not null.
            return jObj;
        }
    }
}
