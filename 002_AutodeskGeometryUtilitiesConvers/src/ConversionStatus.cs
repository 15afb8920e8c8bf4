namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Outcome of one conversion target.
    /// </summary>
    public enum ConversionStatus
    {
        Incomplete = 0,
        Succeeded,
        Failed,

        Succeed = Succeeded,
    }
}
