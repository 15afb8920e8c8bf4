using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;
using Autodesk.GeometryUtilities.ConversionAPI.Internal;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
  /// <summary>
  /// Container for information to access a collection and exchange.
  /// </summary>
  public class Exchange
  {
    #region Public Interface
    /// <summary>
    /// Collection identifier for the exchange.
    /// </summary>
    public string CollectionId { get; set; }

    /// <summary>
    /// Exchange identifier within the collection.
    /// </summary>
    public string ExchangeId { get; set; }

    /// <summary>
    /// Access token to provide AUTH credentials.
    /// </summary>
    public string AccessToken { get; set; }

    /// <summary>
    /// Url to use in accessing the exchange.
    /// </summary>
    public string Url { get { return DX.ExchangeUrl(CollectionId, ExchangeId); } }
    #endregion

    #region Internal
    /// <summary>
    /// Internal validation.
    /// </summary>
    internal void Validate()
    {
      // All three values are required. Whitespace counts as missing, and the checks throw in this
      // order.
      if (string.IsNullOrWhiteSpace(CollectionId))
        throw new ExchangeDataException("Exchange data must contain a collection id.");
      if (string.IsNullOrWhiteSpace(ExchangeId))
        throw new ExchangeDataException("Exchange data must contain an exchange id.");
      if (string.IsNullOrWhiteSpace(AccessToken))
        throw new ExchangeDataException("No access token given in Exchange data.");
    }
    #endregion
  }
}
