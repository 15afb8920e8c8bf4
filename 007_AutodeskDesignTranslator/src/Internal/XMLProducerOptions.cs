/*
 * Holds the input side of an XML translation: a list of Source entries plus one optional flag.
 * Validate checks that every source names an existing local file with an .xml extension. ToJSON
 * adds the sources array and the flag to the base object, but only checks that the list is
 * non-empty.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.DesignTranslator.Internal
{
    /// <summary>
    /// Producer options used by XML translator.
    /// </summary>
    internal class XMLProducerOptions : ProducerOptions
    {
        /// <summary>
        /// Starts as an empty list, so both Validate and ToJSON throw until at least one source is
        /// added.
        /// </summary>
        public List<Source> Sources { get; set; } = new List<Source>();
        public bool? WantRestoreInsecureASMFiles { get; set; }        

        public XMLProducerOptions() : base()
        {
            Type = FormatType.XML;
        }

        /// <summary>
        /// Stores the caller's list itself, so later changes to that list show up here. Passing
        /// null leaves Sources null, which the null checks below reject.
        /// </summary>
        public XMLProducerOptions(List<Source> sources) : this()
        {
            Sources = sources;
        }

        /// <summary>
        /// Serialize options as a JSON object.
        /// </summary>
        /// <returns></returns>
        public override Newtonsoft.Json.Linq.JObject ToJSON()
        {
            // start with base
            var options = base.ToJSON();

            if (Sources == null || Sources.Count == 0)
            {
                throw new JSONSerializeException("Options must contain at least one source.");
            }
            // Each source is serialized by Utilities.ToJArray, which drops unset units, a false
            // override flag and empty styles.
            options["sources"] = Sources.ToJArray();

            if (WantRestoreInsecureASMFiles != null)
            {
                options["want-restore-insecure-asm-files"] = WantRestoreInsecureASMFiles;
            }
            return options;
        }

        /// <summary>
        /// Validate required options.
        /// </summary>
        /// <exception cref="Autodesk.DesignTranslator.ValidationException"></exception>
        public override void Validate()
        {
            if (Sources == null || Sources.Count == 0)
            {
                throw new ValidationException($"{nameof(XMLProducerOptions)}: property \"Sources\" is required.");
            }

            foreach (var source in Sources)
            {
                // A source given as a URL, or with a null Name, fails here because File.Exists
                // returns false for it.
                if (!File.Exists(source.Name))
                {
                    throw new ValidationException($"{nameof(XMLProducerOptions)}: cannot find file \"{source.Name}\"");
                }

                // The format check looks only at the file extension. A file named "model.XML"
                // passes without its contents being read.
                if (Utilities.ToDataFormat(source.Name) != FormatType.XML)
                {
                    throw new ValidationException($"{nameof(XMLProducerOptions)}: file \"{source.Name}\" does not appear to be a readable XML file.");
                }
            }
        }
    }
}
