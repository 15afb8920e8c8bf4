namespace Autodesk.GeometryUtilities.BRepAPI;

using System;

/// <summary>
/// Kinds of body a topological entity type belongs to.
/// </summary>
public enum BodyType
{
    /// <summary>
    /// A body enclosing a volume.
    /// </summary>
    Solid
}

/// <summary>
/// Marks a topological entity type with the kind of body it belongs to and its type name.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class BRepTypeIDAttribute : Attribute
{
    public BRepTypeIDAttribute(BodyType bodyType)
    {
        BodyType = bodyType;
    }

    /// <summary>
    /// Kind of body the entity type belongs to.
    /// </summary>
    public BodyType BodyType { get; }

    /// <summary>
    /// Type name of the entity.
    /// </summary>
    public string Name { get; set; }
}
