/*
 * Tests the exchange jobs a connector model inherits: the minimal subclass throws from every
 * member it overrides, so a test passes only if the base class does the work without calling them.
 * Each test instance builds a hosting provider, a client over it and the model over that client,
 * so exchanges from one test are invisible to another. Tests create exchanges through the model,
 * change the server side through the host or client (deleting a folder, adding a version), then
 * check what the model reports: details, update flags, status codes, create events, delete
 * results, copied links and cancellation.
 */
using Autodesk.DataExchange;
using Autodesk.DataExchange.BaseModels;
using Autodesk.DataExchange.Core;
using Autodesk.DataExchange.Core.Enums;
using Autodesk.DataExchange.Core.Events;
using Autodesk.DataExchange.Core.Models;
using Autodesk.DataExchange.Exceptions;
using Autodesk.DataExchange.Interface;
using Xunit;
using DataExchange = Autodesk.DataExchange.Core.Models.DataExchange;

namespace Tests;

public class ExchangeModelTests
{
    /// <summary>A connector model as a design application derives it; the jobs under test are the base's.</summary>
    private class Connector : BaseReadWriteExchangeModel
    {
        public Connector(IClient client) : base(client) { }
        /// <summary>
        /// Each override throws, so any base job that reached one would fail its test.
        /// </summary>
        public override Task<List<DataExchange>> GetExchangesAsync(ExchangeSearchFilter filter) => throw new NotSupportedException();
        public override List<DataExchange> GetCachedExchanges() => throw new NotSupportedException();
        public override Task<bool> SelectElementsAsync(List<string> exchangeIds) => throw new NotSupportedException();
        public override Task UpdateExchangeAsync(ExchangeItem exchangeItem, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public override Task<IEnumerable<string>> UnloadExchangesAsync(List<ExchangeItem> exchanges) => throw new NotSupportedException();
    }

    /// <summary>
    /// Kept as a field so tests can delete folders on the same host the client uses.
    /// </summary>
    private readonly HostingProvider host = new HostingProvider("hub1", "US");
    private readonly Client client;
    private readonly Connector model;

    public ExchangeModelTests()
    {
        client = new Client(new SDKOptions { HostingProvider = host });
        model = new Connector(client);
    }

    /// <summary>
    /// Each call creates a new exchange; only the folder varies, and the discipline attribute
    /// "arch" is what the update validation later compares against.
    /// </summary>
    private Task<DataExchange> CreateAsync(string folder = "folder1") =>
        model.CreateExchangeAsync(new ExchangeInput { ExchangeTitle = "Walls", ProjectID = "b.project1", FolderID = folder, FolderPath = "/Project Files", Attributes = { ["discipline"] = "arch" } });

    /// <summary>
    /// The key the model and client use to look up an exchange, built from a created exchange's
    /// IDs.
    /// </summary>
    private static DataExchangeIdentifier IdOf(DataExchange exchange) =>
        new DataExchangeIdentifier { CollectionId = exchange.CollectionID, ExchangeId = exchange.ExchangeID, HubId = exchange.HubId };

    [Fact]
    public async Task GetExchangeReturnsTheStoredExchangeAndFailsForAnUnknownOne()
    {
        var created = await CreateAsync();

        var exchange = await model.GetExchangeAsync(IdOf(created));

        // A tuple lets one assertion cover all three file fields.
        Assert.Equal((created.FileURN, created.FolderURN, created.FileVersionId), (exchange.FileURN, exchange.FolderURN, exchange.FileVersionId));
        // An ID that was never created makes the lookup throw.
        await Assert.ThrowsAsync<DataSyncException>(() => model.GetExchangeAsync(new DataExchangeIdentifier { ExchangeId = "none" }));
    }

    [Fact]
    public async Task GetLatestUpdatesReturnsOnlyTheExchangeWithANewerVersion()
    {
        var updated = await CreateAsync();
        var current = await CreateAsync();
        // Only the first exchange gets a second version on the server.
        client.AddExchangeVersion(IdOf(updated));

        var result = await model.GetLatestUpdatesForExchangesAsync(new List<DataExchange> { updated, current });

        // Only the exchange with a newer version comes back, and the other keeps IsUpdateAvailable
        // false.
        Assert.Equal(new[] { updated }, result);
        Assert.False(current.IsUpdateAvailable);
    }

    [Fact]
    public async Task GetValidExchangesGivesEachExchangeItsStatus()
    {
        var inDeletedFolder = await CreateAsync("folder2");
        // Deleting the folder after creation makes the exchange invalid even though its own file
        // was never deleted.
        host.DeleteFolder("folder2");
        var deleted = await CreateAsync();
        await model.DeleteExchangeAsync(new ExchangeItem { ProjectURN = deleted.ProjectURN, FolderURN = deleted.FolderURN, FileURN = deleted.FileURN });
        var active = await CreateAsync();
        client.AddExchangeVersion(IdOf(active));
        // Held without its folder: its file is still checked.
        var noFolder = await CreateAsync();
        noFolder.FolderURN = null;

        var result = await model.GetValidExchangesAsync(new ExchangeSearchFilter(), new List<DataExchange> { inDeletedFolder, deleted, active, noFolder });

        // In input order: 404 for the one in the deleted folder and for the deleted one, 200 for
        // the two still present.
        Assert.Equal(new[] { 404, 404, 200, 200 }, new[] { inDeletedFolder, deleted, active, noFolder }.Select(e => e.ValidationStatus.StatusCode));
        // Invalid exchanges stay in the result with their status, so all four come back.
        Assert.Equal(4, result.Count);
        // Versions 1 and 2 are on the server, the connector holds 1.
        Assert.True(active.IsUpdateAvailable);
        Assert.Equal("/Project Files", active.FolderPath);
    }

