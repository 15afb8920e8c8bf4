// STAND-IN: the cloud data-exchange SDK's client (IClient, Client, SDKOptions, the request and
// result models) that 001 is written against. The service can't be had, so Client keeps the
// exchanges in memory: each lives as a file on the HostingProvider it was created on, and every
// answer is read from what was created, versioned or deleted here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.DataExchange.Core.Events;
using Autodesk.DataExchange.Core.Interface;
using Autodesk.DataExchange.Core.Models;
using Autodesk.DataExchange.Models;

namespace Autodesk.DataExchange
{
    /// <summary>
    /// Settings of a client.
    /// </summary>
    public class SDKOptions
    {
        /// <summary>
        /// Where exchange files are stored.
        /// </summary>
        public HostingProvider HostingProvider { get; set; }

        /// <summary>
        /// The connector's local folder (thumbnails are saved under it).
        /// </summary>
        public string ConnectorRootPath { get; set; }

        public Interface.ILogger Logger { get; set; } = new Logger();

        /// <summary>
        /// Handed on to each create request unread.
        /// </summary>
        public object ContractProvider { get; set; }
    }

    /// <summary>
    /// Writes log lines to the trace listeners.
    /// </summary>
    public class Logger : Interface.ILogger
    {
        public void Information(string message, string source) => System.Diagnostics.Trace.TraceInformation($"{source}: {message}");
        public void Warning(string message, string source) => System.Diagnostics.Trace.TraceWarning($"{source}: {message}");
        public void Error(Exception exception) => System.Diagnostics.Trace.TraceError(exception.ToString());
    }

    /// <summary>
    /// Raises <see cref="ExchangeModified"/> when a version is added to an exchange.
    /// </summary>
    public class EventsController : IEventsController
    {
        public event EventHandler<ExchangeUpdatedEventArgs> ExchangeModified;

        internal void RaiseExchangeModified() => ExchangeModified?.Invoke(this, new ExchangeUpdatedEventArgs());
    }

    /// <summary>
    /// In-memory data-exchange service.
    /// </summary>
    public class Client : Interface.IClient
    {
        private readonly object sync = new object();
        /// <summary>Each exchange by its id, with the host that stores its file.</summary>
        private readonly Dictionary<string, (ExchangeDetails Details, HostingProvider Host)> exchanges = new Dictionary<string, (ExchangeDetails, HostingProvider)>();
        private readonly EventsController eventsController = new EventsController();

        public Client(SDKOptions sdkOptions)
        {
            SDKOptions = sdkOptions ?? throw new ArgumentNullException(nameof(sdkOptions));
        }

        public SDKOptions SDKOptions { get; }

        public IEventsController EventsController => eventsController;

        public Task<Result<ExchangeDetails>> GetExchangeDetailsAsync(DataExchangeIdentifier exchangeIdentifier)
        {
            lock (sync)
            {
                if (!exchanges.TryGetValue(exchangeIdentifier.ExchangeId, out var exchange))
                {
                    return Task.FromResult(Result<ExchangeDetails>.Fail($"Exchange {exchangeIdentifier.ExchangeId} not found."));
                }
                var (details, host) = exchange;
                var copy = details.Copy();
                copy.FileVersionId = host.GetFileVersionId(details.FileURN);
                copy.LastModifiedTime = host.GetLastModifiedTime(details.FileURN);
                return Task.FromResult(Result<ExchangeDetails>.Ok(copy));
            }
        }

        public async Task<Result<string>> GetLatestExchangeVersionAsync(DataExchangeIdentifier exchangeIdentifier)
        {
            var details = await GetExchangeDetailsAsync(exchangeIdentifier);
            return details.IsFailed ? Result<string>.Fail(details.Errors) : Result<string>.Ok(details.Value.FileVersionId);
        }

        /// <summary>
        /// Creates the exchange's file (version 1) on the request's host and records the exchange.
        /// </summary>
        public Task<Result<ExchangeDetails>> CreateExchangeAsync(ExchangeCreateRequestBase request, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var accRequest = (ExchangeCreateRequestACC)request;
            var host = accRequest.Host ?? SDKOptions.HostingProvider;
            if (host == null)
            {
                return Task.FromResult(Result<ExchangeDetails>.Fail("No hosting provider to store the exchange."));
            }
            var details = new ExchangeDetails
            {
                ExchangeID = Guid.NewGuid().ToString(),
                CollectionID = "co." + Guid.NewGuid().ToString("N"),
                HubId = host.HubId,
                HubRegion = host.HubRegion,
                ProjectURN = accRequest.ProjectId,
                FolderURN = accRequest.ACCFolderURN,
                FileURN = host.CreateFile(accRequest.ACCFolderURN, accRequest.FolderPath),
                Description = accRequest.Description,
                Attributes = new Dictionary<string, string>(accRequest.Attributes ?? new Dictionary<string, string>()),
            };
            lock (sync)
            {
                exchanges[details.ExchangeID] = (details, host);
            }
            return GetExchangeDetailsAsync(new DataExchangeIdentifier { CollectionId = details.CollectionID, ExchangeId = details.ExchangeID, HubId = details.HubId });
        }

