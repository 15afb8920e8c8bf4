namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Logger outputs data to the proper output based on the log level.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Specifies the logging level.
        /// </summary>
        public enum Level
        {
            Debug = 0,
            Info = 1,
            Warning = 2,
            Error = 3
        }
        /// <summary>
        /// Gets or Sets the logging level.
        /// </summary>
        public Level LogLevel { get; set; }

        /// <summary>
        /// Specifies the logging target.
        /// </summary>
        public enum Target
        {
            None = 0,
            Console = 1,
            File = 2
        }
        /// <summary>
        /// Gets or Sets the logging target.
        /// </summary>
        public Target LogTarget { get; set; }

        /// <summary>
        /// Gets or Sets the file path if the logging target is a file.
        /// </summary>
        public string? LogFile { get; set; }

        private readonly object _locker = new();

        /// <summary>
        /// Logs a message at the specified level.
        /// </summary>
        public void Log(Level level, string message, Exception? exception = null)
        {
            // The exception chain is logged before the message, so a cause appears above the
            // message that describes it.
            LogException(exception);
            InnerLog(level, message);
        }

        private void LogException(Exception? exception)
        {
            if (exception != null)
            {
                InnerLog(Level.Error, exception.Message);
                if (exception.StackTrace != null)
                {
                    InnerLog(Level.Error, exception.StackTrace);
                }
                // Recursion walks the InnerException chain until it reaches null, logging each
                // level's message and stack trace at Error.
                LogException(exception.InnerException);
            }
        }

        private void InnerLog(Level level, string message)
        {
            // A message is logged when its level is at or above LogLevel. For example, with
            // LogLevel set to Warning, Warning and Error are written and Debug and Info are
            // dropped.
            if (level.CompareTo(LogLevel) >= 0)
            {
                if (LogTarget == Target.Console)
                {
                    Console.WriteLine($"[{DateTime.Now}] [{level}] " + message);
                }
                else if (LogTarget == Target.File)
                {
                    // When the target is File but no path is set, nothing is logged and no error
                    // is raised.
                    if(!string.IsNullOrWhiteSpace(LogFile))
                    {
                        // The lock serialises the create, header and append steps, so concurrent
                        // calls on one Logger do not write the header twice or interleave lines.
                        lock (_locker)
                        {
                            try
                            {
                                // The header line is written only when the file is first created.
                                if (!File.Exists(LogFile))
                                {
                                    using StreamWriter sw = File.CreateText(LogFile);
                                    sw.WriteLine("Geometry Utilities Client Log File");
                                }
                                using StreamWriter sw1 = File.AppendText(LogFile);
                                sw1.WriteLine($"[{DateTime.Now}] [{level}] " + message);
                            }
                            catch (Exception)
                            {
                                // A file I/O failure never propagates. It is reported on the
                                // console instead.
                                Console.WriteLine($"[{DateTime.Now}] [Error] Cannot access log file");
                            }
                        }
                    }
                }
            }
        }
    }
}
