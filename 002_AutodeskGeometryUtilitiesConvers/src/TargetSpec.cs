namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Base for one output target of a conversion.
    /// </summary>
    public abstract class TargetSpec
    {
        internal TargetSpec(ConversionSpec conversion, string outputDirectory)
        {
            // The format is copied from the conversion at construction, so later changes to the
            // conversion's format do not reach this target.
            TargetFormat = conversion.TargetFormat;            
            ConversionSpec = conversion;
        }

        /// <summary>
        /// A target starts as Incomplete (a FileTargetSpec as Succeeded) until its status is set
        /// internally.
        /// </summary>
        public ConversionStatus Status { get; internal set; } = ConversionStatus.Incomplete;

        public DataFormat TargetFormat { get; internal set; } = DataFormat.Undefined;

        public UnitType LengthUnits { get; internal set; } = UnitType.Undefined;

        public ConversionSpec ConversionSpec { get; internal set; }
    }
}
