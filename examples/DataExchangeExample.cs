/*
 * Walks one exchange through a connector built on an in-memory Client. It creates the exchange,
 * reads it back, publishes a new version and asks for updates, then lists the exchanges that pass
 * validation. It then copies the exchange's link, deletes it, lists again and sends one analytics
 * event. Connector records each exchange its create returns, and its listings pass that record to
 * GetValidExchangesAsync. The identifier and the ExchangeItem are both built from the created
 * exchange, so every later step depends on the create succeeding.
 */
using Autodesk.DataExchange;
using Autodesk.DataExchange.ADPAnalytics;
using Autodesk.DataExchange.BaseModels;
using Autodesk.DataExchange.Core;
using Autodesk.DataExchange.Core.Enums;
using Autodesk.DataExchange.Core.Models;
using Autodesk.DataExchange.Interface;
using DataExchange = Autodesk.DataExchange.Core.Models.DataExchange;

namespace Examples
{
    /// <summary>
    /// The host's part: a design application's connector model over the stand-in client creates an
    /// exchange, reads it back, finds its update, lists the valid exchanges, copies its link,
    /// deletes it and sends a usage event. The link's web host comes from DXWebHost_ACC.
    /// </summary>
    public static class DataExchangeExample
    {
        /// <summary>
        /// A connector that keeps the exchanges it created.
        /// </summary>
        private class Connector : BaseReadWriteExchangeModel
        {
            /// <summary>
            /// Guarded by a lock because creates may run concurrently. Entries are never removed,
            /// so a deleted exchange is still passed to GetValidExchangesAsync in later listings.
            /// </summary>
            private readonly List<DataExchange> cache = new List<DataExchange>();

            public Connector(IClient client) : base(client)
            {
            }

            public override async Task<DataExchange> CreateExchangeAsync(ExchangeInput exchange, CancellationToken cancellationToken = default)
            {
                // The exchange is recorded only after the base create returns, so a create that
                // throws leaves the cache unchanged.
                var created = await base.CreateExchangeAsync(exchange, cancellationToken);
                lock (cache) cache.Add(created);
                return created;
            }

            public override async Task<List<DataExchange>> GetExchangesAsync(ExchangeSearchFilter exchangeSearchFilter) =>
                await GetValidExchangesAsync(exchangeSearchFilter, GetCachedExchanges());

            public override List<DataExchange> GetCachedExchanges()
            {
                // Returns a snapshot, so callers can iterate it without holding the lock while
                // creates continue.
                lock (cache) return cache.ToList();
            }

            public override Task<bool> SelectElementsAsync(List<string> exchangeIds) => Task.FromResult(false);

            public override Task UpdateExchangeAsync(ExchangeItem exchangeItem, CancellationToken cancellationToken = default) => Task.CompletedTask;

            public override Task<IEnumerable<string>> UnloadExchangesAsync(List<ExchangeItem> exchanges) => Task.FromResult<IEnumerable<string>>(null);
        }

        /// <summary>
        /// Blocks on the async run so the synchronous top-level switch can call it.
        /// </summary>
        public static void Run() => RunAsync().GetAwaiter().GetResult();

        private static async Task RunAsync()
        {
            // Client stores each exchange file on SDKOptions.HostingProvider unless the create
            // request names its own host; with neither, the create returns a failed result.
            var client = new Client(new SDKOptions { HostingProvider = new HostingProvider("hub1", "US") });
            var connector = new Connector(client);

            var created = await connector.CreateExchangeAsync(new ExchangeInput
            {
                ExchangeTitle = "Level 1 walls",
                ExchangeDescription = "Walls of level 1",
                ProjectID = "b.project1",
                FolderID = "folder1",
                FolderPath = "/Project Files/Exchanges",
                ProjectType = ProjectType.ACC,
            });
            Console.WriteLine($"created {created.ExchangeID} in {created.FileURN} at {created.FileVersionId}");

            // Client looks exchanges up by ExchangeId alone; the other two ids are carried along.
            var identifier = new DataExchangeIdentifier { CollectionId = created.CollectionID, ExchangeId = created.ExchangeID, HubId = created.HubId };
            var read = await connector.GetExchangeAsync(identifier);
            Console.WriteLine($"got {read.ExchangeID}: \"{read.ExchangeDescription}\", version {read.GetExchangeVersion()}");

            // Adds a file version and raises ExchangeModified. An unknown ExchangeId throws here,
            // because Client reads its dictionary with the indexer.
            client.AddExchangeVersion(identifier);
            // Passes `created`, whose FileVersionId was read at creation, before the version above
            // was added.
            var updated = await connector.GetLatestUpdatesForExchangesAsync(new List<DataExchange> { created });
            Console.WriteLine($"updates after a new version: {updated.Count} ({string.Join(", ", updated.Select(e => e.ExchangeID))})");

            foreach (var exchange in await connector.GetExchangesAsync(new ExchangeSearchFilter()))
            {
                Console.WriteLine($"valid: {exchange.ExchangeID} {exchange.ValidationStatus.StatusCode} in {exchange.FolderPath}, update available {exchange.IsUpdateAvailable}");
            }

            // Client's delete finds the exchange by FileURN only, so the item's FileURN must match
            // the created one.
            var item = new ExchangeItem { ProjectType = ProjectType.ACC, HubRegion = created.HubRegion, ProjectURN = created.ProjectURN, FolderURN = created.FolderURN, FileURN = created.FileURN };
            await connector.CopyExchangeLinkAsync(item);
            Console.WriteLine($"link: {System.Windows.Clipboard.GetText()}");

            // Client removes its record and hides the file; deleting the same FileURN again gives
            // a failed result.
            Console.WriteLine($"deleted: {await connector.DeleteExchangeAsync(item)}");
            // The deleted exchange is still in the connector's cache, so it is listed again with
            // the status validation gives it now.
            foreach (var exchange in await connector.GetExchangesAsync(new ExchangeSearchFilter()))
            {
                Console.WriteLine($"after delete: {exchange.ExchangeID} {exchange.ValidationStatus.StatusCode} {exchange.ValidationStatus.ResponseMessage}");
            }

            IAdpAnalytics analytics = new ADPAnalytics(new AdpAnalyticsOptions { ProductKey = "example" });
            var sent = analytics.SendEvent(new AdpEvent { ExchangeProcessType = "Create", ExchangeProcessStatus = "Succeeded" });
            Console.WriteLine($"analytics event sent: {sent}");
        }
    }
}
