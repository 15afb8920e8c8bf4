namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Kind of domain data attached to a source; written to JSON as its number.
    /// </summary>
    public enum DomainDataType
    {
        AEC_OBJECT_DATA = 0,
        AEC_GUID_TAG_DATA,
        AEC_TYPE_OBJECT_DATA,
    }
}
