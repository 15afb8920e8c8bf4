using Autodesk.GeometryUtilities.PrimitivesAPI;

namespace Autodesk.GeometryUtilities.BRepAPI
{
    /// <summary>
    /// Represents the edge (or normally, two of them, shared but oriented differently, in closed surface) 
    /// that join two faces along their intersection curve.
    /// </summary>
    public class Edge : TopologicalEntity
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        internal Edge(Curve geometry, Vertex vertex1, Vertex vertex2, bool reversed) : base()
        {
            Geometry = geometry;
            Vertex1 = vertex1;
            Vertex2 = vertex2;
            // Reversed is stored as given; Vertex1 and Vertex2 are not swapped when it is true.
            Reversed = reversed;
        }

        /// <summary>
        /// Curve which represents a geometry of an edge
        /// </summary>
        public Curve? Geometry { get; set; }

        /// <summary>
        /// The start vertex of the edge
        /// </summary>
        public Vertex Vertex1 { get; set; }

        /// <summary>
        /// The second vertex of the edge
        /// </summary>
        public Vertex Vertex2 { get; set; }

        /// <summary>
        /// Specifies whether the orientation of the edge is reversed
        /// </summary>
        public bool Reversed { get; set; }

        /// <summary>
        /// Validates whether the entity is correctly constructed
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            // Geometry is nullable because the deserializer can pass a null curve for an unknown
            // curve type; such an edge is only rejected here.
            if (Geometry is null)
                throw new ValidateGeometryException("No curve specified for edge.");

            if (Vertex1 is null)
                throw new ValidateGeometryException("No start vertex specified for edge.");

            if (Vertex2 is null)
                throw new ValidateGeometryException("No end vertex specified for edge.");
        }
    };
}
