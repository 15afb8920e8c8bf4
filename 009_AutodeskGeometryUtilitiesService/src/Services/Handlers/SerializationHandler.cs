/*
 * Converts between a binary blob and design JSON for four primitive geometry types. The binary
 * form is a single length-prefixed string, as BinaryWriter and BinaryReader write it, and that
 * string itself holds design JSON. Both directions parse the JSON into a Geometry through the
 * Design IO constructor for that type, then emit fresh JSON through ObjectFactory, so the output
 * is re-serialized rather than passed through. SerializeGeometryData reads that string and returns
 * the JSON. DeserializeGeometryJson parses the JSON and writes it back as a length-prefixed
 * string.
 */
using System;
using System.IO;
using Autodesk.GeometryUtilitiesService.Grpc;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Autodesk.GeometryUtilities.PrimitivesAPI.DX;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;
using ObjectFactory = Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON.ObjectFactory;

namespace Autodesk.GeometryUtilitiesService.Services.Handlers
{
    public static class SerializationHandler
    {
        /// <summary>
        /// Serializes geometry data to design JSON format
        /// </summary>
        /// <param name="geometryData">Binary geometry data</param>
        /// <param name="primitiveType">Geometry type enum</param>
        /// <returns>Design JSON string</returns>
        public static string SerializeGeometryData(byte[] geometryData, PrimitiveGeometryType primitiveType)
        {
            // The input must hold a string prefixed with its length. An empty array makes
            // ReadString throw EndOfStreamException.
            using var stream = new MemoryStream(geometryData);
            using var reader = new BinaryReader(stream);

            // Any enum value other than these four throws ArgumentException before anything is
            // read.
            return primitiveType switch
            {
                PrimitiveGeometryType.DesignPoint => SerializeDesignPoint(reader),
                PrimitiveGeometryType.DesignBrep => SerializeDesignBRep(reader),
                PrimitiveGeometryType.DesignMesh => SerializeDesignMesh(reader),
                PrimitiveGeometryType.GeometryContainer => SerializeGeometryContainer(reader),
                _ => throw new ArgumentException($"Unknown geometry type: {primitiveType}")
            };
        }

        /// <summary>
        /// Deserializes design JSON to geometry bytes
        /// </summary>
        /// <param name="json">Design JSON string</param>
        /// <param name="primitiveType">Target geometry type</param>
        /// <returns>Binary geometry data</returns>
        public static byte[] DeserializeGeometryJson(string json, PrimitiveGeometryType primitiveType)
        {
            // Parse JSON using design-specific geometry constructors
            Geometry geometry = primitiveType switch
            {
                PrimitiveGeometryType.DesignPoint => new Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design.DesignPoint(json).Data,
                PrimitiveGeometryType.DesignBrep => new Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design.BRep(json).Data,
                PrimitiveGeometryType.DesignMesh => new Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design.Mesh(json).Data,
                PrimitiveGeometryType.GeometryContainer => new Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design.GeometryContainer(json).Data,
                _ => throw new ArgumentException($"Unknown geometry type: {primitiveType}")
            };
            // The result holds exactly one length-prefixed JSON string, which
            // SerializeGeometryData can read back.
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream);

            // Serialize geometry to binary
            SerializeGeometryToBinary(geometry, writer);
            return stream.ToArray();
        }

        private static string SerializeDesignPoint(BinaryReader reader)
        {
            var geometry = DeserializeGeometryFromBinary<DesignPoint>(reader);
            return ConvertToDesignJSON(geometry);
        }

        private static string SerializeDesignBRep(BinaryReader reader)
        {
            var geometry = DeserializeGeometryFromBinary<BRep>(reader);
            return ConvertToDesignJSON(geometry);
        }

        private static string SerializeDesignMesh(BinaryReader reader)
        {
            var geometry = DeserializeGeometryFromBinary<Mesh>(reader);
            return ConvertToDesignJSON(geometry);
        }

        private static string SerializeGeometryContainer(BinaryReader reader)
        {
            var geometry = DeserializeGeometryFromBinary<GeometryContainer>(reader);
            return ConvertToDesignJSON(geometry);
        }

        /// <summary>
        /// Picks the Design IO constructor by the simple name of T and casts the parsed Data to T.
        /// The Mesh arm also checks that T is exactly this Mesh type, so a different type that
        /// happens to be named Mesh throws instead of being cast.
        /// </summary>
        private static T DeserializeGeometryFromBinary<T>(BinaryReader reader) where T : Geometry, new()
        {
            // Read JSON string
            var json = reader.ReadString();

            // Parse JSON using design-specific geometry constructors
            return typeof(T).Name switch
            {
                "DesignPoint" => (T)(Geometry)new Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design.DesignPoint(json).Data,
                "BRep" => (T)(Geometry)new Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design.BRep(json).Data,
                "Mesh" => typeof(T) == typeof(Mesh) ?
                    (T)(Geometry)new Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design.Mesh(json).Data :
                    throw new ArgumentException($"Unsupported geometry type: {typeof(T).Name}"),
                "GeometryContainer" => (T)(Geometry)new Autodesk.GeometryUtilities.PrimitivesAPI.IO.Design.GeometryContainer(json).Data,
                _ => throw new ArgumentException($"Unsupported geometry type: {typeof(T).Name}")
            };
        }

        private static string ConvertToDesignJSON(Geometry geometry)
        {
            // Wraps the geometry in its IO object through ObjectFactory and renders it as a JSON
            // string. Both directions produce their JSON here.
            return ObjectFactory.ToIOObject(geometry).ToJSON(false).ToString();
        }

        private static void SerializeGeometryToBinary(Geometry geometry, BinaryWriter writer)
        {
            var json = ConvertToDesignJSON(geometry);
            // BinaryWriter.Write(string) writes a length prefix before the UTF-8 text, which is
            // the layout that ReadString expects.
            writer.Write(json);
        }
    }
}
