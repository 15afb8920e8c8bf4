/*
 * Copies body lists and style data from SDK results, meshes and file target specs into outgoing
 * messages. Most public methods come in pairs, one for AssetResultMsg and one for
 * ConversionResult, and the two in a pair share a private helper. Mesh styles come from
 * MeshUtils.GetStylesAndIndexMapping, which fills a style list, id sets and a face-to-style index
 * map. For a ConversionResult, and for an AssetResultMsg when styles come from an SDK result,
 * AppendMeshStyles expands the map into per-entity style entries. PopulateStylesFromMesh for an
 * AssetResultMsg instead goes through AppendMeshStylesDirect, which stores the map in
 * PolygonStyleIndex and the id sets as encoded bytes that GeometryTranslationHandler parses into a
 * PolygonMesh. All methods append to existing lists, so calling one twice duplicates its entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.GeometryUtilitiesService.Grpc;
using Autodesk.GeometryUtilities.ConversionAPI;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Autodesk.GeometryUtilities.SDK;
using Autodesk.GeometryUtilities.MeshAPI;
using static Autodesk.GeometryUtilities.PrimitivesAPI.StyleInfo;
using BodyType = Autodesk.GeometryUtilities.SDK.BodyType;
using Client = Autodesk.GeometryUtilities.SDK.Client;

namespace Autodesk.GeometryUtilitiesService.Services.Helpers
{
    public static class StyleHelpers
    {
        /// <summary>
        /// Copies both SDK body lists, skipping a list that is null. The body type is sent as the
        /// integer value of the SDK enum, and a null body id becomes the empty string.
        /// </summary>
        public static void PopulateBodyInfoFromSDKResult(AssetResultMsg msg, AssetInfo sdkResult)
        {
            if (sdkResult.BodyInfoList != null)
            {
                foreach (var bodyInfo in sdkResult.BodyInfoList)
                {
                    msg.BodyInfoList.Add(new BodyInfoMsg
                    {
                        Id = bodyInfo.BodyId ?? string.Empty,
                        BodyType = (int)bodyInfo.Type
                    });
                }
            }

            if (sdkResult.BodyInfoListFromTarget != null)
            {
                foreach (var bodyInfo in sdkResult.BodyInfoListFromTarget)
                {
                    msg.BodyInfoListFromTarget.Add(new BodyInfoMsg
                    {
                        Id = bodyInfo.BodyId ?? string.Empty,
                        BodyType = (int)bodyInfo.Type
                    });
                }
            }
        }

        /// <summary>
        /// Does the same as the AssetResultMsg overload, but writes into a ConversionResult.
        /// </summary>
        public static void PopulateBodyInfoFromSDKResult(ConversionResult result, AssetInfo sdkResult)
        {
            if (sdkResult.BodyInfoList != null)
            {
                foreach (var bodyInfo in sdkResult.BodyInfoList)
                {
                    result.BodyInfoList.Add(new BodyInfoMsg
                    {
                        Id = bodyInfo.BodyId ?? string.Empty,
                        BodyType = (int)bodyInfo.Type
                    });
                }
            }

            if (sdkResult.BodyInfoListFromTarget != null)
            {
                foreach (var bodyInfo in sdkResult.BodyInfoListFromTarget)
                {
                    result.BodyInfoListFromTarget.Add(new BodyInfoMsg
                    {
                        Id = bodyInfo.BodyId ?? string.Empty,
                        BodyType = (int)bodyInfo.Type
                    });
                }
            }
        }

        /// <summary>
        /// Populates style information for mesh results: the mesh's style table and the
        /// face-to-style index mapping obtained from GetStylesAndIndexMapping.
        /// </summary>
        public static void PopulateStylesFromSDKResult(AssetResultMsg msg, AssetInfo sdkResult)
        {
            // Adds styles only when the result's geometry is a Mesh. For any other geometry it
            // does nothing.
            if (sdkResult.Geometry is not Mesh mesh)
                return;

            AppendMeshStyles(msg.BodyInfoList, mesh, msg.Id);
        }

        public static void PopulateStylesFromSDKResult(ConversionResult result, AssetInfo sdkResult)
        {
            if (sdkResult.Geometry is not Mesh mesh)
                return;

            AppendMeshStyles(result.BodyInfoList, mesh, result.AssetId);
        }

        /// <summary>
        /// Populates styles directly from a Mesh (when not available in SDK result).
        /// </summary>
        public static void PopulateStylesFromMesh(ConversionResult result, Mesh mesh)
        {
            AppendMeshStyles(result.BodyInfoList, mesh, result.AssetId);
        }
        /// <summary>
        /// Unlike the ConversionResult overload, this one uses the compact encoding, which fills
        /// PolygonStylesBytes and PolygonStyleIndex instead of per-entity style entries.
        /// </summary>
        public static void PopulateStylesFromMesh(AssetResultMsg msg, Mesh mesh)
        {
            AppendMeshStylesDirect(msg, mesh);
        }

        public static void PopulateBodyInfoFromTarget(AssetResultMsg msg, FileTargetSpec fileTarget, Client sdkClient)
        {
            PopulateBodyInfo(msg.BodyInfoList, msg.BodyInfoListFromTarget, fileTarget, sdkClient);
        }

        public static void PopulateBodyInfoFromTarget(ConversionResult msg, FileTargetSpec fileTarget, Client sdkClient)
        {
            PopulateBodyInfo(msg.BodyInfoList, msg.BodyInfoListFromTarget, fileTarget, sdkClient);
        }

        /// <summary>
        /// Populates body information from a file target (output specification):
        /// the bodies of the output file go to the target list, and the target's own styles
        /// (plus its sub-entity styles) are added as one file-wide entry.
        /// </summary>
        private static void PopulateBodyInfo(Google.Protobuf.Collections.RepeatedField<BodyInfoMsg> bodyInfoList, Google.Protobuf.Collections.RepeatedField<BodyInfoMsg> bodyInfoListFromTarget, FileTargetSpec fileTarget, Client sdkClient)
        {
            // Bodies of the output file.
            if (!string.IsNullOrEmpty(fileTarget.Path) && System.IO.File.Exists(fileTarget.Path))
            {
                try
                {
                    // Any exception from reading the output file is swallowed. Bodies already
                    // added before the exception stay in the list.
                    var sourceInfo = sdkClient.GetSourceFileInfo(fileTarget.Path);
                    foreach (var body in sourceInfo)
                    {
                        // Maps body types to fixed integers: DataExchangeBody is 0, RenderBody is
                        // 1, and any other type is 2.
                        bodyInfoListFromTarget.Add(new BodyInfoMsg
                        {
                            Id = body.BodyId ?? string.Empty,
                            BodyType = body.Type switch
                            {
                                BodyType.DataExchangeBody => 0,
                                BodyType.RenderBody => 1,
                                _ => 2
                            }
                        });
                    }
                }
                catch
                {
                    // The body list is result metadata, not a reason to fail the conversion.
                }
            }

            // Styles from the target spec itself.
            if (fileTarget.Styles != null && fileTarget.Styles.Any())
            {
                // One file-wide entry with an empty Id holds every target style. Its body type is
                // 1 for FBX targets and 0 for all others.
                var asset = new BodyInfoMsg
                {
                    Id = string.Empty, // file wide style
                    BodyType = fileTarget.TargetFormat == Autodesk.GeometryUtilities.ConversionAPI.DataFormat.FBX ? 1 : 0
                };

                foreach (var style in fileTarget.Styles)
                {
                    // A missing diffuse color gives RGB 0 and alpha 255, and a missing
                    // transparency gives the default value.
                    asset.Styles.Add(new StyleInfoMsg
                    {
                        RenderStyleId = style.RenderStyleId ?? string.Empty,
                        UsedFor = (int)style.UsedFor,
                        Transparency = style.Transparency ?? default,
                        DiffuseColorRed = style.DiffuseColor?.Red ?? 0,
                        DiffuseColorGreen = style.DiffuseColor?.Green ?? 0,
                        DiffuseColorBlue = style.DiffuseColor?.Blue ?? 0,
                        DiffuseColorAlpha = style.DiffuseColor?.Alpha ?? 255
                    });
                }

                // Subentity styles specified in the FileTargetSpec.
                if (fileTarget.SubEntStyles != null)
                {
                    // Sub-entity styles are added only inside this block, so they are dropped when
                    // the target has no ordinary styles.
                    foreach (var subStyle in fileTarget.SubEntStyles)
                    {
                        asset.Styles.Add(new StyleInfoMsg
                        {
                            EntityId = subStyle.Key ?? string.Empty,
                            UsedFor = 1
                        });
                    }
                }

                bodyInfoList.Add(asset);
            }
        }

        /// <summary>
        /// Makes one mesh body (type 1) per style and uses the render style id as the body Id. A
        /// missing diffuse color makes all four channels 0 here.
        /// </summary>
        private static BodyInfoMsg CreateBodyInfoMsgFromStyle(StyleInfo style)
        {
            return new BodyInfoMsg
            {
                Id = style.RenderStyleId ?? string.Empty,
                BodyType = 1, // Mesh
                Styles =
                {
                    new StyleInfoMsg
                    {
                        RenderStyleId = style.RenderStyleId ?? string.Empty,
                        UsedFor = (int)style.UsedFor,
                        Transparency = style.Transparency ?? default,
                        DiffuseColorRed = style.DiffuseColor?.Red ?? 0,
                        DiffuseColorGreen = style.DiffuseColor?.Green ?? 0,
                        DiffuseColorBlue = style.DiffuseColor?.Blue ?? 0,
                        DiffuseColorAlpha = style.DiffuseColor?.Alpha ?? 0
                    }
                }
            };
        }

        /// <summary>
        /// Appends mesh styles + face-to-style info to a plain AssetResultMsg.
        /// Stores styles and ID sets as a compact protobuf blob (polygon_styles) rather than individual fields.
        /// </summary>
        private static void AppendMeshStylesDirect(AssetResultMsg msg, Mesh mesh)
        {
            var styles = new List<StyleInfo>();
            var idsetSet = new FDX.Proto.IdSetSet();
            var indexMapping = new Google.Protobuf.Collections.MapField<ulong, ulong>();
            // A false return only prints a warning. Whatever styles and mappings were filled are
            // still used.
            if (!MeshUtils.GetStylesAndIndexMapping(mesh, styles, idsetSet, indexMapping))
            {
                Console.Error.WriteLine("[WARN] MeshUtils.GetStylesAndIndexMapping returned false for asset " + msg.Id);
            }
            foreach (var style in styles)
            {
                msg.BodyInfoList.Add(CreateBodyInfoMsgFromStyle(style));
            }
            // Copies every entry of the face-to-style map into the message.
            msg.PolygonStyleIndex.Add(indexMapping);

            // Serialize IdSetSet as repeated fields in an IdSetSet proto wrapper
            if (idsetSet.Idsets.Count > 0)
            {
                // Builds the wire bytes of an IdSetSet by hand. Each id set becomes a field-1
                // length-delimited message holding its ids as field-1 strings. For example, a
                // single set ["a"] encodes on the inside as 0A 01 61 and on the outside as 0A 03
                // 0A 01 61. When there are no id sets, PolygonStylesBytes is left unset.
                using var styleStream = new System.IO.MemoryStream();
                using var cos = new Google.Protobuf.CodedOutputStream(styleStream);
                for (int i = 0; i < idsetSet.Idsets.Count; i++)
                {
                    var idset = idsetSet.Idsets[i];
                    using var innerStream = new System.IO.MemoryStream();
                    using var innerCos = new Google.Protobuf.CodedOutputStream(innerStream);
                    foreach (var id in idset.Id)
                    {
                        innerCos.WriteTag(1, Google.Protobuf.WireFormat.WireType.LengthDelimited);
                        innerCos.WriteString(id);
                    }
                    // Flush is needed before ToArray because CodedOutputStream buffers its writes.
                    // Without it the inner bytes would be incomplete. The outer flush is needed
                    // for the same reason.
                    innerCos.Flush();
                    var innerBytes = innerStream.ToArray();
                    cos.WriteTag(1, Google.Protobuf.WireFormat.WireType.LengthDelimited);
                    cos.WriteBytes(Google.Protobuf.ByteString.CopyFrom(innerBytes));
                }
                cos.Flush();
                msg.PolygonStylesBytes = Google.Protobuf.ByteString.CopyFrom(styleStream.ToArray());
            }
        }

        /// <summary>
        /// Appends mesh styles (styles table + face-to-style info) to a body info list.
        /// </summary>
        private static void AppendMeshStyles(Google.Protobuf.Collections.RepeatedField<BodyInfoMsg> bodyInfoList, Mesh mesh, string assetIdForWarning)
        {
            var styles = new List<StyleInfo>();
            var indexMapping = new Google.Protobuf.Collections.MapField<ulong, ulong>();
            // The id sets are thrown away on this path, and only the style list and the index map
            // are used.
            if (!MeshUtils.GetStylesAndIndexMapping(mesh, styles, new FDX.Proto.IdSetSet(), indexMapping))
            {
                Console.Error.WriteLine("[WARN] MeshUtils.GetStylesAndIndexMapping returned false for asset " + assetIdForWarning);
            }

            foreach (var style in styles)
            {
                bodyInfoList.Add(CreateBodyInfoMsgFromStyle(style));
            }

            // When the index map is not empty, its entries are gathered into one file-wide mesh
            // entry with an empty Id.
            if (indexMapping.Count > 0)
            {
                var asset = new BodyInfoMsg
                {
                    Id = string.Empty, // file wide style
                    BodyType = 1 // Mesh
                };

                // Each map key is an entity id and each value is an index into styles. For
                // example, with styles [red] and the map {7→0, 9→3}, entity "7" gets RenderStyleId
                // "red" and entity "9" gets an empty id, because 3 is past the end of the list.
                foreach (var pair in indexMapping)
                {
                    // Map value is an index into styles; set the actual style id (if any)
                    string renderStyleId = (int)pair.Value < styles.Count ? (styles[(int)pair.Value].RenderStyleId ?? string.Empty) : string.Empty;
                    asset.Styles.Add(new StyleInfoMsg
                    {
                        EntityId = pair.Key.ToString(),
                        RenderStyleId = renderStyleId,
                        UsedFor = 1
                    });
                }

                bodyInfoList.Add(asset);
            }
        }
    }
}
