/*
 * Turns per-body color records into the style tables the conversion output needs. Each static
 * helper walks the bodies and their ColorInfoList, skips a null input list or a body without
 * colors, and returns an empty result in those cases. One helper yields distinct StyleInfo
 * objects, one groups face-color style ids by sub-entity id, and one gives each distinct style id
 * an index and maps each face polygon id to that index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.GeometryUtilities.ConversionAPI.Internal
{
    internal enum BodyType
    {
        BREP,
        MESH,
        OTHER
    }

    internal class BodyInfo
    {
        public BodyType Type { get; set; }
        public string BodyId { get; set; }
        public List<ColorInfo> ColorInfoList { get; set; }

        public static List<StyleInfo> GetStylesInfoFromListOfBodyInfo(List<BodyInfo> srcInfo)
        {
            var styles = new HashSet<StyleInfo>();
            if (srcInfo != null)
            {
                foreach (BodyInfo bodyInfo in srcInfo)
                {
                    if (bodyInfo.ColorInfoList != null)
                    {
                        foreach (ColorInfo colorInfo in bodyInfo.ColorInfoList)
                        {
                            // The diffuse color is rebuilt component by component as a
                            // MeshAPI.Color rather than reusing the record's color object.
                            var style = new StyleInfo
                            {
                                RenderStyleId = colorInfo.RenderStyleId,
                                UsedFor = colorInfo.ColorType,
                                DiffuseColor = new MeshAPI.Color(colorInfo.DiffuseColor.Red, colorInfo.DiffuseColor.Green, colorInfo.DiffuseColor.Blue, colorInfo.DiffuseColor.Alpha),
                                Transparency = colorInfo.Transparency
                            };

                            // The HashSet keeps only the first record for each render style id,
                            // compared trimmed and case-insensitively, so a later record with the
                            // same id but another color or UsedFor is dropped.
                            styles.Add(style);
                        }
                    }
                }
            }
            return styles.ToList();
        }

        /// <summary>
        /// Only FACE_COLOR records count; each entity id gets the set of its style ids, matched
        /// case-sensitively, e.g. entity "4" with styles A, A, B yields {A, B}.
        /// </summary>
        public static SubEntityStyles GetSubEntityStylesFromListOfBodyInfo(List<BodyInfo> srcInfo)
        {
            var subEntityStyles = new SubEntityStyles();
            if (srcInfo != null)
            {
                foreach (BodyInfo bodyInfo in srcInfo)
                {
                    if(bodyInfo.ColorInfoList != null)
                    {
                        foreach (ColorInfo colorInfo in bodyInfo.ColorInfoList)
                        {
                            if (colorInfo.ColorType == ColorSourceType.FACE_COLOR)
                            {
                                if(!subEntityStyles.SubEntityStylesMap.ContainsKey(colorInfo.EntityId))
                                {
                                    var styleIdSet = new StyleIdSet();
                                    styleIdSet.StyleIds.Add(colorInfo.RenderStyleId);
                                    subEntityStyles.SubEntityStylesMap.Add(colorInfo.EntityId, styleIdSet);
                                }
                                else if (!subEntityStyles.SubEntityStylesMap[colorInfo.EntityId].StyleIds.Contains(colorInfo.RenderStyleId))
                                {
                                    subEntityStyles.SubEntityStylesMap[colorInfo.EntityId].StyleIds.Add(colorInfo.RenderStyleId);
                                }
                            }
                        }
                    }
                }
            }

            return subEntityStyles;
        }

        public static Dictionary<ulong, ulong> GetPolygonStylesAndMap(List<BodyInfo> srcInfo)
        {
            var map = new Dictionary<ulong, ulong>();
            if (srcInfo != null)
            {
                // Collects every distinct render style id, from body and face colors alike, in
                // first-seen order; a style's position in this list becomes its value in the map.
                var styles = new List<string>();
                foreach (BodyInfo bodyInfo in srcInfo)
                {
                    if (bodyInfo.ColorInfoList != null)
                    {
                        foreach (ColorInfo colorInfo in bodyInfo.ColorInfoList)
                        {
                            if (!styles.Contains(colorInfo.RenderStyleId))
                            {
                                styles.Add(colorInfo.RenderStyleId);
                            }
                        }
                    }
                }

                foreach (BodyInfo bodyInfo in srcInfo)
                {
                    if(bodyInfo.ColorInfoList != null)
                    {
                        foreach (ColorInfo colorInfo in bodyInfo.ColorInfoList)
                        {
                            if(colorInfo.ColorType == ColorSourceType.FACE_COLOR)
                            {
                                // EntityId must be a decimal number that fits in a ulong;
                                // otherwise ulong.Parse throws.
                                ulong polygonId = ulong.Parse(colorInfo.EntityId);
                                // The first pass added every id, so the index is never -1.
                                // Example: colors A (body), B (face on "7") and A (face on "9")
                                // give styles [A, B] and the map {7→1, 9→0}.
                                int styleIndex = styles.IndexOf(colorInfo.RenderStyleId);
                                // A polygon id that appears twice keeps the style seen first.
                                if (!map.ContainsKey(polygonId))
                                {
                                    map.Add(polygonId, (ulong)styleIndex);
                                }
                            }
                        }
                    }
                }
            }

            // Polygons without a face color get no entry, and a null or empty input gives an empty
            // map.
            return map;
        }
    }
}
