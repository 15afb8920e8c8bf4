using Autodesk.GeometryUtilities.PrimitivesAPI;
using System.Collections.Generic;

namespace Autodesk.GeometryUtilities.MeshAPI
{
    /// <summary>
    /// A polygon mesh: vertices, and faces whose corners index them.
    /// </summary>
    public class Mesh : Geometry
    {
        public Mesh()
        {
        }

        /// <summary>
        /// Identifier of the mesh; carried through the binary format.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Color of the whole mesh; faces without their own color are rendered with it.
        /// </summary>
        public Color MeshColor { get; set; }

        /// <summary>
        /// Whether color information is wanted in the output written from this mesh.
        /// </summary>
        public bool WantOutputColorInfo { get; set; }

        /// <summary>
        /// Vertices of the mesh, indexed by the face corners.
        /// </summary>
        public List<Vertex> Vertices { get; set; } = new List<Vertex>();

        /// <summary>
        /// Faces of the mesh.
        /// </summary>
        public List<Face> Faces { get; set; } = new List<Face>();

        /// <summary>
        /// Checks every face; the first face decides whether all faces carry normals.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            bool shouldHaveNormals = Faces.Count > 0 && Faces[0].Normals.Count > 0;
            foreach (Face face in Faces)
            {
                face.Validate(shouldHaveNormals);
            }
        }
    }
}
