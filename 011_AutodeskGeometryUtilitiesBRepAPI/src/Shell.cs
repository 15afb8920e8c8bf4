namespace Autodesk.GeometryUtilities.BRepAPI;

using Autodesk.GeometryUtilities.PrimitivesAPI;

/// <summary>
/// Represents a shell in a body, which consists of one or more faces.
/// </summary>
public class Shell : TopologicalEntity
{
    private Wire _wire = null;

    /// <summary>
    /// Gets the collection of faces in the shell.
    /// </summary>
    public TopologyCollection<Face> Faces { get; } = new TopologyCollection<Face>();

    /// <summary>
    /// Creates a new instance of the <see cref="Shell"/> class. Exposed as a construction method only for cloning process.
    /// </summary>
    internal Shell() { }

    /// <summary>
    /// Adds a new face to the shell.
    /// </summary>
    /// <param name="surface">The surface of the face.</param>
    /// <param name="reversed">Indicates whether the face is reversed.</param>
    /// <returns>The newly created face.</returns>
    public Face AddFace(Surface surface, bool reversed)
    {
        Face face = new Face(surface, reversed);
        // The face takes the shell's owner at creation time.
        face.Owner = Owner;
        Faces.Add(face);

        return face;
    }

    /// <summary>
    /// Links a Wire to this Shell. The Wire link overrides or replaces any previous link.
    /// </summary>
    public Wire AddWire(Wire newWire = null)
    {
        // If no wire is given a new one is created, and any previous wire is replaced.
        Wire = (newWire != null) ? newWire : new Wire();
        Wire.Owner = Owner;
        return Wire;
    }

    /// <summary>
    /// Links a Wire to this Shell. The Wire link overrides or replaces any previous link.
    /// </summary>
    public Wire Wire
    {
        get => _wire;
        set
        {
            _wire = value;
            // With no owner yet, the wire keeps its old owner; AddWire then sets it directly.
            if (_wire != null && Owner != null)
                _wire.Owner = Owner;
        }
    }

    /// <summary>
    /// Checks that this topological entity is valid.
    /// Throws a ValidateGeometryException if the entity is determined to be invalid.
    /// </summary>
    public override void Validate()
    {
        base.Validate();

        // A shell needs at least one face or a wire; having both is allowed.
        if (Faces.Count == 0 && Wire == null)
            throw new ValidateGeometryException("Shell must contain at least one face, or one wire.");

        if (Faces.Count > 0)
        {
            foreach (Face face in Faces)
                face.Validate();
        }

        if (Wire != null)
            Wire.Validate();
    }
}
