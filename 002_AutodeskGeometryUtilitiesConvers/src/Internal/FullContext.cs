using System.Threading;

namespace Autodesk.GeometryUtilities.ConversionAPI.Internal
{
    /// <summary>
    /// The Context with the settings only the library itself uses: time tracking, cancellation
    /// and how the translator is run.
    /// </summary>
    internal class FullContext : Context
    {
        /// <summary>
        /// How the translator hands back its report.
        /// </summary>
        internal enum TranslatorComEnum
        {
            WithPipe,
            WithoutPipe
        }

        internal TimeTracker TimeTracker { get; } = new TimeTracker();

        /// <summary>
        /// When set, cancelling it stops the running translations and removes their outputs.
        /// </summary>
        internal CancellationTokenSource CancellationTokenSource { get; set; }

        internal TranslatorComEnum TranslatorComMethod { get; set; } = TranslatorComEnum.WithPipe;

        internal bool TranslatorWaitForAttachedDebugger { get; set; }

        /// <summary>
        /// Makes the translator wait until it is cancelled (for cancellation tests).
        /// </summary>
        internal bool TranslationCancellationTesting { get; set; }
    }
}
