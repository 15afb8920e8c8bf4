using Newtonsoft.Json.Linq;

namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Consumer options of a format written to files in an output folder.
    /// </summary>
    public abstract class FileConsumerOptions : ConsumerOptions
    {
        /// <summary>
        /// The full path to the output folder 
        /// </summary>
        public string OutputFolder { get; set; }

        protected FileConsumerOptions(FormatType type) : base()
        {
            Type = type;
        }

        /// <summary>
        /// Serialize options as a JSON object.
        /// </summary>
        /// <returns></returns>
        public override JObject ToJSON()
        {
            // start with base
            var options = base.ToJSON();
            if (string.IsNullOrWhiteSpace(OutputFolder))
            {
                throw new JSONSerializeException("Output folder is required in consumer options.");
            }
            options["output-folder"] = OutputFolder;
            return options;
        }

        /// <summary>
        /// Validate required options.
        /// </summary>
        /// <exception cref="Autodesk.DesignTranslator.ValidationException"></exception>
        public override void Validate()
        {
            if (string.IsNullOrWhiteSpace(OutputFolder))
            {
                throw new ValidationException($"{GetType().Name}: property \"OutputFolder\" is required.");
            }
        }
    }

    /// <summary>
    /// Consumer options for OBJ output.
    /// </summary>
    public class OBJConsumerOptions : FileConsumerOptions
    {
        public OBJConsumerOptions() : base(FormatType.OBJ) { }
    }
}
