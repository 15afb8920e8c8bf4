namespace Autodesk.GeometryUtilities.SDK
{
    /// <summary>
    /// A body found in a file: its id and kind.
    /// </summary>
    public class BodyInfo
    {
        public string BodyId { get; set; }
        public BodyType Type { get; set; }
    }
}
