using Newtonsoft.Json.Linq;

namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Options of the translation run itself, as opposed to those of the formats read and written.
    /// </summary>
    public class ProcessorOptions
    {
        /// <summary>
        /// Folder where the translator writes its journal; null for none.
        /// </summary>
        public string JournalPath { get; set; }

        /// <summary>
        /// Debug options as a JSON string, e.g. {"debug-output": "xml"}; null for none.
        /// </summary>
        public string DebugOptions { get; set; }

        /// <summary>
        /// Serialize options as a JSON object; unset options are left out.
        /// </summary>
        /// <returns></returns>
        public virtual JObject ToJSON()
        {
            var options = new JObject();
            if (!string.IsNullOrEmpty(JournalPath))
            {
                options["journal-path"] = JournalPath;
            }
            if (!string.IsNullOrEmpty(DebugOptions))
            {
                options["debug-options"] = DebugOptions;
            }
            return options;
        }
    }
}
