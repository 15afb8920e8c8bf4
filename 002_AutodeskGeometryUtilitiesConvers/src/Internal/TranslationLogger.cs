using System;
using System.IO;

namespace Autodesk.GeometryUtilities.ConversionAPI.Internal
{
    /// <summary>
    /// Gives the translator a temporary log file, but only at Debug level. On Dispose it copies
    /// that file into the Logger and deletes it. The same scheme as the toolkit's ToolkitLogger,
    /// over this library's Logger.
    /// </summary>
    internal class TranslationLogger : IDisposable
    {
        public TranslationLogger(Logger logger)
        {
            Logger = logger;
            if (logger.LogLevel == Logger.Level.Debug)
            {
                LogFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".log");
            }
        }

        public Logger Logger { get; }

        public string LogFile { get; }

        public bool IsLogging => !string.IsNullOrEmpty(LogFile);

        public void Dispose()
        {
            if (IsLogging && File.Exists(LogFile))
            {
                Logger.Log(Logger.Level.Debug, $"Translator_LOG: {Path.GetFileName(LogFile)}");
                foreach (string line in File.ReadAllLines(LogFile))
                {
                    Logger.Log(Logger.Level.Debug, $"    {line}");
                }
                File.Delete(LogFile);
            }
        }
    }
}
