namespace Autodesk.GeometryUtilities.BRepAPI;

/// <summary>
/// The file format we export a BRP file to.
/// SMT / SMB refers to SystemModeller parasolid.
/// SAT / SAB refers to Standard ACIS Text (3.0/4.0)
/// The various formats balance between fidelity (fewer conversion steps) and
/// maximum compatibility.
/// </summary>
public enum BRepSaveFormat
{
    /// <summary>
    /// System modeller parasolid text format.
    /// </summary>
    SMT = 0, 
    /// <summary>
    /// System modeller parasolid binary format.
    /// </summary>
    SMB = 1,
    /// <summary>
    /// 3D sat text format.
    /// </summary>
    SAT = 2,
    /// <summary>
    /// 3D sat binary format.
    /// </summary>
    SAB = 3,
    /// <summary>
    /// Left to the writer, which writes the system modeller binary format.
    /// </summary>
    Auto = 4
}
