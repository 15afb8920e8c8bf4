/*
 * Holds the settings for the XML consumer and turns them into a JSON object. ToJSON builds on the
 * base class's object, always adds the output folder, and adds each optional setting only when it
 * has a value. Validate only requires a non-blank output folder. ToJSON repeats that check, so
 * serializing without Validate still fails when the folder is blank.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.DesignTranslator.Internal
{
    /// <summary>
    /// Consumer Options class for xml consumer
    /// </summary>
    internal class XMLConsumerOptions : ConsumerOptions
    {
        /// <summary>
        /// Written to JSON as its position number, not its name: All is 0, PolygonWithInnerLoops is
        /// 1 and None is 2. Reordering the members changes the numbers that get sent.
        /// </summary>
        public enum TriangulatePolygonMeshOptionEnum
        {
            TriangulatePolygonMeshOption_All,
            TriangulatePolygonMeshOption_PolygonWithInnerLoops,
            TriangulatePolygonMeshOption_None
        };

        /// <summary>
        /// The full path to the output folder 
        /// </summary>
        public string OutputFolder { get; set; }
        /// <summary>
        /// All of these nullable settings follow one rule: null leaves their key out of the JSON
        /// entirely. A value of false is still written.
        /// </summary>
        public bool? SaveSat { get; set; }
        public bool? SaveSatAsBinary { get; set; }
        public bool? SaveGeometry { get; set; }
        public TriangulatePolygonMeshOptionEnum? TriangulatePolygonMeshOption { get; set; }
        public bool? DisableAllServices { get; set; }
        public bool? FlattenAssembly { get; set; }
        public bool? FlattenGeometryContainer { get; set; }
        public bool? WantOverrideStyleWithMaterialStyle { get; set; }
        public bool? GenerateGeometryChecksum { get; set; }
        public bool? GenerateBRepChecksum { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public XMLConsumerOptions() : base()
        {
            // Sets Type to XML at construction so callers don't have to. Type can still be changed
            // afterwards.
            Type = FormatType.XML;
        }

        /// <summary>
        /// Serialize options as a JSON object.
        /// </summary>
        /// <returns></returns>
        public override JObject ToJSON()
        {
            // start with base
            var options = base.ToJSON();

            // Whitespace-only paths such as "  " are rejected here as well as empty ones. This
            // throws JSONSerializeException while Validate throws ValidationException for the same
            // condition. Both derive from GeneralException, so catching that type covers either.
            if (string.IsNullOrWhiteSpace(OutputFolder))
            {
                throw new JSONSerializeException("Output folder is required in consumer options.");
            }
            options["output-folder"] = OutputFolder;

            if (SaveSat != null)
            {
                options["save-sat"] = SaveSat;
            }

            if (SaveSatAsBinary != null)
            {
                options["save-sat-as-binary"] = SaveSatAsBinary;
            }

            if (SaveGeometry != null)
            {
                options["save-geometry"] = SaveGeometry;
            }

            if (TriangulatePolygonMeshOption != null)
            {
                // The enum is cast to int, so for example PolygonWithInnerLoops goes out as 1.
                options["triangulate-mesh-option"] = (int)TriangulatePolygonMeshOption;
            }

            if (DisableAllServices != null)
            {
                options["disable-all-services"] = DisableAllServices;
            }

            if (FlattenAssembly != null)
            {
                options["flatten-assembly"] = FlattenAssembly;
            }

            if (FlattenGeometryContainer != null)
            {
                options["flatten-geometry-container"] = FlattenGeometryContainer;
            }

            if (WantOverrideStyleWithMaterialStyle != null)
            {
                // The JSON key spells "styles" in the plural, unlike the property name. Keep this
                // exact key when renaming the property.
                options["want-override-styles-with-material-styles"] = WantOverrideStyleWithMaterialStyle;
            }

            if (GenerateGeometryChecksum != null)
            {
                options["generate-geometry-checksum"] = GenerateGeometryChecksum;
            }

            if (GenerateBRepChecksum != null)
            {
                options["generate-brep-checksum"] = GenerateBRepChecksum;
            }
            return options;
        }

        /// <summary>
        /// Validate required options.
        /// </summary>
        /// <exception cref="Autodesk.DesignTranslator.ValidationException"></exception>
        public override void Validate()
        {
            // Only checks that the path is non-blank. It does not check whether the folder exists.
            if (string.IsNullOrWhiteSpace(OutputFolder))
            {
                throw new ValidationException($"{nameof(XMLConsumerOptions)}: property \"OutputFolder\" is required.");
            }
        }
    }
}
