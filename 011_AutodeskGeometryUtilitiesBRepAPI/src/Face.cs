using Autodesk.GeometryUtilities.PrimitivesAPI;

namespace Autodesk.GeometryUtilities.BRepAPI;

/// <summary>
/// Represents a face of a geometrical solid, bounded by edges, which in turn are bounded by vertices. 
/// Topologically, faces hold no information about adjacency. Geometrically, a face is represented 
/// as a portion of a 3D surface.
/// </summary>
public class Face : TopologicalEntity
{
    /// <summary>
    /// A collection of loops. Each loop stores a list of CoEdges, used when defining faces
    /// </summary>
    public TopologyCollection<Loop> Loops { get; } = new TopologyCollection<Loop>();

    /// <summary>
    /// Default constructor
    /// </summary>
    internal Face(Surface geometry, bool reversed) : base()
    {
        this.Geometry = geometry;
        this.Reversed = reversed;
    }

    /// <summary>
    /// Geometry of a face
    /// </summary>
    public Surface Geometry { get; set; }

    /// <summary>
    /// Specifies whether the orientation of the face is reversed
    /// </summary>
    public bool Reversed { get; set; }

    /// <summary>
    /// Create a new loop and add it to the face. 
    /// </summary>
    public Loop AddLoop()
    {
        var loop = new Loop();
        // The loop takes the face's owner rather than the face itself, so every entity points at
        // the body.
        loop.Owner = this.Owner;
        Loops.Add(loop);

        return loop;
    }

    /// <summary>
    /// Validates whether the entity is correctly constructed
    /// </summary>
    public override void Validate()
    {
        base.Validate();

        if (this.Geometry is null)
            throw new ValidateGeometryException("No surface specified for face.");

        // A face with no loops fails, even when its surface is set.
        if(Loops.Count == 0)
            throw new ValidateGeometryException("The face must contain at least one loop.");

        foreach (var loop in Loops)
        {
            loop.Validate();
        }
    }
}
