using Autodesk.GeometryUtilities.PrimitivesAPI;
using System.Collections.Generic;

namespace Autodesk.GeometryUtilities.MeshAPI
{
    /// <summary>
    /// Represents a single 3-sided face in a mesh.
    /// </summary>
    public class Face
    {
        /// <summary>
        /// Never null: the setter swaps a null list for an empty one, so readers can use Count
        /// without a null check.
        /// </summary>
        private List<int> _corners = new List<int>();
        public Face()
        {
        }
        /// <summary>
        /// Gets the vertex corner indices that define the polygon for this mesh face.
        /// Each number is an index into a vertices array. Counter-clockwise is positive.
        /// </summary>
        public List<int> Corners
        {
            get
            {
                return _corners;
            }
            set
            {
                _corners = value ?? new List<int>();
            }
        }

        /// <summary>
        /// The normal of each vertex (aka corner) of this face.
        /// Normals are optional and may be empty. For providing per-vertex normals to make a FaceType.Flat mesh appear to be FaceType.Smooth.
        /// </summary>
        
        private List<Normal> normals = new List<Normal>();
        /// <summary>
        /// Per-corner normals; when present, Validate expects exactly one per corner, so three for
        /// a triangle.
        /// </summary>
        public List<Normal> Normals
        {
            get
            {
                return normals;
            }
            set
            {
                normals = value ?? new List<Normal>();
            }

        }

        /// <summary>
        /// Color for this mesh face.
        /// If no color is specified, it will be rendered using the mesh color.
        /// </summary>
        public Color FaceColor { get; set; }

        /// <summary>
        /// Ensures that this face is ok according to its type.
        /// </summary>      
        public void Validate(bool shouldHaveNormals)
        {
            // Only triangles pass, although the binary format stores any corner count per face.
            if(Corners.Count!=3)
                throw new ValidateGeometryException("Face must be a triangle.");

            // Normals must be all or nothing: exactly three when required, none otherwise; a
            // partial set is rejected either way.
            if (shouldHaveNormals)
            {
                if (Normals.Count != 3)
                {
                    throw new ValidateGeometryException("Face should have a normal for each vertex.");
                }
            }
            else
            {
                if (Normals.Count != 0)
                {
                    throw new ValidateGeometryException("Face should not have normals.");
                }
            }
        }
    }
}
