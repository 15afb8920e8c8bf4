using Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components;

using DXGeometry = Autodesk.GeometryUtilities.PrimitivesAPI.Geometry;

namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.Geometry;

// Declared here to win over the core type of this name in the enclosing namespace.
using Base = Autodesk.GeometryUtilities.PrimitivesAPI.IO.Components.Base;

/// <summary>
/// Class for serializing/deserializing geometry JSON data.
/// </summary>
public abstract class Geometry : Base
{
    /// <summary>
    /// DX geometry member.
    /// </summary>
    public new DXGeometry Data
    {
        get
        {
            return (DXGeometry)base.Data;
        }
        set
        {
            base.Data = value;
        }
    }

    /// <summary>
    /// Perform validation to ensure correctness of this object
    /// data, plus that of all the geometry contained.
    /// </summary>
    public virtual void Validate()
    {
    }
}
