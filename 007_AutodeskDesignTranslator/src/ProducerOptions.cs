namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Abstract base class of the options of a format the translator reads.
    /// </summary>
    public abstract class ProducerOptions : Options
    {
    }
}
