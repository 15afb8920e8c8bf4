namespace Autodesk.GeometryUtilities.BRepAPI;

using Autodesk.GeometryUtilities.PrimitivesAPI;

/// <summary>
/// Represents a wire in a shell, which is collection of co-edges that can form multiple boundaries of an open shell.
/// </summary>
public class Wire : TopologicalEntity
{
    /// <summary>
    /// Gets the collection of co-edges that form the boundary of the loop.
    /// </summary>
    public TopologyCollection<CoEdge> CoEdges { get; } = new TopologyCollection<CoEdge>();

    /// <summary>
    /// Creates a new instance of the <see cref="Wire"/> class. Exposed as a construction method only for cloning process.
    /// </summary>
    internal Wire() { }

    /// <summary>
    /// Adds a new co-edge to the wire.
    /// </summary>
    /// <param name="edge">The edge to be added as a co-edge.</param>
    /// <param name="reversed">Indicates whether the edge is reversed in this co-edge.</param>
    /// <returns>The newly created co-edge that was added to the loop.</returns>
    public CoEdge AddCoEdge(Edge edge, bool reversed)
    {
        CoEdge coEdge = new CoEdge(edge, reversed);
        // The co-edge copies the wire's owner, so it needs the wire to be owned before co-edges
        // are added.
        coEdge.Owner = Owner;
        CoEdges.Add(coEdge);

        return coEdge;
    }

    /// <summary>
    /// Gets or sets whether the Wire has a direction.
    /// The default value is false for backward compatibility.
    /// </summary>
    public bool IsWireDirected { get; set; }

    /// <summary>
    /// Checks that this topological entity is valid.
    /// Throws a ValidateGeometryException if the entity is determined to be invalid.
    /// </summary>
    public override void Validate()
    {
        base.Validate();

        // An empty wire is invalid even if the shell has no faces.
        if (CoEdges.Count == 0)
            throw new ValidateGeometryException("Wire must contain at least one coedge.");

        foreach (CoEdge coEdge in CoEdges)
            coEdge.Validate();
    }
}
