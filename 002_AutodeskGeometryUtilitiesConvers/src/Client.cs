using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;
using Autodesk.GeometryUtilities.ConversionAPI.Internal;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
  /// <summary>
  /// The main class for using the Autodesk.GeometryUtilities.ConversionAPI
  /// </summary>
  public class Client
  {
    #region Private fields
    private FullContext _context = new FullContext();
    #endregion

    #region Public Properties
    /// <summary>
    /// The "context" under which this client operates.
    /// </summary>
    public Context Context
    {
      get { return _context; }
    }

    /// <summary>
    /// Time tracking for this Client.
    /// </summary>
    public TimeTracker TimeTracker
    {
      get { return _context.TimeTracker; }
    }
    #endregion

    #region Public Interface
    /// <summary>
    /// Default constructor
    /// </summary>
    public Client()
    {

    }

    /// <summary>
    /// Explicit Ouput Directory Constructor.
    /// </summary>
    /// <param name="outputDirectory">The explicit output directory</param>
    public Client(string outputDirectory)
    {
      Context.OutputDirectory = outputDirectory;
    }

    /// <summary>
    /// Convert the given conversions. Sources will be validated before the conversion operation is started.
    /// </summary>
    /// <param name="conversions">The conversions to perform</param>
    /// <returns>A list of TargetSpecs describing the outcome of the conversions</returns>
    /// <exception cref="ConversionSpecException">Thrown for specific conversion specification errors.</exception>
    public IEnumerable<TargetSpec> ConvertSources(IEnumerable<ConversionSpec> conversions)
    {
      // The timer is stopped in finally, so it is balanced even when a call fails.
      _context.TimeTracker.StartConvertSources();
      try
      {
        // Validation runs before the schema file is written and before any conversion starts. An
        // invalid spec therefore never leaves partial output.
        Validate(conversions);
        _context.Schemas.OutputToFile();

        List<ExchangeConversionSpec> exchangeConversions = new List<ExchangeConversionSpec>();
        List<AssetConversionSpec> assetConversions = new List<AssetConversionSpec>();
        // A spec that is neither exchange nor asset still passes validation, is not converted, and
        // is dropped from the result.
        foreach (var conversion in conversions)
        {
          var exchangeConversion = conversion as ExchangeConversionSpec;
          if (exchangeConversion != null)
          {
            exchangeConversions.Add(exchangeConversion);
          }
          else
          {
            var assetConversion = conversion as AssetConversionSpec;
            if (assetConversion != null)
            {
              assetConversions.Add(assetConversion);
            }
          }
        }

        IEnumerable<TargetSpec> exchangeTargetSet = GeometryConverter.ConvertExchanges(_context, exchangeConversions);
        IEnumerable<TargetSpec> assetTargetSet = GeometryConverter.ConvertAssets(_context, assetConversions, false, true);

        return CombineTargets(conversions, exchangeTargetSet, assetTargetSet);
      }
      catch (GeneralException ex)
      {
        Context.Logger.Log(Logger.Level.Error, "Exception: " + ex.Message);
        throw;
      }
      catch (Exception ex)
      {
        Context.Logger.Log(Logger.Level.Error, Resources.LogMessages.ConversionAPISystemException, ex);
        throw new GeometryConversionException(Resources.LogMessages.ConversionAPISystemException, ex);
      }
      finally
      {
        // The schema file is removed on both success and failure.
        _context.Schemas.RemoveFile();
        _context.TimeTracker.StopConvertSources();
      }
    }

    /// <summary>
    /// Get the style info for a source spec.
    /// </summary>
    /// <param name="sourceSpec">The source in question.</param>
    /// <returns>An enumeration containing the renderstyles found in the input and their owners</returns>
    /// <exception cref="SourceDataException"> Thrown for errors in source specification </exception>
    /// <exception cref="GeometryConversionException">Thrown for conversion errors</exception>
    /// <exception cref="SourceFormatException">Thrown for unsupported source format</exception>
    public IEnumerable<StyleInfo> GetStylesInfo(FileSourceSpec sourceSpec)
    {
      // Only STEP, IFC and OBJ are accepted. The check runs before the try block, so
      // StylesException reaches the caller without the logging below.
      if (sourceSpec.SourceFormat != DataFormat.STEP &&
          sourceSpec.SourceFormat != DataFormat.IFC &&
          sourceSpec.SourceFormat != DataFormat.OBJ)
        throw new StylesException("Unsupported source format for style extraction.");
      try
      {
        // The body info list is cached on the spec, so a second call on the same spec does not
        // convert again.
        if(sourceSpec.SourceBodyInfoList == null)
        {
          DataFormat targetFormat = sourceSpec.SourceFormat.InferTargetFormat();
          if (targetFormat == DataFormat.Unknown)
            throw new StylesException("Unsupported source format for body count.");

          SourceSpecSet sourceIDSet = new SourceSpecSet();
          sourceSpec.Validate(_context, targetFormat, false, sourceIDSet);
          AssetConversionSpec assetConversion = new AssetConversionSpec()
          {
            Source = sourceSpec,
            TargetFormat = targetFormat
          };
          // The conversion is run for its side effect of filling sourceSpec.SourceBodyInfoList.
          GeometryConverter.ConvertGeometryAsset(_context, assetConversion, true);
        }
        return BodyInfo.GetStylesInfoFromListOfBodyInfo(sourceSpec.SourceBodyInfoList);
      }
      catch (GeneralException ex)
      {
        Context.Logger.Log(Logger.Level.Error, "Exception: " + ex.Message);
        throw;
      }
      catch (Exception ex)
      {
        Context.Logger.Log(Logger.Level.Error, Resources.LogMessages.ConversionAPISystemException, ex);
        throw new StylesException(Resources.LogMessages.ConversionAPISystemException, ex);
      }
    }

    /// <summary>
    /// Get the number of bodies in the source.
    /// </summary>
    /// <param name="sourceSpec">The source in question.</param>
    /// <returns>The number of bodies found in the input source.</returns>
    /// <exception cref="SourceDataException"> Thrown for errors in source specification </exception>
    /// <exception cref="GeometryConversionException">Thrown for conversion errors</exception>
    /// <exception cref="SourceFormatException">Thrown for unsupported source format</exception>
    public int SourceBodyCount(FileSourceSpec sourceSpec)
    {
      // The conversion only runs when no cached body info exists. Otherwise the count already
      // stored on the spec is returned.
      if(sourceSpec.SourceBodyInfoList == null)
      {
        if (sourceSpec.SourceFormat == DataFormat.MULTI)
          throw new BodyCountException("Unsupported source format for body count.");

        DataFormat targetFormat = sourceSpec.SourceFormat.InferTargetFormat();
        if (targetFormat == DataFormat.Unknown)
          throw new BodyCountException("Unsupported source format for body count.");

        try
        {
          SourceSpecSet sourceIDSet = new SourceSpecSet();
          sourceSpec.Validate(_context, targetFormat, false, sourceIDSet);
          AssetConversionSpec assetConversion = new AssetConversionSpec()
          {
            Source = sourceSpec,
            TargetFormat = targetFormat
          };
          GeometryConverter.ConvertGeometryAsset(_context, assetConversion, true);
        }
        catch (GeneralException ex)
        {
          Context.Logger.Log(Logger.Level.Error, "Exception: " + ex.Message);
          throw;
        }
        catch (Exception ex)
        {
          Context.Logger.Log(Logger.Level.Error, Resources.LogMessages.ConversionAPISystemException, ex);
          throw new BodyCountException(Resources.LogMessages.ConversionAPISystemException, ex);
        }
      }
      // When body info was already present, the format checks above are skipped.
      return sourceSpec.SourceBodyCount;
    }

    /// <summary>
    /// Get the body/surface info of the source file.
    /// </summary>
    /// <param name="sourceSpec">The source file in question.</param>
    /// <returns>Information about the bodies/surfaces in the source file.</returns>
    /// <exception cref="SourceDataException"> Thrown for errors in source specification </exception>
    /// <exception cref="GeometryConversionException">Thrown for conversion errors</exception>
    /// <exception cref="SourceFormatException">Thrown for unsupported source format</exception>
    public IEnumerable<BodyInfo> SourceBodyInfo(FileSourceSpec sourceSpec)
    {
      // This follows the same cache-or-convert pattern as SourceBodyCount, but throws
      // BodyInfoException.
      if(sourceSpec.SourceBodyInfoList == null)
      {
        if (sourceSpec.SourceFormat == DataFormat.MULTI)
          throw new BodyInfoException("Unsupported source format for body info.");

        DataFormat targetFormat = sourceSpec.SourceFormat.InferTargetFormat();
        if (targetFormat == DataFormat.Unknown)
          throw new BodyInfoException("Unsupported source format for body info query.");

        try
        {
          SourceSpecSet sourceIDSet = new SourceSpecSet();
          sourceSpec.Validate(_context, targetFormat, false, sourceIDSet);
          AssetConversionSpec assetConversion = new AssetConversionSpec()
          {
            Source = sourceSpec,
            TargetFormat = targetFormat
          };
          GeometryConverter.ConvertGeometryAsset(_context, assetConversion, true);
        }
        catch (GeneralException ex)
        {
          Context.Logger.Log(Logger.Level.Error, "Exception: " + ex.Message);
          throw;
        }
        catch (Exception ex)
        {
          Context.Logger.Log(Logger.Level.Error, Resources.LogMessages.ConversionAPISystemException, ex);
          throw new BodyInfoException(Resources.LogMessages.ConversionAPISystemException, ex);
        }
      }
      // safe guard if the feature is not supported
      if (sourceSpec.SourceBodyInfoList == null)
        return new List<BodyInfo>();
      // The spec's own list is returned, not a copy.
      return sourceSpec.SourceBodyInfoList;
    }

    /// <summary>
    /// Get source info from a list of source spec.
    /// </summary>
    /// <param name="sourceSpecs">The source specification list.</param>
    /// <returns>Information about the bodies and styles in the source file spec.</returns>
    public IEnumerable<FileSourceInfo> SourceInfo(IEnumerable<FileSourceSpec> sourceSpecs)
    {
      try
      {
        List<AssetConversionSpec> assetRequests = new List<AssetConversionSpec>();
        // sourceSpecs is enumerated twice, so a lazy sequence must yield the same specs both
        // times.
        foreach (FileSourceSpec fileSpec in sourceSpecs)
        {
          if (fileSpec.SourceBodyInfoList == null)
          {
            DataFormat targetFormat = fileSpec.SourceFormat.InferTargetFormat();
            AssetConversionSpec request = new AssetConversionSpec()
            {
              Source = fileSpec,
              TargetFormat = targetFormat
            };
            // The request is built before the format check, but it is only added once the spec
            // validates.
            if (targetFormat == DataFormat.Unknown)
              throw new SourceInfoException("Unsupported source format for source info query.");
            SourceSpecSet sourceIDSet = new SourceSpecSet();
            fileSpec.Validate(_context, targetFormat, false, sourceIDSet);
            assetRequests.Add(request);
          }
        }
        // All uncached specs are converted in one batch. Specs that already have body info are
        // reported as they are.
        if (assetRequests.Count > 0)
          GeometryConverter.ConvertAssets(_context, assetRequests, true, true);
        List<FileSourceInfo> res = new List<FileSourceInfo>();
        foreach (FileSourceSpec fileSpec in sourceSpecs)
          res.Add(new FileSourceInfo(fileSpec));
        return res;
      }
      catch (GeneralException ex)
      {
        Context.Logger.Log(Logger.Level.Error, "Exception: " + ex.Message);
        throw;
      }
      catch (Exception ex)
      {
        Context.Logger.Log(Logger.Level.Error, Resources.LogMessages.ConversionAPISystemException, ex);
        throw new SourceInfoException(Resources.LogMessages.ConversionAPISystemException, ex);
      }
    }
    #endregion

    #region Private Functions
    /// <summary>
    /// The first TargetSpec seen for each ConversionSpec wins, and exchange results come before
    /// asset results. The output follows the input order and leaves out conversions with no target.
    /// </summary>
    private static IEnumerable<TargetSpec> CombineTargets(IEnumerable<ConversionSpec> conversions, IEnumerable<TargetSpec> targetSet1,
      IEnumerable<TargetSpec> targetSet2)
    {
      Dictionary<ConversionSpec, TargetSpec> targetConversions = new Dictionary<ConversionSpec, TargetSpec>();
      foreach (var spec in targetSet1)
      {
        if (spec.ConversionSpec != null && !targetConversions.ContainsKey(spec.ConversionSpec))
          targetConversions[spec.ConversionSpec] = spec;
      }
      foreach (var spec in targetSet2)
      {
        if (spec.ConversionSpec != null && !targetConversions.ContainsKey(spec.ConversionSpec))
          targetConversions[spec.ConversionSpec] = spec;
      }

      List<TargetSpec> fullList = new List<TargetSpec>(targetConversions.Count);
      foreach (var conversionSpec in conversions)
      {
        TargetSpec targetSpec;
        if (targetConversions.TryGetValue(conversionSpec, out targetSpec) && targetSpec != null)
          fullList.Add(targetSpec);
      }
      return fullList;
    }

    /// <summary>
    /// Throws if the output directory is missing or no specs are given. Batches of 64 or more are
    /// validated in parallel.
    /// </summary>
    internal void Validate(IEnumerable<ConversionSpec> conversions)
    {
      const int parallelValidateThreshold = 64;

      // The output directory must already exist. It is never created here.
      if (string.IsNullOrWhiteSpace(Context.OutputDirectory) || !Directory.Exists(Context.OutputDirectory))
        throw new OutputDirectoryException("Directory is unspecified or does not exist.");

      // Materialize the input once so a lazy sequence is not enumerated
      // more than once during validation.
      IList<ConversionSpec> materialized = conversions as IList<ConversionSpec>;
      if (materialized == null)
        materialized = conversions.ToList();

      if (materialized.Count == 0)
        throw new ConversionDataException("No conversion specs given to convert.");

      // Small batches are validated sequentially.
      if (materialized.Count < parallelValidateThreshold)
      {
        foreach (ConversionSpec conversion in materialized)
          conversion.Validate(_context);
        return;
      }

      // Large batches are validated in parallel. The first inner exception
      // is rethrown so callers see the original exception type rather than
      // an AggregateException.
      try
      {
        // Spec Validate methods run at the same time on the shared context, so they must tolerate
        // concurrent calls.
        Parallel.ForEach(materialized, conversion => conversion.Validate(_context));
      }
      catch (AggregateException agg)
      {
        Exception firstFault = null;
        // When several specs fail, the error that is reported depends on thread scheduling.
        foreach (Exception inner in agg.Flatten().InnerExceptions)
        {
          if (firstFault == null) firstFault = inner;
        }
        if (firstFault != null)
          ExceptionDispatchInfo.Capture(firstFault).Throw();
        throw;
      }
    }
    #endregion
  }
}
