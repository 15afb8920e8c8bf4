using Autodesk.GeometryUtilities.PrimitivesAPI;

namespace Autodesk.GeometryUtilities.BRepAPI;

/// <summary>
/// Extension methods to simplify types conversions
/// </summary>
public static class Extensions
{
    #region Body extension methods

    /// <summary>
    /// Adds a new shell to the body. Returns a new created shell.
    /// If body doesn't have lumps, it creates a new lump.
    /// If body have only one lump, new shell is added to that lump.
    /// </summary>
    /// <returns>Created shell</returns>
    /// <exception cref="AmbiguousDataException">If the body has multiple lumps</exception>
    public static Shell AddShell(this Body body)
    {
        // With several lumps there is no single target, so this throws rather than picking one.
        if (body.Lumps.Count > 1)
            throw new AmbiguousDataException("Body has multiple lumps. Cannot add shell directly.");

        // An empty body gets its first lump here, so repeated calls on a fresh body all add to
        // that one lump.
        var lump = body.Lumps.Count == 0 ? body.AddLump() : body.Lumps[0];

        return lump.AddShell();
    }

    /// <summary>
    /// Adds a new face to the shell in the body. Returns a new created face.
    /// If a body doesn't have lumps, it creates a new lump.
    /// If the targeted lump doesn't have shells, it creates a new shell.
    /// </summary>
    /// <returns>Created face</returns>
    /// <exception cref="AmbiguousDataException">If the body has multiple lumps</exception>
    public static Face AddFace(this Body body, Surface surface, bool reversed)
    {
        if (body.Lumps.Count > 1)
            throw new AmbiguousDataException("Body has multiple lumps. Cannot add face directly.");

        var lump = body.Lumps.Count == 0 ? body.AddLump() : body.Lumps[0];

        return lump.AddFace(surface, reversed);
    }
    #endregion

    #region Lumps extension methods

    /// <summary>
    /// Adds a new face to the shell in the lump. Returns a new created face.
    /// If the targeted lump doesn't have shells, it creates a new shell.
    /// </summary>
    /// <returns>Created face</returns>
    /// <exception cref="AmbiguousDataException">If the lump has multiple shells</exception>
    public static Face AddFace(this Lump lump, Surface surface, bool reversed)
    {
        // The same one-target rule as for lumps: zero shells creates one, one shell is used, more
        // throws.
        if (lump.Shells.Count > 1)
            throw new AmbiguousDataException("Lump has multiple shells. Cannot add face directly.");

        var shell = lump.Shells.Count == 0 ? lump.AddShell() : lump.Shells[0];

        return shell.AddFace(surface, reversed);
    }
    #endregion
}
