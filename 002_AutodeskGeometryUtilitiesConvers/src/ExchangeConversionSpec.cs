/*
 * Describes a conversion whose source is a collection and exchange rather than a file. The output
 * name comes from the exchange id and target format. Validate checks that the exchange is present,
 * then the target format, then the exchange's own ids and token.
 */
using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;
using Autodesk.GeometryUtilities.ConversionAPI.Internal;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
  /// <summary>
  /// A conversion spec for an exchange conversion.
  /// </summary>
  public class ExchangeConversionSpec : ConversionSpec
  {
    #region Public Interface
    /// <summary>
    /// The exchange for this conversion.
    /// </summary>
    public Exchange Exchange { get; set; }

    /// <summary>
    /// Base name for output based on source data.
    /// </summary>
    public override string OutputFile
    {
      get
      {
        // SVF output goes into a subfolder, so an exchange id of "abc" gives "abc/1/abc.svf". Any
        // target not matched here, STEP included, gets ".stp".
        if (TargetFormat == DataFormat.SVF)
          return Exchange.ExchangeId + "/1/" + Exchange.ExchangeId + ".svf";
        else if (TargetFormat == DataFormat.IFC)
          return Exchange.ExchangeId + ".ifc";
        else if (TargetFormat == DataFormat.OBJ)
          return Exchange.ExchangeId + ".obj";
        else
          return Exchange.ExchangeId + ".stp";
      }
    }
    #endregion

    #region Internal
    internal override void Validate(FullContext context)
    {
      if (Exchange == null)
        throw new ExchangeDataException("Exchange conversion spec contains no exchange data.");

      // The format check runs before Exchange.Validate, so a spec with an unsupported target fails
      // on format even when its ids are also blank.
      if (TargetFormat != DataFormat.STEP &&
          TargetFormat != DataFormat.SVF &&
          TargetFormat != DataFormat.IFC &&
          TargetFormat != DataFormat.OBJ)
        throw new UnsupportedConversionException("Exchange conversion only allows targets of STEP, SVF, IFC, or OBJ.");
      Exchange.Validate();
    }
    #endregion
  }
}
