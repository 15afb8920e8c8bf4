using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Producer options of a format read from files: the list of source files, all of that format.
    /// </summary>
    public abstract class FileProducerOptions : ProducerOptions
    {
        public List<Source> Sources { get; set; } = new List<Source>();

        protected FileProducerOptions(FormatType type) : base()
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
            if (Sources == null || Sources.Count == 0)
            {
                throw new JSONSerializeException("Options must contain at least one source.");
            }
            options["sources"] = Sources.ToJArray();
            return options;
        }

        /// <summary>
        /// Validate required options: every source exists and has this format's extension.
        /// </summary>
        /// <exception cref="Autodesk.DesignTranslator.ValidationException"></exception>
        public override void Validate()
        {
            var name = GetType().Name;
            if (Sources == null || Sources.Count == 0)
            {
                throw new ValidationException($"{name}: property \"Sources\" is required.");
            }

            foreach (var source in Sources)
            {
                if (!File.Exists(source.Name))
                {
                    throw new ValidationException($"{name}: cannot find file \"{source.Name}\"");
                }
                if (Utilities.ToDataFormat(source.Name) != Type)
                {
                    throw new ValidationException($"{name}: file \"{source.Name}\" does not appear to be a readable {Type} file.");
                }
            }
        }
    }

    /// <summary>
    /// Producer options for STEP files.
    /// </summary>
    public class STEPProducerOptions : FileProducerOptions
    {
        public STEPProducerOptions() : base(FormatType.STEP) { }
        public STEPProducerOptions(List<Source> sources) : this() { Sources = sources; }
    }

    /// <summary>
    /// Producer options for IFC files.
    /// </summary>
    public class IFCProducerOptions : FileProducerOptions
    {
        public IFCProducerOptions() : base(FormatType.IFC) { }
        public IFCProducerOptions(List<Source> sources) : this() { Sources = sources; }
    }

    /// <summary>
    /// Producer options for OBJ files.
    /// </summary>
    public class OBJProducerOptions : FileProducerOptions
    {
        public OBJProducerOptions() : base(FormatType.OBJ) { }
        public OBJProducerOptions(List<Source> sources) : this() { Sources = sources; }
    }

    /// <summary>
    /// Producer options for SAT, SAB, SMT and SMB files.
    /// </summary>
    public class SATProducerOptions : FileProducerOptions
    {
        public SATProducerOptions() : base(FormatType.SAT) { }
        public SATProducerOptions(List<Source> sources) : this() { Sources = sources; }
    }

    /// <summary>
    /// Producer options for TTMESH files.
    /// </summary>
    public class TTMESHProducerOptions : FileProducerOptions
    {
        public TTMESHProducerOptions() : base(FormatType.TTMESH) { }
        public TTMESHProducerOptions(List<Source> sources) : this() { Sources = sources; }
    }
}
