/*
 * Numbers the two JSON schema versions: V1 is 0, V2 is 1.
 */
namespace Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON
{
    public enum SchemaVersion
    {
        V1 = 0,
        V2 = 1
    };
}
