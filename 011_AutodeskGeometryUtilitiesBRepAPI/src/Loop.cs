namespace Autodesk.GeometryUtilities.BRepAPI;

using Autodesk.GeometryUtilities.PrimitivesAPI;

/// <summary>
/// Represents a loop in a face, which is a collection of co-edges that form a closed boundary of the face.
/// </summary>
public class Loop : TopologicalEntity
{
    /// <summary>
    /// Gets the collection of co-edges that form the boundary of the loop.
    /// </summary>
    public TopologyCollection<CoEdge> CoEdges { get; } = new TopologyCollection<CoEdge>();

    /// <summary>
    /// Creates a new instance of the <see cref="Loop"/> class. Exposed as a construction method only for cloning process.
    /// </summary>
    internal Loop() { }

    /// <summary>
    /// Adds a new co-edge to the loop.
    /// </summary>
    /// <param name="edge">The edge to be added as a co-edge.</param>
    /// <param name="reversed">Indicates whether the edge is reversed in this co-edge.</param>
    /// <returns>The newly created co-edge that was added to the loop.</returns>
    public CoEdge AddCoEdge(Edge edge, bool reversed)
    {
        // The co-edge takes the loop's owning body, so a loop added before it has an owner passes
        // a null owner on and the co-edge then fails validation.
        CoEdge coEdge = new CoEdge(edge, reversed);
        coEdge.Owner = Owner;
        CoEdges.Add(coEdge);

        return coEdge;
    }

    /// <summary>
    /// Checks that this topological entity is valid.
    /// Throws a ValidateGeometryException if the entity is determined to be invalid.
    /// </summary>
    public override void Validate()
    {
        base.Validate();

        // An empty loop bounds nothing, so it is rejected before its co-edges are checked.
        if (CoEdges.Count == 0)
            throw new ValidateGeometryException("Loop must contain at least one coedge.");

        // Each co-edge is validated in turn, and the first invalid one stops the check with an
        // exception.
        foreach (CoEdge coEdge in CoEdges)
            coEdge.Validate();
    }
}