        /// <summary>
        /// Removes the exchange stored in the given file; its file is moved to the host's bin (hidden).
        /// </summary>
        public Task<Result<bool>> DeleteExchangeAsync(string fileUrn)
        {
            lock (sync)
            {
                var (details, host) = exchanges.Values.FirstOrDefault(e => e.Details.FileURN == fileUrn);
                if (details == null)
                {
                    return Task.FromResult(Result<bool>.Fail($"No exchange in file {fileUrn}."));
                }
                exchanges.Remove(details.ExchangeID);
                host.HideFile(fileUrn);
                return Task.FromResult(Result<bool>.Ok(true));
            }
        }

        /// <summary>
        /// Publishes a new version of the exchange (what another application's update does) and
        /// raises ExchangeModified. Returns the new version number.
        /// </summary>
        public int AddExchangeVersion(DataExchangeIdentifier exchangeIdentifier)
        {
            int version;
            lock (sync)
            {
                var (details, host) = exchanges[exchangeIdentifier.ExchangeId];
                version = host.AddFileVersion(details.FileURN);
            }
            eventsController.RaiseExchangeModified();
            return version;
        }
    }

    /// <summary>
    /// Outcome of a service call: a value or the errors that stopped it.
    /// </summary>
    public class Result<T>
    {
        public T Value { get; private set; }
        public List<Error> Errors { get; private set; } = new List<Error>();
        public bool IsFailed => Errors.Count > 0;

        public static Result<T> Ok(T value) => new Result<T> { Value = value };
        public static Result<T> Fail(string message, Exception exception = null) => Fail(new List<Error> { new Error { Message = message, Exception = exception } });
        public static Result<T> Fail(List<Error> errors) => new Result<T> { Errors = errors };
    }

    public class Error
    {
        public string Message { get; set; }
        public Exception Exception { get; set; }
    }
}

namespace Autodesk.DataExchange.Interface
{
    /// <summary>
    /// The data-exchange service as 001 calls it.
    /// </summary>
    public interface IClient
    {
        Task<Result<ExchangeDetails>> GetExchangeDetailsAsync(DataExchangeIdentifier exchangeIdentifier);
        Task<Result<string>> GetLatestExchangeVersionAsync(DataExchangeIdentifier exchangeIdentifier);
        Task<Result<ExchangeDetails>> CreateExchangeAsync(ExchangeCreateRequestBase request, CancellationToken cancellationToken);
        Task<Result<bool>> DeleteExchangeAsync(string fileUrn);
    }

    public interface ILogger
    {
        void Information(string message, string source);
        void Warning(string message, string source);
        void Error(Exception exception);
    }
}

namespace Autodesk.DataExchange.Models
{
    /// <summary>
    /// An exchange as the service describes it.
    /// </summary>
    public class ExchangeDetails
    {
        public string ExchangeID { get; set; }
        public string CollectionID { get; set; }
        public string HubId { get; set; }
        public string HubRegion { get; set; }
        public string ProjectURN { get; set; }
        public string FolderURN { get; set; }
        public string FileURN { get; set; }
        public string FileVersionId { get; set; }
        public string Description { get; set; }
        public Dictionary<string, string> Attributes { get; set; }
        public DateTime LastModifiedTime { get; set; }

        internal ExchangeDetails Copy() => (ExchangeDetails)MemberwiseClone();
    }

    public class ExchangeCreateRequestBase
    {
        public Core.Enums.ProjectType ProjectType { get; set; }
    }

    public class ExchangeCreateRequestACC : ExchangeCreateRequestBase
    {
        public HostingProvider Host { get; set; }
        public string Description { get; set; }
        public Dictionary<string, string> Attributes { get; set; }
        public string FolderPath { get; set; }
        public string FileName { get; set; }
        public string ACCFolderURN { get; set; }
        public string ProjectId { get; set; }
        public object Contract { get; set; }
    }
}
