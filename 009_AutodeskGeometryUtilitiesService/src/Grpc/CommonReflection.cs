#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Autodesk.GeometryUtilitiesService.Grpc {

  /// <summary>Holder for reflection information generated from common.proto</summary>
  public static class CommonReflection {

    #region Descriptor
    /// <summary>File descriptor for common.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the descriptor built once by the static constructor, so every caller gets the same
      // instance. If that constructor throws, for example on a malformed base64 chunk or a type
      // table that does not match the schema, the runtime raises TypeInitializationException here
      // and on every later access, because a type's static constructor is never retried.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only once, inside the static constructor. It is never reassigned afterwards, so
    /// reads need no synchronization once the type is initialized.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs under the runtime's type-initialization guarantee: exactly once per application domain,
    /// and thread-safe even when several threads touch Descriptor at the same moment.
    /// </summary>
    static CommonReflection() {
      // The schema is stored as a series of base64 string pieces. string.Concat joins them in
      // order, and Convert.FromBase64String turns the result back into the serialized descriptor
      // bytes. Any piece that is dropped, reordered or edited by hand changes the decoded bytes,
      // and a length or character that is not valid base64 makes this line throw FormatException.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cgxjb21tb24ucHJvdG8SGGdlb21ldHJ5dXRpbGl0aWVzc2VydmljZSKwAwoR",
            "Q29udmVyc2lvbkNvbnRleHQSGAoQb3V0cHV0X2RpcmVjdG9yeRgBIAEoCRIV",
            "Cg1sb2dfZmlsZV9wYXRoGAIgASgJEhcKD3J1bl9pbl9wYXJhbGxlbBgDIAEo",
            "CBImCh50cmFuc2xhdG9yX2ZpbGVfdGltZW91dF9wZXJpb2QYBCABKAUSHQoV",
            "c3RlcF9mbGF0dGVuX2Fzc2VtYmx5GAUgASgIEj0KDXN0ZXBfcHJvdG9jb2wY",
            "BiABKA4yJi5nZW9tZXRyeXV0aWxpdGllc3NlcnZpY2UuU1RFUFByb3RvY29s",
            "EicKH2V4Y2hhbmdlX3dhbnRfYXNzZXRfaWRfYXNfbGFiZWwYByABKAgSIAoY",
            "ZXhjaGFuZ2Vfd2FudF9wYXJhbWV0ZXJzGAggASgIElAKF2lmY19nZW9tZXRy",
            "eV9jb252ZXJzaW9uGAkgASgOMi8uZ2VvbWV0cnl1dGlsaXRpZXNzZXJ2aWNl",
            "LklGQ0dlb21ldHJ5Q29udmVyc2lvbhIRCglwcm94eV91cmwYCiABKAkSGwoT",
            "d2FudF9pbl9tZW1vcnlfbWVzaBgLIAEoCCJQCgxFeGNoYW5nZUluZm8SFQoN",
            "Y29sbGVjdGlvbl9pZBgBIAEoCRITCgtleGNoYW5nZV9pZBgCIAEoCRIUCgxh",
            "Y2Nlc3NfdG9rZW4YAyABKAkifAoNQXNzZXRHZW9tZXRyeRI9Cg1nZW9tZXRy",
            "eV90eXBlGAEgASgOMiYuZ2VvbWV0cnl1dGlsaXRpZXNzZXJ2aWNlLkdlb21l",
            "dHJ5VHlwZRIaChJnZW9tZXRyeV9maWxlX3BhdGgYAiABKAkSEAoIYXNzZXRf",
            "aWQYAyABKAkipQMKC01lc2hEYXRhTXNnEhAKCHZlcnRpY2VzGAEgAygBEhoK",
            "EmZhY2VfY29ybmVyX2NvdW50cxgCIAMoBRIUCgxmYWNlX2Nvcm5lcnMYAyAD",
            "KAUSDwoHbm9ybWFscxgEIAMoARIPCgdjb2xvcl9yGAUgASgBEg8KB2NvbG9y",
            "X2cYBiABKAESDwoHY29sb3JfYhgHIAEoARIPCgdjb2xvcl9hGAggASgBEhEK",
            "CWhhc19jb2xvchgJIAEoCBIeChZ3YW50X291dHB1dF9jb2xvcl9pbmZvGAog",
            "ASgIEhMKC2ZhY2VfY29sb3JzGAsgAygFEhcKD3BhY2tlZF92ZXJ0aWNlcxgM",
            "IAEoDBIhChlwYWNrZWRfZmFjZV9jb3JuZXJfY291bnRzGA0gASgMEhsKE3Bh",
            "Y2tlZF9mYWNlX2Nvcm5lcnMYDiABKAwSFgoOcGFja2VkX25vcm1hbHMYDyAB",
            "KAwSGgoScGFja2VkX2ZhY2VfY29sb3JzGBAgASgMEhQKDHZlcnRleF9jb3Vu",
            "dBgRIAEoBRISCgpmYWNlX2NvdW50GBIgASgFIogECgxBc3NldEluZm9Nc2cS",
            "CgoCaWQYASABKAkSDAoEbmFtZRgCIAEoCRI7CgpnZW9tZXRyaWVzGAMgAygL",
            "MicuZ2VvbWV0cnl1dGlsaXRpZXNzZXJ2aWNlLkFzc2V0R2VvbWV0cnkSEQoJ",
            "ZmlsZV9wYXRoGAQgASgJEjgKCW1lc2hfZGF0YRgFIAEoCzIlLmdlb21ldHJ5",
            "dXRpbGl0aWVzc2VydmljZS5NZXNoRGF0YU1zZxIbChNkaXNwbGF5X2FuZ2xl",
            "X3VuaXRzGAYgASgJEhwKFGRpc3BsYXlfbGVuZ3RoX3VuaXRzGAcgASgJEhQK",
            "DGxlbmd0aF91bml0cxgIIAEoCRIUCgx0dG1lc2hfYnl0ZXMYCSABKAwSWgoT",
            "cG9seWdvbl9zdHlsZV9pbmRleBgKIAMoCzI9Lmdlb21ldHJ5dXRpbGl0aWVz",
            "c2VydmljZS5Bc3NldEluZm9Nc2cuUG9seWdvblN0eWxlSW5kZXhFbnRyeRIf",
            "ChdzdWJfZW50aXR5X3N0eWxlc19ieXRlcxgLIAEoDBI2CgZzdHlsZXMYDCAD",
            "KAsyJi5nZW9tZXRyeXV0aWxpdGllc3NlcnZpY2UuU3R5bGVJbmZvTXNnGjgK",
            "FlBvbHlnb25TdHlsZUluZGV4RW50cnkSCwoDa2V5GAEgASgEEg0KBXZhbHVl",
            "GAIgASgEOgI4ASLDBAoOQXNzZXRSZXN1bHRNc2cSCgoCaWQYASABKAkSEwoL",
            "b3V0cHV0X3BhdGgYAiABKAkSDwoHc3VjY2VzcxgDIAEoCBIVCg1lcnJvcl9t",
            "ZXNzYWdlGAQgASgJEg8KB2lzX21lc2gYBSABKAgSFgoObWVzaF9maWxlX3Bh",
            "dGgYBiABKAkSHgoWc2VyaWFsaXplZF9zdHlsZXNfanNvbhgHIAEoCRI9Cg5i",
            "b2R5X2luZm9fbGlzdBgIIAMoCzIlLmdlb21ldHJ5dXRpbGl0aWVzc2Vydmlj",
            "ZS5Cb2R5SW5mb01zZxJJChpib2R5X2luZm9fbGlzdF9mcm9tX3RhcmdldBgJ",
            "IAMoCzIlLmdlb21ldHJ5dXRpbGl0aWVzc2VydmljZS5Cb2R5SW5mb01zZxIe",
            "ChZ3cmFwcGVkX2dlb21ldHJ5X2J5dGVzGAogASgMElwKE3BvbHlnb25fc3R5",
            "bGVfaW5kZXgYCyADKAsyPy5nZW9tZXRyeXV0aWxpdGllc3NlcnZpY2UuQXNz",
            "ZXRSZXN1bHRNc2cuUG9seWdvblN0eWxlSW5kZXhFbnRyeRIcChRwb2x5Z29u",
            "X3N0eWxlc19ieXRlcxgMIAEoDBI/ChByZXN1bHRfbWVzaF9kYXRhGA0gASgL",
            "MiUuZ2VvbWV0cnl1dGlsaXRpZXNzZXJ2aWNlLk1lc2hEYXRhTXNnGjgKFlBv",
            "bHlnb25TdHlsZUluZGV4RW50cnkSCwoDa2V5GAEgASgEEg0KBXZhbHVlGAIg",
            "ASgEOgI4ASJyCgtCb2R5SW5mb01zZxIKCgJpZBgBIAEoCRIMCgRuYW1lGAIg",
            "ASgJEhEKCWJvZHlfdHlwZRgDIAEoBRI2CgZzdHlsZXMYBCADKAsyJi5nZW9t",
            "ZXRyeXV0aWxpdGllc3NlcnZpY2UuU3R5bGVJbmZvTXNnItMBCgxTdHlsZUlu",
            "Zm9Nc2cSFwoPcmVuZGVyX3N0eWxlX2lkGAEgASgJEhAKCHVzZWRfZm9yGAIg",
            "ASgFEhQKDHRyYW5zcGFyZW5jeRgDIAEoAhIZChFkaWZmdXNlX2NvbG9yX3Jl",
            "ZBgEIAEoBRIbChNkaWZmdXNlX2NvbG9yX2dyZWVuGAUgASgFEhoKEmRpZmZ1",
            "c2VfY29sb3JfYmx1ZRgGIAEoBRIbChNkaWZmdXNlX2NvbG9yX2FscGhhGAcg",
            "ASgFEhEKCWVudGl0eV9pZBgIIAEoCSqnAQoKRGF0YUZvcm1hdBIXChNEQVRB",
            "X0ZPUk1BVF9VTktOT1dOEAASFAoQREFUQV9GT1JNQVRfU1RFUBABEhMKD0RB",
            "VEFfRk9STUFUX0lGQxACEhMKD0RBVEFfRk9STUFUX09CShADEhMKD0RBVEFf",
            "Rk9STUFUX1NWRhAEEhMKD0RBVEFfRk9STUFUX1NNQhAFEhYKEkRBVEFfRk9S",
            "TUFUX1RUTUVTSBAGKpEBChBDb252ZXJzaW9uU3RhdHVzEh0KGUNPTlZFUlNJ",
            "T05fU1RBVFVTX1VOS05PV04QABIfChtDT05WRVJTSU9OX1NUQVRVU19TVUND",
            "RUVERUQQARIcChhDT05WRVJTSU9OX1NUQVRVU19GQUlMRUQQAhIfChtDT05W",
            "RVJTSU9OX1NUQVRVU19DQU5DRUxMRUQQAypxCgxHZW9tZXRyeVR5cGUSGQoV",
            "R0VPTUVUUllfVFlQRV9VTktOT1dOEAASFgoSR0VPTUVUUllfVFlQRV9NRVNI",
            "EAESFgoSR0VPTUVUUllfVFlQRV9CUkVQEAISFgoSR0VPTUVUUllfVFlQRV9X",
            "SVJFEAMqWQoMU1RFUFByb3RvY29sEhcKE1NURVBfUFJPVE9DT0xfQVAyMTQQ",
            "ABIXChNTVEVQX1BST1RPQ09MX0FQMjAzEAESFwoTU1RFUF9QUk9UT0NPTF9B",
            "UDI0MhACKmoKFUlGQ0dlb21ldHJ5Q29udmVyc2lvbhIgChxJRkNfR0VPTUVU",
            "UllfQ09OVkVSU0lPTl9OT05FEAASLworSUZDX0dFT01FVFJZX0NPTlZFUlNJ",
            "T05fQUxMX1RPX0ZBQ0VURURfQlJFUBABQimqAiZBdXRvZGVzay5HZW9tZXRy",
            "eVV0aWxpdGllc1NlcnZpY2UuR3JwY2IGcHJvdG8z"));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Autodesk.GeometryUtilitiesService.Grpc.DataFormat), typeof(global::Autodesk.GeometryUtilitiesService.Grpc.ConversionStatus), typeof(global::Autodesk.GeometryUtilitiesService.Grpc.GeometryType), typeof(global::Autodesk.GeometryUtilitiesService.Grpc.STEPProtocol), typeof(global::Autodesk.GeometryUtilitiesService.Grpc.IFCGeometryConversion), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Autodesk.GeometryUtilitiesService.Grpc.ConversionContext), global::Autodesk.GeometryUtilitiesService.Grpc.ConversionContext.Parser, new[]{ "OutputDirectory", "LogFilePath", "RunInParallel", "TranslatorFileTimeoutPeriod", "StepFlattenAssembly", "StepProtocol", "ExchangeWantAssetIdAsLabel", "ExchangeWantParameters", "IfcGeometryConversion", "ProxyUrl", "WantInMemoryMesh" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Autodesk.GeometryUtilitiesService.Grpc.ExchangeInfo), global::Autodesk.GeometryUtilitiesService.Grpc.ExchangeInfo.Parser, new[]{ "CollectionId", "ExchangeId", "AccessToken" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Autodesk.GeometryUtilitiesService.Grpc.AssetGeometry), global::Autodesk.GeometryUtilitiesService.Grpc.AssetGeometry.Parser, new[]{ "GeometryType", "GeometryFilePath", "AssetId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Autodesk.GeometryUtilitiesService.Grpc.MeshDataMsg), global::Autodesk.GeometryUtilitiesService.Grpc.MeshDataMsg.Parser, new[]{ "Vertices", "FaceCornerCounts", "FaceCorners", "Normals", "ColorR", "ColorG", "ColorB", "ColorA", "HasColor", "WantOutputColorInfo", "FaceColors", "PackedVertices", "PackedFaceCornerCounts", "PackedFaceCorners", "PackedNormals", "PackedFaceColors", "VertexCount", "FaceCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Autodesk.GeometryUtilitiesService.Grpc.AssetInfoMsg), global::Autodesk.GeometryUtilitiesService.Grpc.AssetInfoMsg.Parser, new[]{ "Id", "Name", "Geometries", "FilePath", "MeshData", "DisplayAngleUnits", "DisplayLengthUnits", "LengthUnits", "TtmeshBytes", "PolygonStyleIndex", "SubEntityStylesBytes", "Styles" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Autodesk.GeometryUtilitiesService.Grpc.AssetResultMsg), global::Autodesk.GeometryUtilitiesService.Grpc.AssetResultMsg.Parser, new[]{ "Id", "OutputPath", "Success", "ErrorMessage", "IsMesh", "MeshFilePath", "SerializedStylesJson", "BodyInfoList", "BodyInfoListFromTarget", "WrappedGeometryBytes", "PolygonStyleIndex", "PolygonStylesBytes", "ResultMeshData" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Autodesk.GeometryUtilitiesService.Grpc.BodyInfoMsg), global::Autodesk.GeometryUtilitiesService.Grpc.BodyInfoMsg.Parser, new[]{ "Id", "Name", "BodyType", "Styles" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Autodesk.GeometryUtilitiesService.Grpc.StyleInfoMsg), global::Autodesk.GeometryUtilitiesService.Grpc.StyleInfoMsg.Parser, new[]{ "RenderStyleId", "UsedFor", "Transparency", "DiffuseColorRed", "DiffuseColorGreen", "DiffuseColorBlue", "DiffuseColorAlpha", "EntityId" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
