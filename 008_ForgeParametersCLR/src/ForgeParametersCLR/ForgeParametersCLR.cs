/*
 * Declares integer-backed enums for value context, data model version and legacy primitive kind,
 * plus an interface exposing a schema type id.
 */
namespace ForgeParametersCLR {

public enum Context : int {
Single = 0,
Array = 1,
Map = 2,
}

public enum DataModelVersion : int {
V1_0_0 = 0,
V2_0_0 = 1,
V3_0_0 = 2,
}

public interface IHasTypeId {
Autodesk.Platform.Schema.Type.Id TypeId { get; }
}

public enum LegacyPrimitiveType : int {
None = 0,
Boolean = 1,
Integer = 2,
Measurable = 3,
Reference = 4,
String = 5,
}
}
