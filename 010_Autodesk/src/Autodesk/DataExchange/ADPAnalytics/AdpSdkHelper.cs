using Autodesk.ADPDesktopSDK;
using Autodesk.ADPDesktopSDK.Facets;

namespace Autodesk.DataExchange.ADPAnalytics
{
    /// <summary>
    /// Helper class which helps to initialize ADP SDK functionality to perform various SDK operations.
    /// </summary>
    public class AdpSdkHelper
    {
        /// <summary>
        /// ADP Analytics options. <see cref="AdpAnalyticsOptions"/>
        /// </summary>
        private readonly AdpAnalyticsOptions _adpAnalyticsOptions;

        /// <summary>
        /// ADP result code when the ADP SDK is initialized but not running.
        /// </summary>
        private const int AdpInitializedNotRunning = 12;

        /// <summary>
        /// Session id.
        /// </summary>
        private string? _sessionId;

        /// <summary>
        /// Initializes the new instance of ADP Analytics SDK helper.
        /// </summary>
        /// <param name="adpAnalyticsOptions">ADP Analytics SDK options.</param>
        /// <exception cref="ArgumentNullException">Throws exception when the ADP Analytics SDK options is null.</exception>
        public AdpSdkHelper(AdpAnalyticsOptions adpAnalyticsOptions)
        {
            _adpAnalyticsOptions = adpAnalyticsOptions ?? throw new ArgumentNullException(nameof(adpAnalyticsOptions));
        }

        /// <summary>
        /// Returns the initialize status of ADP SDK.
        /// </summary>
        private bool IsInitialized => _sessionId != null;

        /// <summary>
        /// Initializes ADPDesktopSDK in dll with the necessary <see cref="Product"/> metrics.
        /// If the SDK is initialized but not running, an empty session id is returned.
        /// If no session id is returned by the SDK, this will throw an exception.
        /// Otherwise it displays the privacy dialog and sets the host product.
        /// </summary>
        /// <returns>The session id of ADP SDK, or an empty string when the SDK is not running.</returns>
        public string InitializeAdp()
        {
            var product = new Product
            {
                ProductKey = _adpAnalyticsOptions.ProductKey,
                ProductLineName = _adpAnalyticsOptions.ProductLineName,
                ProductReleaseId = _adpAnalyticsOptions.ProductReleaseId,
                ProductMasterId = _adpAnalyticsOptions.ProductMasterId,
                ProductBuildId = _adpAnalyticsOptions.ProductBuildId,
                ProductIdProvider = _adpAnalyticsOptions.ProductIdProvider
            };

            int result = ADPDesktopSDKAPI.Initialize(product, out _sessionId);

            // Code 12 means the SDK is initialized but not running; the empty string is returned
            // before any session check, so no dialog is shown.
            if (result == AdpInitializedNotRunning)
            {
                return "";
            }

            // Any other result with a null session id throws, which SendEvent turns into a false
            // return.
            if (_sessionId == null)
            {
                throw new InvalidOperationException("Initialize did not return a valid session Id");
            }

            // The dialog is shown with English text and a window handle of zero for non-GUI hosts;
            // the host product is set only after it.
            ADPDesktopSDKAPI.DisplayDADialog("en", true, _adpAnalyticsOptions.UiWindowHandle);
            ADPDesktopSDKAPI.SetHostProduct(_sessionId);
            return _sessionId;
        }
    }
}
