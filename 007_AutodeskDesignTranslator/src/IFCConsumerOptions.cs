using Newtonsoft.Json.Linq;

namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Consumer options for IFC output.
    /// </summary>
    public class IFCConsumerOptions : FileConsumerOptions
    {
        public enum GeometryConversionEnum
        {
            NoConversion = 0,
            AllToMesh,
            AllToFacetedBRep,
        }

        public bool? WantOpeningsInHierarchy { get; set; }
        /// <summary>
        /// Map the source's parameters to IFC properties by the parameter mapping table.
        /// </summary>
        public bool? UseParameterMapping { get; set; }
        public GeometryConversionEnum? GeometryConversion { get; set; }

        public IFCConsumerOptions() : base(FormatType.IFC) { }

        /// <summary>
        /// Serialize options as a JSON object; unset options are left out.
        /// </summary>
        /// <returns></returns>
        public override JObject ToJSON()
        {
            var options = base.ToJSON();
            if (WantOpeningsInHierarchy != null)
            {
                options["want-openings-in-hierarchy"] = WantOpeningsInHierarchy;
            }
            if (UseParameterMapping != null)
            {
                options["use-parameter-mapping"] = UseParameterMapping;
            }
            if (GeometryConversion != null)
            {
                // Written as the enum's number: NoConversion is 0.
                options["geometry-conversion"] = (int)GeometryConversion;
            }
            return options;
        }
    }
}
