using Autodesk.GeometryUtilities.ConversionAPI.Internal;
using Autodesk.GeometryUtilities.MeshAPI;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Conversion target specification for single file output defining the conversion
    /// output path and its associated styles and properties. This output can serve as 
    /// the ending point in the conversion pipeline and can serve as the main conversion
    /// item (e.g. file to file conversion).
    /// </summary>
    public class FileTargetSpec : TargetSpec
    {
        /// <summary>
        /// A file system path to the output file. Must be accessible by the APS conversion solution.
        /// </summary>
        public string Path { get; internal set; }

        /// <summary>
        /// The extracted or adopted body styles. This will be empty if the target
        /// file format does not support styling or depending on the conversion 
        /// beign performed.
        /// </summary>
        public IEnumerable<StyleInfo> Styles { get; internal set; }

        /// <summary>
        /// An optional sub-entity styles map to be applied in the conversion.
        /// </summary>
        public IReadOnlyDictionary<string, StyleIdSet> SubEntStyles { get; internal set; }

        /// <summary>
        /// Mesh polygon id to Body style Id map if the output is Mesh.
        /// </summary>
        public IReadOnlyDictionary<ulong, ulong> PolygonStyleIndex { get; internal set; }

        /// <summary>
        /// Path stays null when the conversion names no output file. A file target is made once its
        /// conversion has run, so it starts as Succeeded; the callers set Failed where the run or
        /// the translator's report says so.
        /// </summary>
        internal FileTargetSpec(ConversionSpec conversion, FullContext context ) : base(conversion, context.OutputDirectory)
        {
            Status = ConversionStatus.Succeeded;
            var fileName = conversion.OutputFile;
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                Path = System.IO.Path.Combine(context.OutputDirectory, fileName);

                // For the "atfxz" and "xml" debug outputs the extension is swapped, e.g. "out.ifc"
                // becomes "out.xml" in the same directory.
                if (context.DebugOutput == "atfxz" || context.DebugOutput == "xml")
                {
                    // Replace the output extension with the debug output format.
                    Path = System.IO.Path.ChangeExtension(Path, "." + context.DebugOutput);
                }
            }

            // Only asset conversions carry length units over from their source.
            if (conversion is AssetConversionSpec asc)
            {
                LengthUnits = asc.Source.LengthUnits;
            }
        }

        internal void ExtractStylesFromBodies(FileSourceSpec fileSpec)
        {
            // BRep bodies give body and sub-entity styles, while Mesh bodies give body styles and
            // a polygon map. For any other type, both are left as they were.
            if (fileSpec.BodyType == BodyType.BRep)
            {
                Styles = BodyInfo.GetStylesInfoFromListOfBodyInfo(fileSpec.SourceBodyInfoList);
                SubEntStyles = BodyInfo.GetSubEntityStylesFromListOfBodyInfo(fileSpec.SourceBodyInfoList);
            }
            else if (fileSpec.BodyType == BodyType.Mesh)
            {
                // Target bodies are preferred once they exist, because their GUIDs are the ones
                // the output carries.
                if (fileSpec.TargetBodyInfoList != null)
                {
                    // After conversion, the new Target data will have updated GUIDs
                    // for the BodyInfo and its embedded Style Info. So update these...
                    Styles = BodyInfo.GetStylesInfoFromListOfBodyInfo(fileSpec.TargetBodyInfoList);
                    PolygonStyleIndex = BodyInfo.GetPolygonStylesAndMap(fileSpec.TargetBodyInfoList);
                }
                else
                {
                    Styles = BodyInfo.GetStylesInfoFromListOfBodyInfo(fileSpec.SourceBodyInfoList);
                    PolygonStyleIndex = BodyInfo.GetPolygonStylesAndMap(fileSpec.SourceBodyInfoList);
                }
            }
        }

        internal void ExtractStylesFromMesh(Mesh? inMesh)
        {
            var styleList = new List<StyleInfo>();
            var polyStyleMap = new Dictionary<ulong, ulong>();
            // The outputs are assigned before the early returns, so an empty or colourless mesh
            // still leaves empty, non-null collections.
            Styles = styleList;
            PolygonStyleIndex = polyStyleMap;

            if (inMesh == null || inMesh.Faces.Count == 0)
                return;

            var facesList = inMesh.Faces;
            int n = facesList.Count;
            var colorsToIndex = new Dictionary<Color, int>();
            var colorsList = new List<Color>();

            // The first pass gives each distinct face colour an index in order of first
            // appearance. For example, faces red, blue, red give red 0 and blue 1.
            for (int i = 0; i < n; i++)
            {
                Color? faceColor = facesList[i].FaceColor;
                if (faceColor == null || colorsToIndex.ContainsKey(faceColor))
                    continue;

                colorsToIndex[faceColor] = colorsList.Count;
                colorsList.Add(faceColor);
            }

            if (inMesh.MeshColor == null && colorsList.Count == 0)
                return;

            // The mesh colour is appended after all face colours, so it is always the last entry;
            // the style loop relies on this to mark it.
            if (inMesh.MeshColor != null)
                colorsList.Add(inMesh.MeshColor);

            if (colorsToIndex.Count > 0)
            {
                // Faces without a colour get no map entry. In the example above the map is {0:0,
                // 1:1, 2:0}, and it indexes into the style list built below.
                for (int i = 0; i < n; i++)
                {
                    Color? faceColor = facesList[i].FaceColor;
                    if (faceColor != null && colorsToIndex.TryGetValue(faceColor, out int j))
                    {
                        polyStyleMap.Add((ulong)i, (ulong)j);
                    }
                }
            }

            var ncol = colorsList.Count;
            for (int i = 0; i < ncol; i++)
            {
                var forMesh = i == ncol - 1 && inMesh.MeshColor != null;
                var color = colorsList[i];
                // Each style gets a fresh GUID on every call, so ids are not stable across
                // repeated extraction.
                styleList.Add(new StyleInfo() { RenderStyleId = Guid.NewGuid().ToString(), DiffuseColor = new Color(color.Red, color.Green, color.Blue, color.Alpha), UsedFor = forMesh ? ColorSourceType.Mesh : ColorSourceType.Polygon, Transparency = 1f});
            }
        }
    }
}
