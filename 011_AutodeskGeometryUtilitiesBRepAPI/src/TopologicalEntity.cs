namespace Autodesk.GeometryUtilities.BRepAPI;

using Autodesk.GeometryUtilities.PrimitivesAPI;
using System.Collections.Generic;

/// <summary>
/// Represents a topological entity.
/// </summary>
public class TopologicalEntity : Geometry
{
    /// <summary>
    /// External identifiers for the entity.
    /// </summary>
    public HashSet<EntityIdData> IdData { get; } = new HashSet<EntityIdData>();

    /// <summary>
    /// Creates a new instance of the <see cref="TopologicalEntity"/> class. Exposed as a construction method only for cloning process.
    /// </summary>
    internal TopologicalEntity() { }

    /// <summary>
    /// Gets the body that owns this entity.
    /// </summary>
    public Body Owner { get; internal set; }

    /// <summary>
    /// Color for the entity.
    /// </summary>
    public Color EntityColor { get; set; }

    /// <summary>
    /// Topological entities are distinct objects whatever their content, so they are equal only
    /// to themselves; the collections find and reject entities by this.
    /// </summary>
    public override bool Equals(object obj) => ReferenceEquals(this, obj);

    public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

    /// <summary>
    /// Checks that this topological entity is valid.
    /// Throws a ValidateGeometryException if the entity is determined to be invalid.
    /// </summary>
    public override void Validate()
    {
        // Every entity must belong to a body, so anything created before its parent had an owner
        // fails here.
        if (Owner == null)
            throw new ValidateGeometryException("Topological entity has no owning body.");
    }
}
