using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.GeometryUtilitiesService.Grpc;
using Autodesk.GeometryUtilities.MeshAPI;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Google.Protobuf;
using Google.Protobuf.Collections;

namespace Autodesk.GeometryUtilitiesService.Services.Helpers
{
    /// <summary>
    /// Moves meshes between <see cref="MeshDataMsg"/> and <see cref="Mesh"/>.
    /// </summary>
    /// <remarks>
    /// A message holds its arrays either in the plain repeated fields or in the packed_* byte
    /// fields (little-endian doubles and 32-bit integers); a non-empty packed field is read instead
    /// of its plain twin. Vertices and normals are three doubles each, normals one per face corner
    /// in face order. Faces take face_corner_counts corners each from face_corners (three each
    /// when no counts are given). face_colors holds red, green, blue and alpha (0 to 255) per face;
    /// the mesh colour is color_r/g/b/a from 0 to 1, used when has_color is set.
    /// </remarks>
    public static class MeshHelpers
    {
        /// <summary>
        /// True when the message carries vertices, plain or packed.
        /// </summary>
        public static bool HasMeshPayload(MeshDataMsg md)
        {
            return md.Vertices.Count > 0 || !md.PackedVertices.IsEmpty;
        }

        /// <summary>
        /// Builds a mesh from the message.
        /// </summary>
        public static Mesh ReconstructMesh(MeshDataMsg md)
        {
            var vertices = Read<double>(md.PackedVertices, md.Vertices);
            var cornerCounts = Read<int>(md.PackedFaceCornerCounts, md.FaceCornerCounts);
            var corners = Read<int>(md.PackedFaceCorners, md.FaceCorners);
            var normals = Read<double>(md.PackedNormals, md.Normals);
            var faceColors = Read<int>(md.PackedFaceColors, md.FaceColors);

            var mesh = new Mesh { WantOutputColorInfo = md.WantOutputColorInfo };
            if (md.HasColor)
            {
                mesh.MeshColor = new Color(ToByte(md.ColorR), ToByte(md.ColorG), ToByte(md.ColorB), ToByte(md.ColorA));
            }

            var meshVertices = new List<Vertex>(vertices.Length / 3);
            for (int i = 0; i + 2 < vertices.Length; i += 3)
            {
                meshVertices.Add(new Vertex(vertices[i], vertices[i + 1], vertices[i + 2]));
            }
            mesh.Vertices = meshVertices;

            var faceCount = cornerCounts.Length > 0 ? cornerCounts.Length : corners.Length / 3;
            var faces = new List<Face>(faceCount);
            int corner = 0;
            for (int f = 0; f < faceCount; f++)
            {
                var face = new Face();
                var count = cornerCounts.Length > 0 ? cornerCounts[f] : 3;
                for (int c = 0; c < count; c++, corner++)
                {
                    face.Corners.Add(corners[corner]);
                    if (normals.Length >= (corner + 1) * 3)
                    {
                        face.Normals.Add(new Normal(normals[corner * 3], normals[corner * 3 + 1], normals[corner * 3 + 2]));
                    }
                }
                if (faceColors.Length >= (f + 1) * 4)
                {
                    face.FaceColor = new Color(faceColors[f * 4], faceColors[f * 4 + 1], faceColors[f * 4 + 2], faceColors[f * 4 + 3]);
                }
                faces.Add(face);
            }
            mesh.Faces = faces;
            return mesh;
        }

        /// <summary>
        /// Writes the mesh into the plain fields of a new message.
        /// </summary>
        public static MeshDataMsg SerializeMeshToMsg(Mesh mesh)
        {
            var md = new MeshDataMsg
            {
                VertexCount = mesh.Vertices.Count,
                FaceCount = mesh.Faces.Count,
                WantOutputColorInfo = mesh.WantOutputColorInfo
            };
            foreach (var v in mesh.Vertices)
            {
                md.Vertices.Add(v.X);
                md.Vertices.Add(v.Y);
                md.Vertices.Add(v.Z);
            }

            bool anyFaceColor = mesh.Faces.Exists(f => f.FaceColor != null);
            foreach (var face in mesh.Faces)
            {
                md.FaceCornerCounts.Add(face.Corners.Count);
                md.FaceCorners.Add(face.Corners);
                foreach (var n in face.Normals)
                {
                    md.Normals.Add(n.X);
                    md.Normals.Add(n.Y);
                    md.Normals.Add(n.Z);
                }
                if (anyFaceColor)
                {
                    var c = face.FaceColor ?? mesh.MeshColor;
                    md.FaceColors.Add(c?.Red ?? 0);
                    md.FaceColors.Add(c?.Green ?? 0);
                    md.FaceColors.Add(c?.Blue ?? 0);
                    md.FaceColors.Add(c?.Alpha ?? 0);
                }
            }

            if (mesh.MeshColor != null)
            {
                md.HasColor = true;
                md.ColorR = mesh.MeshColor.FractionalRed;
                md.ColorG = mesh.MeshColor.FractionalGreen;
                md.ColorB = mesh.MeshColor.FractionalBlue;
                md.ColorA = mesh.MeshColor.FractionalAlpha;
            }
            return md;
        }

        private static T[] Read<T>(ByteString packed, RepeatedField<T> plain) where T : struct
        {
            if (!packed.IsEmpty)
            {
                return MemoryMarshal.Cast<byte, T>(packed.Span).ToArray();
            }
            var values = new T[plain.Count];
            plain.CopyTo(values, 0);
            return values;
        }

        private static int ToByte(double fraction) => (int)Math.Round(Math.Clamp(fraction, 0.0, 1.0) * 255.0);
    }
}
