namespace Autodesk.GeometryToolkit
{
    /// <summary>
    /// Information about one SAT-family source, given alongside it to the engine. The callers
    /// only pass it through, so it has no members of its own.
    /// </summary>
    public class SourceInfo
    {
    }
}
