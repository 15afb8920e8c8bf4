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
        /// Extracts styles and vertex color index mapping from a Mesh.
        /// </summary>
        public static bool GetStylesAndIndexMapping(Autodesk.GeometryUtilities.MeshAPI.Mesh inMesh, List<Autodesk.GeometryUtilities.PrimitivesAPI.StyleInfo> outStylesInfo, IdSetSet outIdSets, IDictionary<ulong, ulong> outStylesIndexMap)
        {
            try
            {
                // An empty or null mesh gives no styles and returns false, so the caller leaves
                // the spec unchanged.
                if (inMesh == null || inMesh.Faces.Count < 1)
                {
                    return false;
                }
                
                var stylesList = new List<Autodesk.GeometryUtilities.PrimitivesAPI.Color>();
                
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
                
                Autodesk.GeometryUtilities.PrimitivesAPI.Color[] colorsArray = stylesList.ToArray();

                // Mapping between faces and styles related to vertex color extraction
                if (stylesList.Count > 0)
                {
                    ulong i = 0;
                    foreach (var face in inMesh.Faces)
                    {
                        if (face.FaceColor != null)
                        {
                            // Array.IndexOf uses Equals, not the == used above. It finds the first
                            // match, so face colors never resolve to the mesh color slot appended
                            // at the end.
                            int index = Array.IndexOf(colorsArray, face.FaceColor);
                            // Faces are numbered from zero in enumeration order. Faces with no
                            // color get no entry, so the map can be sparse.
                            outStylesIndexMap.Add(i, (ulong)index);
                        }
                        i++;
                    }
                }
                
                // Setting of the styles info 
                for (int i = 0; i < colorsArray.Length; i++)
                {
                    bool isMeshColor = false;
                    
                    if (i == colorsArray.Length - 1 && inMesh.MeshColor != null)
                    {
                        isMeshColor = true;
                    }
                    
                    // Each call makes new style ids, so the same mesh read twice gives different
                    // RenderStyleIds.
                    string actStyle = Guid.NewGuid().ToString();
                    outStylesInfo.Add(new Autodesk.GeometryUtilities.PrimitivesAPI.StyleInfo
                    {
                        RenderStyleId = actStyle,
                        DiffuseColor = new Autodesk.GeometryUtilities.PrimitivesAPI.Color
                        {
                            Red = colorsArray[i].Red,
                            Green = colorsArray[i].Green,
                            Blue = colorsArray[i].Blue,
                            Alpha = colorsArray[i].Alpha
                        },
                        UsedFor = isMeshColor ? Autodesk.GeometryUtilities.PrimitivesAPI.ColorSourceType.Body : Autodesk.GeometryUtilities.PrimitivesAPI.ColorSourceType.Mesh,
                        Transparency = 1.0f
                    });
                    // Each style's id set holds its style id, in the same order as the styles.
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
