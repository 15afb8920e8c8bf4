/*
 * Checks that SendEvent, on an analytics object configured only with a product key, reports
 * success for one create event carrying one attribute.
 */
using Autodesk.DataExchange.ADPAnalytics;
using Xunit;

namespace Tests;

public class AdpAnalyticsTests
{
    [Fact]
    public void SendEventStartsASessionAndSendsTheEvent()
    {
        IAdpAnalytics analytics = new ADPAnalytics(new AdpAnalyticsOptions { ProductKey = "DX" });

        Assert.True(analytics.SendEvent(new AdpEvent
        {
            ExchangeProcessType = "Create",
            ExchangeProcessStatus = "Succeeded",
            EventAttributes = new[] { KeyValuePair.Create("ExchangeId", "1") },
        }));
    }
}
