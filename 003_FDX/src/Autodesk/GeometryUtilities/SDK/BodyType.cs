namespace Autodesk.GeometryUtilities.SDK
{
    /// <summary>
    /// Kind of a body found in a file.
    /// </summary>
    public enum BodyType
    {
        Solid,
        Sheet,
        DataExchangeBody,
        RenderBody
    }
}
