namespace Autodesk.DataExchange.ADPAnalytics
{
    /// <summary>
    /// Tracks product usage analytics.
    /// </summary>
    public interface IAdpAnalytics
    {
        /// <summary>
        /// Sends event details to the analytics service.
        /// </summary>
        /// <param name="adpEvent"> <see cref="AdpEvent"/> event object.</param>
        /// <returns>Returns true if the event is submitted successfully.</returns>
        bool SendEvent(AdpEvent adpEvent);
    }
}
