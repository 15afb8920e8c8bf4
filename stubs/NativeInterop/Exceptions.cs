// STAND-IN: part of the stand-in of the native toolkit interop layer (see NativeToolkit.cs).
using System;

namespace Autodesk.NativeInterop
{
    /// <summary>
    /// A toolkit run failed.
    /// </summary>
    public class ToolkitException : Exception
    {
        public ToolkitException(string message) : base(message) { }
        public ToolkitException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Options failed their checks before a run.
    /// </summary>
    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message) { }
    }

    /// <summary>
    /// Options could not be written as JSON.
    /// </summary>
    public class JSONSerializeException : Exception
    {
        public JSONSerializeException(string message) : base(message) { }
    }
}
