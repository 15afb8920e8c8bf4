using Newtonsoft.Json.Linq;

namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Consumer options for SVF output.
    /// </summary>
    public class SVFConsumerOptions : FileConsumerOptions
    {
        /// <summary>
        /// View data; null for none.
        /// </summary>
        public float[] ViewData { get; set; }

        public SVFConsumerOptions() : base(FormatType.SVF) { }

        /// <summary>
        /// Serialize options as a JSON object; unset options are left out.
        /// </summary>
        /// <returns></returns>
        public override JObject ToJSON()
        {
            var options = base.ToJSON();
            if (ViewData != null)
            {
                options["view-data"] = ViewData.ToJArray();
            }
            return options;
        }
    }
}
