/*
 * Enumerates the two schema versions, V1 and V2.
 */
namespace Autodesk.GeometryPrimitives.IO.JSON;

public enum SchemaVersion
{
    V1,
    V2
}
