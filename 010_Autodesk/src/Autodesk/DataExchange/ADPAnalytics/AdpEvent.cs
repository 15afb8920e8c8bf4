namespace Autodesk.DataExchange.ADPAnalytics
{
    /// <summary>
    /// One usage event of an exchange process.
    /// </summary>
    public class AdpEvent
    {
        /// <summary>
        /// Kind of exchange process (sent as the component's name and type).
        /// </summary>
        public string ExchangeProcessType { get; set; } = string.Empty;

        /// <summary>
        /// Status of the process (sent as the DXSDK.ProcessStatus attribute).
        /// </summary>
        public string ExchangeProcessStatus { get; set; } = string.Empty;

        /// <summary>
        /// Further attributes of the event.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> EventAttributes { get; set; } = new List<KeyValuePair<string, string>>();
    }
}
