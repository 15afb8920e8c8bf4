using System.IO;

namespace Autodesk.GeometryUtilities.BRepAPI
{
    /// <summary>
    /// Provides options for saving BRep files
    /// </summary>
    public class BRepSaveOptions
    {
        /// <summary>
        /// Format in which the brep will be saved
        /// </summary>
        public BRepSaveFormat Format { get; set; } = BRepSaveFormat.SMB;

        /// <summary>
        /// Output directory for saving the brep. Defaults to the current working directory.
        /// </summary>
        public string OutputDirectory { get; set; } = Directory.GetCurrentDirectory();
    };
}
