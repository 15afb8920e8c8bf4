// STAND-IN: part of the stand-in of the native toolkit interop layer (see NativeToolkit.cs).
namespace Autodesk.NativeInterop
{
    /// <summary>
    /// One source of a toolkit run: a file path, or the name of an input buffer.
    /// </summary>
    public class Source
    {
        /// <summary>
        /// Path of the source file, or the key of its input buffer; the response is keyed by it.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Name of the file written for this source inside the output folder. Optional.
        /// </summary>
        public string OutputFileName { get; set; }
    }
}
