using Autodesk.ADPDesktopSDK;
using Autodesk.ADPDesktopSDK.Facets;

namespace Autodesk.DataExchange.ADPAnalytics
{
    /// <summary>
    /// ADP Analytics class which is responsible to track all the product usage analytics to ADP.
    /// </summary>
    public class ADPAnalytics : IAdpAnalytics
    {
        /// <summary>
        /// Options to configure ADP Analytics.
        /// </summary>
        private readonly AdpAnalyticsOptions _adpAnalyticsOptions;

        /// <summary>
        /// Session id of ADP Service.
        /// </summary>
        private string? SessionId { get; set; }

        /// <summary>
        /// Initialize a new instance of ADP Analytics with options.
        /// </summary>
        /// <param name="adpAnalyticsOptions">ADP Analytics options.</param>
        /// <exception cref="ArgumentNullException">Throws exception when <see cref="AdpAnalyticsOptions"/> object is null.</exception>
        public ADPAnalytics(AdpAnalyticsOptions adpAnalyticsOptions)
        {
            _adpAnalyticsOptions = adpAnalyticsOptions ?? throw new ArgumentNullException(nameof(adpAnalyticsOptions));
        }

        /// <summary>
        /// Sends event details to ADP service.
        /// </summary>
        /// <param name="adpEvent"> <see cref="AdpEvent"/> event object.</param>
        /// <returns>Returns true if the event is submitted successfully.</returns>
        bool IAdpAnalytics.SendEvent(AdpEvent adpEvent)
        {
            try
            {
                var adpSDKHelper = new AdpSdkHelper(_adpAnalyticsOptions);
                // Initialization runs only while SessionId is null, so the consent dialog appears
                // on the first event only; an empty string from a not-running SDK also counts as
                // set and is never retried.
                SessionId ??= adpSDKHelper.InitializeAdp();

                // The feature is rebuilt for every event, so attributes never carry over from one
                // event to the next.
                var feature = new Core(null)
                {
                    Scope = Core.ScopeEnum.Activity,
                    Type = Core.TypeEnum.Component
                };

                // Populate the Component facet
                var component = feature.Facet<Component>();
                component.ComponentName = adpEvent.ExchangeProcessType.ToString();
                component.ComponentType = adpEvent.ExchangeProcessType.ToString();
                // Custom attributes are set after the status, so an attribute with the same key is
                // set second.
                component.SetComponentAttribute("DXSDK.ProcessStatus", adpEvent.ExchangeProcessStatus.ToString());
                // Populate all other custom attributes
                foreach (var eventAttribute in adpEvent.EventAttributes)
                {
                    component.SetComponentAttribute(eventAttribute.Key, eventAttribute.Value);
                }
                // Send analytics event
                int result = ADPDesktopSDKAPI.TrackEvent(SessionId, feature, null);

                // Only a TrackEvent result of zero counts as sent; any other code returns false.
                return result == 0;
            }
            catch (Exception)
            {
                // Ignore all the event failure exception in SDK
                return false;
            }
        }

        /// <summary>
        /// Sets the window handle used to display the privacy dialog.
        /// </summary>
        /// <param name="uiWindowHandle">Window handle of the host process.</param>
        public void SetUiWindowHandle(IntPtr uiWindowHandle)
        {
            // Takes effect only when the privacy dialog is shown, which happens on the first
            // event, so it must be set before that.
            _adpAnalyticsOptions.UiWindowHandle = uiWindowHandle;
        }

        /// <summary>
        /// Un-initializes ADP service SDK.
        /// </summary>
        /// <returns>0 on success, non 0 on failure to uninitialize.</returns>
        public int UnInitializeAdp()
        {
            // If no event was sent, SessionId is still null and is passed as it is.
            return ADPDesktopSDKAPI.UnInitialize(SessionId);
        }
    }
}
