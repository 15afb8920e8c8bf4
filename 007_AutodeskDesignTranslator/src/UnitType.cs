/*
 * Lists the units a source can declare. Each member's numeric value is its position in this list,
 * since none are set explicitly.
 */
namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Type of units understood by XML translator.
    /// </summary>
    public enum UnitType : long
    {
        /// <summary>
        /// NULL is 0 and is the default for Source.Units, and ToJArray leaves the units key out for
        /// it. Any other member is sent as its position, so Meter goes out as 11. Inserting a
        /// member shifts every value after it.
        /// </summary>
        NULL,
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
    }
};
