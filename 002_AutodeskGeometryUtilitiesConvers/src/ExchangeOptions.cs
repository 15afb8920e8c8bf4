namespace Autodesk.GeometryUtilities.ConversionAPI
{
  /// <summary>
  /// Options that can be passed to the Exchange Produce and the file source
  /// spec and stored in the Context.
  /// </summary>
  public class ExchangeOptions
  {
    /// <summary>
    /// Option to override the proxy used in AdpCreateContext. Added
    /// for testing purposes.
    /// </summary>
    public string ProxyUrl { get; set; }
    /// <summary>
    /// Set to false to avoid extracting parameters.
    /// </summary>
    public bool WantParameters { get; set; } = true;
    /// <summary>
    /// Set to true to output the asset id with any label
    /// in data returned through TranslatorModelSTP. This is for debugging
    /// purposes only.
    /// </summary>
    public bool WantAssetIdAsLabel { get; set; } = false;
    /// <summary>
    /// Set to true to use the default category mapping table,
    /// false to use the table embedded in the model.
    /// </summary>
    public bool UseDefaultCategoryMappingTable { get; set; } = false;
  }
}
