using System;
using Autodesk.GeometryUtilities.PrimitivesAPI;

namespace Autodesk.GeometryUtilities.BRepAPI
{
    /// <summary>
    /// Represents a 3D body of the B-Rep
    /// </summary>
    public class Body : TopologicalEntity
    {
        /// <summary>
        /// Collection of vertices of the body
        /// </summary>
        public TopologyCollection<Vertex> Vertices { get; } = new TopologyCollection<Vertex>();

        /// <summary>
        /// Collection of edges that represent geometrical edges of the body
        /// </summary>
        public TopologyCollection<Edge> Edges { get; } = new TopologyCollection<Edge>();

        /// <summary>
        /// Collection of lumps of the body. 
        /// </summary>
        public TopologyCollection<Lump> Lumps { get; } = new TopologyCollection<Lump>();

        /// <summary>
        /// Unique identifier of this body, generated from a GUID by default
        /// </summary>
        private string _id = Guid.NewGuid().ToString();

        /// <summary>
        /// Transformation matrix of the body.
        /// </summary>
        public Matrix3d Transform { get; set; } = new Matrix3d();

        /// <summary>
        /// Default constructor
        /// </summary>
        public Body() : base()
        {
            // The body owns itself, so entities that copy Owner from the body, or from a face, end
            // up pointing at this body.
            Owner = this;
        }

        /// <summary>
        /// Adds new vertex to the body
        /// </summary>
        /// <param name="point">Point which represents a geometry of a new vertex</param>
        /// <returns>Returns the created vertex</returns>
        public Vertex AddVertex(Point3d point)
        {
            var vertex = new Vertex(point);
            // Owner is set before the vertex is added so it is never in the collection without an
            // owner.
            vertex.Owner = this;
            Vertices.Add(vertex);

            return vertex;
        }

        /// <summary>
        /// Adds new edge to the body
        /// </summary>
        /// <param name="curve">Curve which represents a geometry of an edge</param>
        /// <param name="vertex1">First vertex of the edge</param>
        /// <param name="vertex2">Second vertex of the edge</param>
        /// <param name="reversed">Specifies whether the orientation of the edge should be reversed</param>
        /// <returns>Returns the newly created edge</returns>
        public Edge AddEdge(Curve curve, Vertex vertex1, Vertex vertex2, bool reversed)
        {
            var edge = new Edge(curve, vertex1, vertex2, reversed);
            // The edge belongs to the body directly, not to any lump or face; faces reach it only
            // through co-edges.
            edge.Owner = this;
            Edges.Add(edge);

            return edge;
        }

        /// <summary>
        /// Adds new lump to the body
        /// </summary>
        /// <returns>Returns the created lump</returns>
        public Lump AddLump()
        {
            var lump = new Lump();
            lump.Owner = this;
            Lumps.Add(lump);

            return lump;
        }

        /// <summary>
        /// Checks whether the body is a wire body, i.e at least one shell of the body has an associated wire body
        /// </summary>
        /// <returns>True if the body is a wire body, otherwise false</returns>
        public bool IsWireBody()
        {
            // A single shell with a wire is enough; faces elsewhere in the body do not change the
            // answer.
            foreach (Lump lump in Lumps)
            {
                foreach (Shell shell in lump.Shells)
                {
                    if (shell.Wire is not null)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Validates whether the entity is correctly constructed
        /// </summary>
        public override void Validate()
        {
            // Each collection must be non-empty before its members are validated; the first
            // failure throws and later checks are skipped.
            if (Vertices.Count == 0)
                throw new ValidateGeometryException("The body contains no vertices.");

            foreach (Vertex vertex in Vertices)
            {
                vertex.Validate();
            }

            if (Edges.Count == 0)
                throw new ValidateGeometryException("The body contains no edges.");

            foreach (Edge edge in Edges)
            {
                edge.Validate();
            }

            // Lumps are validated last, after the vertices and edges their co-edges refer to have
            // passed.
            if (Lumps.Count == 0)
                throw new ValidateGeometryException("The body contains no lumps.");

            foreach (Lump lump in Lumps)
            {
                lump.Validate();
            }
        }

        /// <summary>
        /// Gets or Sets the ID of an entity. This is a unique identifier, generated by using GUID.
        /// If a null or blank value is set, a new GUID is generated instead.
        /// </summary>
        public string ID
        {
            get
            {
                return _id;
            }

            set
            {
                // Null, empty or whitespace-only input never clears the ID; a new GUID string
                // replaces it, so ID is never blank.
                _id = string.IsNullOrWhiteSpace(value) ? Guid.NewGuid().ToString() : value;
            }
        }
    }
}
