using Autodesk.GeometryUtilities.ConversionAPI.Internal;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
  /// <summary>
  /// Base class for conversion specification.
  /// </summary>
  public abstract class ConversionSpec
  {
    #region Public Interface
    /// <summary>
    /// The ouput file that will result from conversion.
    /// </summary>
    public abstract string OutputFile { get; }

    /// <summary>
    /// The target export format in which a translated file is saved.
    /// </summary>
    public DataFormat TargetFormat { get; set; }
    #endregion

    #region Internal
    /// <summary>
    /// Constructor.
    /// </summary>
    protected ConversionSpec()
    {

    }

    /// <summary>
    /// Validate the Autodesk.GeometryUtilities.ConversionAPI.ConversionSpec to verify it is complete
    /// </summary>
    /// <param name="context">The writable context where the specification will "live".</param>
    /// <exception cref="Exceptions.ConversionSpecException">Thrown for validation errors in ConversionSpec.</exception>
    internal abstract void Validate(FullContext context);
    #endregion
  }
}
