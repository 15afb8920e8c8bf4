using Autodesk.GeometryUtilities.PrimitivesAPI;

namespace Autodesk.GeometryUtilities.BRepAPI;

/// <summary>
/// Represents a co-edge of the loop
/// </summary>
public class CoEdge : TopologicalEntity
{
    /// <summary>
    /// Default constructor
    /// </summary>
    internal CoEdge(Edge edge, bool reversed) : base()
    {
        this.Edge = edge;
        this.Reversed = reversed;
    }

    /// <summary>
    /// Edge associated with the co-edge
    /// </summary>
    public Edge Edge { get; set; }

    /// <summary>
    /// Specifies whether the orientation of the co-edge is reversed 
    /// </summary>
    public bool Reversed { get; set; }

    /// <summary>
    /// Checks the base entity first, then requires an edge and validates that shared edge again, so
    /// a bad edge fails through every co-edge that uses it.
    /// </summary>
    public override void Validate()
    {
        base.Validate();

        if (this.Edge is null)
            throw new ValidateGeometryException("No edge specified for coedge.");

        this.Edge.Validate();
    }
}
