namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Length (and other) units of a source or target. The unit members carry the numbers of the
    /// translator's UnitType (Autodesk.DesignTranslator), since the value is written out as a
    /// number and read back from the translator's report; Undefined is its NULL.
    /// </summary>
    public enum UnitType
    {
        /// <summary>
        /// No unit given (the translator's NULL).
        /// </summary>
        Undefined = 0,
        YottaMeter,
        ZettaMeter,
        ExaMeter,
        PetaMeter,
        TeraMeter,
        GigaMeter,
        MegaMeter,
        KiloMeter,
        HectoMeter,
        DecaMeter,
        Meter,
        DeciMeter,
        CentiMeter,
        MilliMeter,
        MicroMeter,
        NanoMeter,
        PicoMeter,
        FemtoMeter,
        AttoMeter,
        ZeptoMeter,
        YoctoMeter,
        PrinterPoint,
        PrinterPica,
        NauticalMile,
        Astronomical,
        Lightyears,
        Parsecs,
        Inch,
        Mil,
        MicroInch,
        Foot,
        Yard,
        Mile,
        Radian,
        Degree,
        MilliGram,
        Gram,
        KiloGram,
        Tonne,
        Pound,
        Ounce,
        Slug,
        Ton,
        MilliSecond,
        Second,
        Minute,
        Hour,
        Day,
        Week,
        Year,

        /// <summary>
        /// Not known yet; a target's unit is taken from the translator's report.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// Detect the unit from the source; never written out.
        /// </summary>
        AUTO = -2,
    }
}
