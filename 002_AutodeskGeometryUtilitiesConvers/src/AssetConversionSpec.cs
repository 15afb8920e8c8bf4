using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;
using Autodesk.GeometryUtilities.ConversionAPI.Internal;
using System.IO;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
  /// <summary>
  /// A conversion spec for conversions that are not exchange conversions.
  /// </summary>
  public class AssetConversionSpec : ConversionSpec
  {
    #region Public Properties
    /// <summary>
    /// The source for convesion.
    /// </summary>
    public SourceSpec Source { get; set; }
    #endregion

    #region Public Interface
    /// <summary>
    /// Base name for output based on source data.
    /// </summary>
    public override string OutputFile
    {
      get
      {
        string res = string.Empty;
        if (Source != null)
        {
          // A file source names the output after its path without the extension, and any other
          // source uses its ID. For example "C:\\in\\part.step" gives "part" plus the target
          // suffix.
          FileSourceSpec fileSpec = Source as FileSourceSpec;
          if (fileSpec != null)
            res = Path.GetFileNameWithoutExtension(fileSpec.Path) + TargetFormat.FileSuffixFromFormat();
          else
            res = Source.ID + TargetFormat.FileSuffixFromFormat();
        }
        // With no Source this is an empty string, not null.
        return res;
      }
    }
    #endregion

    #region Inernal
    /// <summary>
    /// Validate the Autodesk.GeometryUtilities.ConversionAPI.AssetConversionSpec to verify it is complete
    /// </summary>
    /// <param name="context">The writable context where the specification will "live".</param>
    /// <exception cref="Exceptions.ConversionSpecException">Thrown for validation errors in Autodesk.GeometryUtilities.ConversionAPI.AssetConversionSpec.</exception>
    internal override void Validate(FullContext context)
    {
      if (Source == null)
        throw new SourceDataException("Asset conversion spec contains no source data.");
      // An instance may only appear nested inside another source, never as the top-level source.
      if (Source is InstanceSpec)
        throw new InvalidInstanceSpecException("Instance source specs are not allowed at the top level.");

      // Each validation starts with a fresh ID set, so duplicate checks cover only this source
      // tree.
      SourceSpecSet sourceIDSet = new SourceSpecSet();
      Source.Validate(context, TargetFormat, false, sourceIDSet);
    }

    /// <summary>
    /// Returns true if this conversion is "geometry" conversion as opposed to a domain data conversion.
    /// </summary>
    internal bool IsGeometryConversion
    {
      get
      {
        // Throws NullReferenceException when Source is null. Validate rejects that case, so call
        // Validate first.
        return Source.SourceFormat == DataFormat.Mesh || Source.SourceFormat == DataFormat.BRep || TargetFormat == DataFormat.Mesh || TargetFormat == DataFormat.BRep;
      }
    }
    #endregion
  }
}
