namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Abstract base class of the options of a format the translator writes.
    /// </summary>
    public abstract class ConsumerOptions : Options
    {
    }
}
