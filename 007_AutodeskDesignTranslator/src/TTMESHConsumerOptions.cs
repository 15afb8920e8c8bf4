using Newtonsoft.Json.Linq;

namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Consumer options for TTMESH output.
    /// </summary>
    public class TTMESHConsumerOptions : FileConsumerOptions
    {
        /// <summary>
        /// Write the colours into the mesh.
        /// </summary>
        public bool? AddColor { get; set; }

        public TTMESHConsumerOptions() : base(FormatType.TTMESH) { }

        /// <summary>
        /// Serialize options as a JSON object; unset options are left out.
        /// </summary>
        /// <returns></returns>
        public override JObject ToJSON()
        {
            var options = base.ToJSON();
            if (AddColor != null)
            {
                options["add-color"] = AddColor;
            }
            return options;
        }
    }
}
