/*
 * Wraps a logger so that, at Trace level only, output written to a unique temporary file is copied
 * back into it on dispose, with each line indented under a header naming the file, and the file is
 * then deleted.
 */
using Autodesk.NativeInterop;
using System;
using System.IO;

namespace Autodesk.GeometryToolkit
{
    public class ToolkitLogger : IDisposable
    {
        public ToolkitLogger(Logger logger)
        {
            Logger = logger;

            if (logger.LogLevel == Logger.Level.Trace)
            {
                // The GUID name keeps separate instances from sharing a file; below Trace the path
                // stays null, so IsLogging is false and Dispose does nothing.
                LogFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".log");
            }
        }

        public Logger Logger { get; }
        public string LogFile { get; }

        public bool IsLogging
        {
            get
            {
                return !string.IsNullOrEmpty(LogFile);
            }
        }

        public void Dispose()
        {
            // If no file exists at the path, nothing is copied or deleted.
            if (!string.IsNullOrEmpty(LogFile) && File.Exists(LogFile))
            {
                var fileName = Path.GetFileName(LogFile);
                Logger.Log(Logger.Level.Trace, $"Toolkit_LOG: {fileName}", null);

                using (StreamReader sr = new StreamReader(LogFile))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        Logger.Log(Logger.Level.Trace, $"    {line}", null);
                    }
                }
                // Runs after the using block has closed the reader.
                File.Delete(LogFile);
            }
        }
    }
}
