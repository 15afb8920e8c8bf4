using Newtonsoft.Json.Linq;

namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Consumer options for SAT output, written binary (.smb).
    /// </summary>
    public class SATConsumerOptions : FileConsumerOptions
    {
        /// <summary>
        /// Version number of the file written, e.g. 228.
        /// </summary>
        public int? Version { get; set; }
        public bool? WantOverrideStyleWithMaterialStyle { get; set; }

        public SATConsumerOptions() : base(FormatType.SAT) { }

        /// <summary>
        /// Serialize options as a JSON object; unset options are left out.
        /// </summary>
        /// <returns></returns>
        public override JObject ToJSON()
        {
            var options = base.ToJSON();
            if (Version != null)
            {
                options["version"] = Version;
            }
            if (WantOverrideStyleWithMaterialStyle != null)
            {
                options["want-override-styles-with-material-styles"] = WantOverrideStyleWithMaterialStyle;
            }
            return options;
        }
    }
}
