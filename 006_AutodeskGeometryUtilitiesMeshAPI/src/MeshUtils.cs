using Autodesk.GeometryUtilities.PrimitivesAPI;
using FDX.Proto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.GeometryUtilities.MeshAPI
{
    /// <summary>
    /// Helpers over meshes.
    /// </summary>
    public static class MeshUtils
    {
        /// <summary>
        /// Extracts one style per distinct face color, plus one for the mesh color (last), and
        /// maps each colored face index to its style index. Each style also gets an id set holding
        /// its style id, in the same order, so the map indexes both lists.
        /// Returns false when the mesh has no faces or no color at all.
        /// </summary>
        public static bool GetStylesAndIndexMapping(Mesh inMesh, List<StyleInfo> outStylesInfo, IdSetSet outIdSets, IDictionary<ulong, ulong> outStylesIndexMap)
        {
            try
            {
                // An empty or null mesh gives no styles and returns false.
                if (inMesh == null || inMesh.Faces.Count < 1)
                {
                    return false;
                }

                var stylesList = new List<Color>();

                // Check valid colors in mesh faces
                foreach (var face in inMesh.Faces)
                {
                    // Colors are compared with ==, so whether two faces share a style depends on
                    // how Color defines equality. Order of first appearance decides each style
                    // index.
                    if (face.FaceColor != null && stylesList.FirstOrDefault(x => x == face.FaceColor) == null)
                    {
                        stylesList.Add(face.FaceColor);
                    }
                }

                // If we get no valid Faces Colors, and no valid Mesh Color, no need to continue and extract styles
                if (stylesList.Count == 0 && inMesh.MeshColor == null)
                {
                    return false;
                }

                // If a valid Mesh Color is found, it shall be placed at the end of the styles list.
                if (inMesh.MeshColor != null)
                {
                    // The mesh color always goes last, even if it equals a face color. The loop
                    // below uses that last slot to mark the Body style.
                    stylesList.Add(inMesh.MeshColor);
                }

                Color[] colorsArray = stylesList.ToArray();

                // Mapping between faces and styles related to vertex color extraction
                ulong i = 0;
                foreach (var face in inMesh.Faces)
                {
                    if (face.FaceColor != null)
                    {
                        // Array.IndexOf uses Equals and finds the first match, so face colors
                        // never resolve to the mesh color slot appended at the end.
                        int index = Array.IndexOf(colorsArray, face.FaceColor);
                        // Faces with no color get no entry, so the map can be sparse.
                        outStylesIndexMap.Add(i, (ulong)index);
                    }
                    i++;
                }

                // Setting of the styles info
                for (int s = 0; s < colorsArray.Length; s++)
                {
                    bool isMeshColor = s == colorsArray.Length - 1 && inMesh.MeshColor != null;

                    // Each call makes new style ids, so the same mesh read twice gives different
                    // RenderStyleIds.
                    string actStyle = Guid.NewGuid().ToString();
                    outStylesInfo.Add(new StyleInfo
                    {
                        RenderStyleId = actStyle,
                        DiffuseColor = new Color
                        {
                            Red = colorsArray[s].Red,
                            Green = colorsArray[s].Green,
                            Blue = colorsArray[s].Blue,
                            Alpha = colorsArray[s].Alpha
                        },
                        UsedFor = isMeshColor ? ColorSourceType.Body : ColorSourceType.Mesh,
                        Transparency = 1.0f
                    });
                    outIdSets.Idsets.Add(new IdSet { Id = { actStyle } });
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
