using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Runs the translator program on the producer and consumer options and returns the JSON report
    /// it gives back. The program is a child process tracked by ProcessManager, so
    /// ProcessManager.CancelAll stops it.
    /// </summary>
    public class Translator
    {
        /// <summary>
        /// How much file information the report holds.
        /// </summary>
        public enum FileInfoSettingOption
        {
            /// <summary>
            /// Translate; the report holds only errors and timing.
            /// </summary>
            Default,
            /// <summary>
            /// Translate; the report also holds the units and bodies of each source and output.
            /// </summary>
            Summary,
            /// <summary>
            /// Translate nothing; the report holds the units and bodies of each source.
            /// </summary>
            OnlyFileInfo,
        }

        /// <summary>
        /// The setting (environment variable) that names the translator program; when unset, the
        /// program is TranslatorProgram.dll beside this assembly. A .dll is started with the dotnet
        /// host, anything else as an executable.
        /// </summary>
        public const string ProgramSetting = "DESIGNTRANSLATOR_PROGRAM";

        public string ProductName { get; set; }
        public string HostSessionId { get; set; }
        public bool EnableADP { get; set; }
        public bool DisableMultithread { get; set; }
        /// <summary>
        /// Seconds a translation may run before it is stopped; 0 for no limit.
        /// </summary>
        public int TranslationTimeoutPeriod { get; set; }
        /// <summary>
        /// Number of times a translation that timed out is started again.
        /// </summary>
        public int TranslationRetryCount { get; set; }
        public ProcessorOptions ProcessorOptions { get; set; } = new ProcessorOptions();
        public ProducerOptions ProducerOptions { get; set; }
        public ConsumerOptions ConsumerOptions { get; set; }
        public FileInfoSettingOption FileInfoSetting { get; set; }
        /// <summary>
        /// The program waits for a debugger to attach before it starts.
        /// </summary>
        public bool WaitForAttachedDebugger { get; set; }
        /// <summary>
        /// The program waits until it is cancelled, to test cancellation.
        /// </summary>
        public bool TranslationCancellationTesting { get; set; }
        /// <summary>
        /// File the program appends its log to; null for none.
        /// </summary>
        public string LogFile { get; set; }

        /// <summary>
        /// Version of this library.
        /// </summary>
        public string DllVersion => typeof(Translator).Assembly.GetName().Version?.ToString();

        /// <summary>
        /// Runs the translation and returns the program's JSON report, read from its standard
        /// output pipe when withPipe, else from a report file it writes.
        /// </summary>
        /// <exception cref="Autodesk.DesignTranslator.ValidationException"></exception>
        /// <exception cref="Autodesk.DesignTranslator.TranslationException">The program failed, was stopped or timed out on every attempt.</exception>
        public string Run(bool withPipe)
        {
            if (ProducerOptions == null || ConsumerOptions == null)
            {
                throw new ValidationException("Translator: producer and consumer options are required.");
            }
            ProducerOptions.Validate();
            ConsumerOptions.Validate();

            var processor = (ProcessorOptions ?? new ProcessorOptions()).ToJSON();
            processor["product-name"] = ProductName;
            processor["host-session-id"] = HostSessionId;
            processor["enable-adp"] = EnableADP;
            processor["disable-multithread"] = DisableMultithread;
            processor["file-info-setting"] = FileInfoSetting switch
            {
                FileInfoSettingOption.Summary => "summary",
                FileInfoSettingOption.OnlyFileInfo => "only-file-info",
                _ => "default",
            };
            processor["wait-for-attached-debugger"] = WaitForAttachedDebugger;
            processor["cancellation-testing"] = TranslationCancellationTesting;
            processor["log-file"] = LogFile;
            var options = new JObject
            {
                ["processor"] = processor,
                ["producer"] = ProducerOptions.ToJSON(),
                ["consumer"] = ConsumerOptions.ToJSON(),
            };

            var optionsFile = Path.GetTempFileName();
            var reportFile = withPipe ? null : Path.GetTempFileName();
            try
            {
                File.WriteAllText(optionsFile, options.ToString());
                for (var attempt = 0; ; attempt++)
                {
                    if (TryRun(optionsFile, reportFile, out var report))
                    {
                        return report;
                    }
                    if (attempt >= TranslationRetryCount)
                    {
                        throw new TranslationException($"Translation timed out after {TranslationTimeoutPeriod} s, {attempt + 1} time(s).");
                    }
                }
            }
            finally
            {
                File.Delete(optionsFile);
                if (reportFile != null)
                {
                    File.Delete(reportFile);
                }
            }
        }

        /// <summary>
        /// One run of the program; false when it timed out and was stopped.
        /// </summary>
        private bool TryRun(string optionsFile, string reportFile, out string report)
        {
            var info = StartInfo();
            info.ArgumentList.Add("--options");
            info.ArgumentList.Add(optionsFile);
            if (reportFile != null)
            {
                info.ArgumentList.Add("--report");
                info.ArgumentList.Add(reportFile);
            }
            info.RedirectStandardOutput = reportFile == null;

            using var process = Process.Start(info);
            var id = process.Id;
            ProcessManager.Add(process);
            try
            {
                var output = reportFile == null ? process.StandardOutput.ReadToEndAsync() : null;
                if (!process.WaitForExit(TranslationTimeoutPeriod > 0 ? TranslationTimeoutPeriod * 1000 : Timeout.Infinite))
                {
                    ProcessManager.Cancel(process);
                    process.WaitForExit();
                    report = null;
                    return false;
                }
                if (process.ExitCode != 0)
                {
                    throw new TranslationException($"Translator program ended with exit code {process.ExitCode}; it failed or was cancelled.");
                }
                report = output != null ? output.Result : File.ReadAllText(reportFile);
                return true;
            }
            finally
            {
                ProcessManager.Remove(id);
            }
        }

        /// <summary>
        /// Start info of the program that the setting names, or of the default one.
        /// </summary>
        private static ProcessStartInfo StartInfo()
        {
            var program = Environment.GetEnvironmentVariable(ProgramSetting);
            if (string.IsNullOrEmpty(program))
            {
                program = Path.Combine(Path.GetDirectoryName(typeof(Translator).Assembly.Location), "TranslatorProgram.dll");
            }
            if (!File.Exists(program))
            {
                throw new TranslationException($"Translator program \"{program}\" not found; set {ProgramSetting} to its path.");
            }
            if (!program.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
            {
                return new ProcessStartInfo(program) { UseShellExecute = false };
            }
            // The dotnet host running this process, else the one on the PATH.
            var host = Environment.ProcessPath;
            if (Path.GetFileNameWithoutExtension(host ?? "") != "dotnet")
            {
                host = "dotnet";
            }
            var info = new ProcessStartInfo(host) { UseShellExecute = false };
            info.ArgumentList.Add(program);
            return info;
        }
    }
}
