using Newtonsoft.Json.Linq;

namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Abstract base class of the options of a format the translator reads.
    /// </summary>
    public abstract class ProducerOptions : Options
    {
        /// <summary>
        /// File of the external schemas that the sources' properties use, one JSON schema a line;
        /// null for none.
        /// </summary>
        public string SchemaFile { get; set; }

        /// <summary>
        /// Serialize options as a JSON object.
        /// </summary>
        /// <returns></returns>
        public override JObject ToJSON()
        {
            var options = base.ToJSON();
            if (SchemaFile != null)
            {
                options["schema-file"] = SchemaFile;
            }
            return options;
        }
    }
}
