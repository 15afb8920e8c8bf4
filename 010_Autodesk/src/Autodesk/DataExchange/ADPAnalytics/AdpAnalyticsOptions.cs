namespace Autodesk.DataExchange.ADPAnalytics
{
    /// <summary>
    /// The Options class for ADP Analytics.
    /// </summary>
    public class AdpAnalyticsOptions
    {
        /// <summary>
        /// ADP product Key.
        /// </summary>
        public string? ProductKey { get; set; }

        /// <summary>
        /// ADP product line name.
        /// </summary>
        public string? ProductLineName { get; set; }

        /// <summary>
        /// ADP product release Id.
        /// </summary>
        public string? ProductReleaseId { get; set; }

        /// <summary>
        /// ADP product master Id.
        /// </summary>
        public string? ProductMasterId { get; set; }

        /// <summary>
        /// ADP product build Id.
        /// </summary>
        public string? ProductBuildId { get; set; }

        /// <summary>
        /// ADP product Id provider.
        /// </summary>
        public string? ProductIdProvider { get; set; }

        /// <summary>
        /// Window Handle of the process that is responsible to display frictionless privacy dialog.
        /// In non-gui cases, this Window handle will be zero.
        /// </summary>
        public IntPtr UiWindowHandle { get; set; }
    }
}
