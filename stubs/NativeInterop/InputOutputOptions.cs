// STAND-IN: part of the stand-in of the native toolkit interop layer (see NativeToolkit.cs).
namespace Autodesk.NativeInterop
{
    /// <summary>
    /// Base of the options for the input side of a toolkit run.
    /// </summary>
    public abstract class InputOptions : GeometryToolkit.Options
    {
    }

    /// <summary>
    /// Base of the options for the output side of a toolkit run.
    /// </summary>
    public abstract class OutputOptions : GeometryToolkit.Options
    {
    }
}
