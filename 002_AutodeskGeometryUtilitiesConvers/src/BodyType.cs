namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Kind of a body found in a source.
    /// </summary>
    public enum BodyType
    {
        BRep,
        Mesh,
        Other
    }
}