    [Fact]
    public async Task WriterCreatesValidatesAndDeletesWithTheCreateEventsAroundCreation()
    {
        var before = new TaskCompletionSource<ExchangeInput>();
        var after = new TaskCompletionSource<DataExchange>();
        // SetResult throws on a second call, so each event has to fire once for its handler to
        // complete cleanly.
        model.BeforeCreateExchange += (s, e) => before.SetResult(e.ExchangeInput);
        model.AfterCreateExchange += (s, e) => after.SetResult(e.DataExchange);

        // Null means nothing blocks creation.
        Assert.Null(await model.ValidateCanCreateExchangeAsync());
        var created = await CreateAsync();

        // The five-second bound lets events raised asynchronously still count, while a missing one
        // fails instead of hanging.
        Assert.Equal("Walls", (await before.Task.WaitAsync(TimeSpan.FromSeconds(5))).ExchangeTitle);
        Assert.Same(created, await after.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        // The given attributes differ from the created exchange's in value (discipline "struct"
        // against "arch") and in name ("phase" is new); the expected list also includes
        // MissingParameters and fixes the order.
        Assert.Equal(new[] { "MissingParameters", "MismatchAttributeValue", "MismatchAttributeName" },
            await model.ValidateCanUpdateExchangeAsync(new Dictionary<string, object>
            {
                ["ParameterTypeName"] = "Length",
                ["ExchangeIdentifier"] = IdOf(created),
                ["Attributes"] = new Dictionary<string, string> { ["discipline"] = "struct", ["phase"] = "1" },
            }));
        var item = new ExchangeItem { ProjectURN = created.ProjectURN, FolderURN = created.FolderURN, FileURN = created.FileURN };
        Assert.True(await model.DeleteExchangeAsync(item));
        // A second delete of the same item returns false instead of throwing.
        Assert.False(await model.DeleteExchangeAsync(item));
        await Assert.ThrowsAsync<DataSyncException>(() => model.GetExchangeAsync(IdOf(created)));
    }

    [Theory]
    [InlineData(ProjectType.ACC, "US", "https://acc.host.test/docs/files/projects/project1?folderUrn=folder1&entityId=file1")]
    [InlineData(ProjectType.FusionTeam, "EMEA", "https://emea.team.test/projects/project1/folders/folder1/detail/viewer/items/file1")]
    [InlineData(ProjectType.Other, "US", "https://other.host.test")]
    public async Task CopyExchangeLinkPutsTheLinkOfTheProjectTypeOnTheClipboard(ProjectType projectType, string region, string link)
    {
        // Sets a web host for each project type, plus a region-specific one for EMEA, for the
        // duration of the block.
        using (new EnvironmentScope(
            ("DXWebHost_ACC", "https://acc.host.test"),
            ("DXWebHost_FusionTeam", "https://team.test"),
            ("DXWebHost_FusionTeam_EMEA", "https://emea.team.test"),
            ("DXWebHost_Other", "https://other.host.test")))
        {
            // For the ACC row, the link joins the ACC host, the project ID with its "b." prefix
            // dropped, and the folder and file as query parameters; the EMEA row picks the region
            // host; Other gets its bare host.
            await model.CopyExchangeLinkAsync(new ExchangeItem { ProjectType = projectType, HubRegion = region, ProjectURN = "b.project1", FolderURN = "folder1", FileURN = "file1" });

            // Reads the text back from the same Clipboard class the model writes to.
            Assert.Equal(link, System.Windows.Clipboard.GetText());
        }
    }

    [Fact]
    public async Task GetLatestExchangeDataStopsAfterTheBeforeEventWhenCancelled()
    {
        var beforeRan = false;
        var detailsAsked = false;
        // The before event is an ordinary event, while the details handler is an async delegate
        // returning a Task.
        model.BeforeGetLatestExchangeDetails += (s, e) => beforeRan = true;
        model.GetLatestExchangeDetails += e => { detailsAsked = true; return Task.CompletedTask; };

        // The token is already cancelled when created; ThrowsAnyAsync also accepts
        // TaskCanceledException, which derives from OperationCanceledException.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => model.OnGetLatestExchangeDataAction(new ExchangeItem(), new CancellationToken(true)));

        // The before event runs ahead of the cancellation check, and the details handler never
        // runs.
        Assert.True(beforeRan);
        Assert.False(detailsAsked);
    }
}
