using System;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// Addresses of the data exchange service.
    /// </summary>
    public static class DX
    {
        /// <summary>
        /// The address of an exchange. The host follows the DXSDKEnvironment environment variable
        /// ("stg" for staging, production otherwise).
        /// </summary>
        public static string ExchangeUrl(string collectionId, string exchangeId)
        {
            var env = Environment.GetEnvironmentVariable("DXSDKEnvironment") ?? "prod";
            var host = env.Equals("stg", StringComparison.OrdinalIgnoreCase) ? "developer-stg.api.autodesk.com" : "developer.api.autodesk.com";
            return $"https://{host}/exchange/v1/collections/{collectionId}/exchanges/{exchangeId}";
        }
    }
}
