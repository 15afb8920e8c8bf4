// STAND-IN: part of the stand-in of the native toolkit interop layer (see NativeToolkit.cs).
using System;
using System.Diagnostics;

namespace Autodesk.NativeInterop
{
    /// <summary>
    /// Host logger handed to the toolkit wrappers. Lines go to the trace listeners.
    /// </summary>
    public class Logger
    {
        public enum Level
        {
            Trace,
            DEBUG,
            Info,
            tkINFO,
            ERROR,
            Error,
            tkERROR,
            Fatal
        }

        /// <summary>
        /// Level the host logs at; only Trace makes the wrappers ask the engine for a log file.
        /// </summary>
        public Level LogLevel { get; } = Level.Info;

        public void Log(Level level, string message, Exception exception = null)
        {
            System.Diagnostics.Trace.WriteLine(exception == null ? $"[{level}] {message}" : $"[{level}] {message} {exception}");
        }
    }
}
