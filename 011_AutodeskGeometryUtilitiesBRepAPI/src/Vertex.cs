namespace Autodesk.GeometryUtilities.BRepAPI;

using Autodesk.GeometryUtilities.PrimitivesAPI;

/// <summary>
/// Represents a vertex in a body, which is defined by a 3D point.
/// This class is a subtype of <see cref="TopologicalEntity"/>.
/// </summary>
public class Vertex : TopologicalEntity
{
    private Point3d _position = Point3d.Origin;

    internal Vertex(Point3d position)
    {
        Position = position;
    }

    /// <summary>
    /// Gets or sets the position of the vertex.
    /// </summary>
    public Point3d Position
    {
        get => _position;
        
        set
        {
            // A null value is stored as the origin, so Position is never null.
            _position = value ?? Point3d.Origin;
        }
    }
}
