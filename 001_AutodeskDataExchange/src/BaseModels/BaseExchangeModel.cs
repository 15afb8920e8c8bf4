using Autodesk.DataExchange.Core.Events;
using Autodesk.DataExchange.Core.Interface;
using Autodesk.DataExchange.Core.Models;
using Autodesk.DataExchange.Interface;
using Autodesk.DataExchange.Models;
using Autodesk.DataExchange.UI.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.DataExchange.BaseModels
{
    /// <summary>
    /// Base class for any exchangeModel/exchangeReader.
    /// </summary>
    public abstract class BaseExchangeModel : IExchange
    {
        private CancellationTokenSource _cancellationTokenSource;
        protected SDKOptions _sDKOptions;
        protected IEventsController EventsController;

        /// <summary>
        /// Exchange client
        /// </summary>
        public virtual IClient Client { get; protected internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseExchangeModel"/> class.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <exception cref="ArgumentNullException">client</exception>
        public BaseExchangeModel(IClient client)
        {
            this.Client = client ?? throw new ArgumentNullException(nameof(client));
            // The options and events controller come only from the concrete Client type; any other
            // IClient leaves both null, so logging in the event raisers would throw and
            // modified-exchange bubbling is skipped.
            _sDKOptions = (this.Client as Client)?.SDKOptions;
            EventsController = (this.Client as Client)?.EventsController;
        }

        /// <summary>
        /// Triggers when GetExchanges call is initiated.
        /// </summary>
        public event EventHandler<BeforeGetExchangesEventArgs> BeforeGetExchanges;

        /// <summary>
        /// Triggers after the valid exchanges are fetched successfully.
        /// </summary>
        public event EventHandler<AfterGetExchangesEventArgs> AfterGetExchanges;

        /// <summary>
        /// Triggers when a 'View Exchange' call is initiated.
        /// </summary>
        public event EventHandler<BeforeViewExchangeEventArgs> BeforeViewExchange;

        /// <summary>
        /// Triggers after a 'View Exchange' call is initiated.
        /// </summary>
        public event EventHandler<AfterViewExchangeEventArgs> AfterViewExchange;

        /// <summary>
        /// Triggered when an exchange is changed on the exchange server.
        /// Exchanges are checked for changes periodically. Interval can be set with client setting 'ExchangePollingIntervalInMinutes'
        /// </summary>
        public virtual event EventHandler<ExchangeUpdatedEventArgs> ExchangeUpdated;

        /// <summary>
        /// Get all exchanges for the exchangeSearchFilter
        /// </summary>
        /// <param name="exchangeSearchFilter">Filter to collect exchanges for</param>
        /// <returns>A list of filtered exchanges</returns>
        public abstract Task<List<Core.Models.DataExchange>> GetExchangesAsync(ExchangeSearchFilter exchangeSearchFilter);

        /// <summary>
        /// Get all cached exchanges from the latest GetExchanges call made by model/reader
        /// </summary>
        /// <returns>Returns all cached exchanges which were fetched by the reader</returns>
        public abstract List<Core.Models.DataExchange> GetCachedExchanges();

        /// <summary>
        /// Select elements/components mapped to the provided exchangeIds
        /// </summary>
        /// <param name="exchangeIds">List of Exchange Ids (DataExchange.ExchangeId)</param>
        /// <returns>True if elements were selected successfully. Else false</returns>
        public abstract Task<bool> SelectElementsAsync(List<string> exchangeIds);

        /// <summary>
        /// Copy the link of exchrnage to clipboard
        /// </summary>
        /// <param name="exchangeItem"></param>
        public virtual Task CopyExchangeLinkAsync(Core.ExchangeItem exchangeItem)
        {
            // Clipboard.SetText needs an STA thread, so this must be called from the WPF UI thread
            // rather than a pool thread.
            Clipboard.SetText(ExchangeUrl.GetExchangeUrl(exchangeItem));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Get User Control that has visibility and category filter
        /// </summary>
        /// <returns></returns>
        public virtual UserControl GetExchangeFilterView()
        {
            // Returns null by default, meaning no filter view; derived models override to supply
            // one.
            return null;
        }

        #region private methods
        internal async Task RaiseBeforeGetExchangeEventAsync(ExchangeSearchFilter exchangeSearchFilter)
        {
            try
            {
                if (null != BeforeGetExchanges)
                {
                    // Handlers run concurrently on the thread pool, so they must not touch WPF UI
                    // objects directly and may finish in any order.
                    Delegate[] invocationList = BeforeGetExchanges.GetInvocationList();
                    Task[] handlerTasks = new Task[invocationList.Length];

                    for (int i = 0; i < invocationList.Length; i++)
                    {
                        var eventHandler = (EventHandler<BeforeGetExchangesEventArgs>)invocationList[i];
                        // The loop variable is copied into eventHandler first, so each lambda
                        // captures its own handler rather than the last one.
                        handlerTasks[i] = Task.Run(() => eventHandler(this, new BeforeGetExchangesEventArgs() { ExchangeSearchFilter = exchangeSearchFilter }));
                    }

                    // WhenAll waits for every handler; if any throw, only the first exception's
                    // message is logged below and the caller never sees the failure.
                    await Task.WhenAll(handlerTasks);
                }
            }
            catch (Exception ex)
            {
                // Failures in subscriber handlers are swallowed so a faulty listener cannot stop
                // the exchange listing.
                _sDKOptions.Logger.Warning("BeforeGetExchanges event handler failed: " + ex.Message, nameof(RaiseBeforeGetExchangeEventAsync));
            }
        }

        internal async Task RaiseAfterGetExchangeEventAsync(ExchangeSearchFilter exchangeSearchFilter, List<Core.Models.DataExchange> dataExchanges)
        {
            try
            {
                if (AfterGetExchanges != null)
                {
                    Delegate[] invocationList = AfterGetExchanges.GetInvocationList();
                    Task[] handlerTasks = new Task[invocationList.Length];

                    for (int i = 0; i < invocationList.Length; i++)
                    {
                        var eventHandler = (EventHandler<AfterGetExchangesEventArgs>)invocationList[i];
                        // All handlers receive the same list instance, so a handler that changes
                        // it alters what the caller gets back.
                        handlerTasks[i] = Task.Run(() => eventHandler(this, new AfterGetExchangesEventArgs() { Filter = exchangeSearchFilter, Exchanges = dataExchanges }));
                    }

                    await Task.WhenAll(handlerTasks);
                }
            }
            catch (Exception ex)
            {
                _sDKOptions.Logger.Warning("AfterGetExchanges event handler failed: " + ex.Message, nameof(RaiseAfterGetExchangeEventAsync));
            }
        }

        internal async Task RaiseBeforeViewExchangeEventAsync(Core.ExchangeItem exchangeItem)
        {
            try
            {
                if (null != BeforeViewExchange)
                {
                    // Create a list of tasks for each event handler
                    Delegate[] invocationList = BeforeViewExchange.GetInvocationList();
                    Task[] handlerTasks = new Task[invocationList.Length];

                    for (int i = 0; i < invocationList.Length; i++)
                    {
                        var eventHandler = (EventHandler<BeforeViewExchangeEventArgs>)invocationList[i];
                        handlerTasks[i] = Task.Run(() => eventHandler(this, new BeforeViewExchangeEventArgs() { ExchangeItem = exchangeItem }));
                    }

                    // Wait for all event handler tasks to complete
                    await Task.WhenAll(handlerTasks);
                }
            }
            catch (Exception ex)
            {
                // Handler failures are logged and swallowed so viewing still proceeds.
                _sDKOptions.Logger.Warning(ex.Message, nameof(RaiseBeforeViewExchangeEventAsync));
            }
        }

        internal async Task RaiseAfterViewExchangeEventAsync(Core.ExchangeItem exchangeItem)
        {
            try
            {
                if (null != AfterViewExchange)
                {
                    // Create a list of tasks for each event handler
                    Delegate[] invocationList = AfterViewExchange.GetInvocationList();
                    Task[] handlerTasks = new Task[invocationList.Length];

                    for (int i = 0; i < invocationList.Length; i++)
                    {
                        var eventHandler = (EventHandler<AfterViewExchangeEventArgs>)invocationList[i];
                        handlerTasks[i] = Task.Run(() => eventHandler(this, new AfterViewExchangeEventArgs() { ExchangeItem = exchangeItem }));
                    }

                    // Wait for all event handler tasks to complete
                    await Task.WhenAll(handlerTasks);
                }
            }
            catch (Exception ex)
            {
                _sDKOptions.Logger.Warning(ex.Message, nameof(RaiseAfterViewExchangeEventAsync));
            }
        }

        /// <summary>
        /// Call this function when user calls ViewExchange()
        /// </summary>
        /// <returns></returns>
        public async Task ViewExchangeAsync(Core.ExchangeItem exchangeItem)
        {
            // Raise the before event
            await RaiseBeforeViewExchangeEventAsync(exchangeItem);

            // With an unsupported project type this is only the web host, so the browser opens the
            // host root.
            string url = ExchangeUrl.GetExchangeUrl(exchangeItem);
            
            // Open the URL in the default web browser
            var psi = new System.Diagnostics.ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            };
            // UseShellExecute true hands the URL to the shell so the default browser opens it;
            // without it Start would try to run the URL as an executable and fail.
            System.Diagnostics.Process.Start(psi);

            // Raise the after event
            await RaiseAfterViewExchangeEventAsync(exchangeItem);
        }

        /// <summary>
        /// Each call replaces the previous source without disposing it, so callers should pair this
        /// with ReleaseCancellationToken.
        /// </summary>
        internal CancellationToken GetCancellationToken()
        {
            // Initialize a new Cancellation Token Source
            _cancellationTokenSource = new CancellationTokenSource();
            return _cancellationTokenSource.Token;
        }

        /// <summary>
        /// Does nothing if no token source is active.
        /// </summary>
        internal void CancelOperation()
        {
            // Request cancellation
            _cancellationTokenSource?.Cancel();
        }

        internal void ReleaseCancellationToken()
        {
            // Clean up
            _cancellationTokenSource?.Dispose();
            // Cleared after disposal so a later CancelOperation does not call Cancel on a disposed
            // source.
            _cancellationTokenSource = null;
        }
        #endregion
    }

    /// <summary>
    /// Read-only model that delegates reads to an IExchangeReader and bubbles exchange-modified
    /// notifications.
    /// </summary>
    public abstract class BaseReadOnlyExchangeModel : BaseExchangeModel, IExchangeReader
    {
        private IExchangeReader reader;

        /// <summary>
        /// Replaces the reader created in the constructor.
        /// </summary>
        internal void SetReader(IExchangeReader reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// Constructor to initialize BaseModel
        /// </summary>
        public BaseReadOnlyExchangeModel(IClient client) : base(client)
        {
            // Default reader; SetReader can replace it afterward.
            reader = new ExchangeReader(client);

            // Modified exchange event bubbles
            if (null != EventsController)
            {
                // Subscribed only when the client is a concrete Client; nothing here unsubscribes,
                // so the controller keeps this model referenced.
                EventsController.ExchangeModified += ExchangeModifiedEventHandler;
            }
        }

        private void ExchangeModifiedEventHandler(object sender, ExchangeUpdatedEventArgs exchangeUpdatedEventArgs)
        {
            // Forwards the original sender unchanged, unlike the read-write model, which passes
            // itself.
            ExchangeUpdated?.Invoke(sender, exchangeUpdatedEventArgs);
        }

        /// <summary>
        /// Triggers after getting the latest exchange details.
        /// </summary>
        public event EventHandler<AfterGetLatestExchangeDetailsEventArgs> AfterGetLatestExchangeDetails;

        /// <summary>
        /// Triggers before fetching the latest updates on an exchange.
        /// </summary>
        public event EventHandler BeforeGetLatestExchangeDetails;

        /// <summary>
        /// Executed right before fetching the latest exchange details. Use SDKOptions to configure logic to get latest exchange details.
        /// </summary>
        public event Func<GetLatestExchangeDetailsEventArgs, Task> GetLatestExchangeDetails;

        /// <summary>
        /// Triggered when an exchange is changed on the exchange server.
        /// Exchanges are checked for changes periodically. Interval can be set with client setting 'ExchangePollingIntervalInMinutes'
        /// </summary>
        public override event EventHandler<ExchangeUpdatedEventArgs> ExchangeUpdated;

        /// <summary>
        /// Get the corresponding exchange from exchange server
        /// </summary>
        /// <param name="exchangeIdentifier">DataExchangeIdentifier of the exchange to get.</param>
        /// <returns>DataExchange</returns>
        public virtual async Task<Core.Models.DataExchange> GetExchangeAsync(DataExchangeIdentifier exchangeIdentifier)
        {
            return await reader.GetExchangeAsync(exchangeIdentifier);
        }

        /// <summary>
        /// Fetches the latest updates on the provided exchanges.
        /// </summary>
        /// <param name="dataExchanges">List of dataExchanges to update.</param>
        /// <returns>List of dataExchanges with updated parameters.</returns>
        public virtual async Task<List<Core.Models.DataExchange>> GetLatestUpdatesForExchangesAsync(List<Core.Models.DataExchange> dataExchanges)
        {
            return await reader.GetLatestUpdatesForExchangesAsync(dataExchanges);
        }

        #region GetLatestExchangeDetails
        /// <summary>
        /// Every subscriber is called in turn on the calling thread; each one's task is then
        /// awaited together, so a throwing subscriber fails this whole call.
        /// </summary>
        public async Task InvokeOnGetLatestExchangeDetailsAsync(object sender, Core.ExchangeItem exchangeItem)
        {
            if (GetLatestExchangeDetails != null)
            {
                var eventArgs = new GetLatestExchangeDetailsEventArgs
                {
                    ExchangeItem = exchangeItem
                };

                var invocations = GetLatestExchangeDetails.GetInvocationList();
                var tasks = new List<Task>();
                // The list is cast per element, which works because every entry in this invocation
                // list has that delegate type.
                foreach (Func<GetLatestExchangeDetailsEventArgs, Task> invocation in invocations)
                {
                    tasks.Add(invocation(eventArgs));
                }

                await Task.WhenAll(tasks);
            }
        }

        /// <summary>
        /// Get the latest exchange parameters from exchange server, if previously modified parameters are not found.
        /// Call BeforeGetLatestExchangeData, AfterGetLatestExchangeData events.
        /// </summary>
        /// <param name="exchangeItem">ExchangeItem to extract details for.</param>
        /// <param name="cancellationToken">Checks if the operation is cancelled by user.</param>
        /// <returns></returns>
        public virtual async Task OnGetLatestExchangeDataAction(Core.ExchangeItem exchangeItem, CancellationToken cancellationToken = default)
        {
            try
            {
                // Execute before event on our models
                if (null != BeforeGetLatestExchangeDetails)
                {
                    // Create a list of tasks for each event handler
                    Delegate[] invocationList = BeforeGetLatestExchangeDetails.GetInvocationList();
                    Task[] handlerTasks = new Task[invocationList.Length];

                    for (int i = 0; i < invocationList.Length; i++)
                    {
                        var eventHandler = (EventHandler)invocationList[i];
                        // Before-handlers run on the thread pool; any exception propagates out of
                        // this method, since only cancellation is caught below.
                        handlerTasks[i] = Task.Run(() => eventHandler(this, EventArgs.Empty));
                    }

                    // Wait for all event handler tasks to complete
                    await Task.WhenAll(handlerTasks);
                }

                // Cancellation is checked once, after the before-handlers and before any detail
                // fetching starts; later steps do not check it here.
                cancellationToken.ThrowIfCancellationRequested();

                // Execute the ongetlatest on our models
                await InvokeOnGetLatestExchangeDetailsAsync(this, exchangeItem);
                

                // Execute after event on user's models
                if (null != AfterGetLatestExchangeDetails)
                {
                    // Create a list of tasks for each event handler
                    Delegate[] invocationList = AfterGetLatestExchangeDetails.GetInvocationList();
                    Task[] handlerTasks = new Task[invocationList.Length];

                    for (int i = 0; i < invocationList.Length; i++)
                    {
                        var eventHandler = (EventHandler<AfterGetLatestExchangeDetailsEventArgs>)invocationList[i];
                        handlerTasks[i] = Task.Run(() => eventHandler(this, new AfterGetLatestExchangeDetailsEventArgs() { ExchangeItem = exchangeItem }));
                    }

                    // Wait for all event handler tasks to complete
                    await Task.WhenAll(handlerTasks);
                }
            }
            catch (OperationCanceledException)
            {
                _sDKOptions.Logger.Information("Operation cancelled by user", nameof(OnGetLatestExchangeDataAction));
                // Rethrown after logging so the caller still sees the cancellation.
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Validate if there are any pending source updates pending that will exceed provider's file size limit.
        /// </summary>
        /// <returns></returns>
        public virtual Task<bool> ValidateGetLatestExchangeDetailsAsync()
        {
            return reader.ValidateGetLatestExchangeDetailsAsync();
        }

        /// <summary>
        /// Validate if the exchange has any major changes (new or deleted exchange version) 
        /// that requires to modify nodes.
        /// </summary>
        /// <returns>True or False</returns>
        public virtual Task<bool> ValidateGetLatestExchangeAsync()
        {
            return reader.ValidateGetLatestExchangeAsync();
        }

        /// <summary>
        /// The before event fires ahead of the reader call and the after event receives the
        /// reader's result, not the input list.
        /// </summary>
        public virtual async Task<List<Core.Models.DataExchange>> GetValidExchangesAsync(ExchangeSearchFilter exchangeSearchFilter, List<Core.Models.DataExchange> dataExchanges)
        {
            // Raise the before event
            await RaiseBeforeGetExchangeEventAsync(exchangeSearchFilter);

            // Get Valid exchanges
            var validExchanges = await reader.GetValidExchangesAsync(exchangeSearchFilter, dataExchanges);

            // Raise the after event
            await RaiseAfterGetExchangeEventAsync(exchangeSearchFilter, validExchanges);

            return validExchanges;
        }

        /// <summary>
        /// Cancels unloading of exchange operation for the IExchange
        /// </summary>
        public abstract Task<IEnumerable<string>> UnloadExchangesAsync(List<Core.ExchangeItem> exchanges);
    }

    /// <summary>
    /// Read-write model: delegates to a reader and writer and re-raises the writer's create events
    /// as its own, with this model as sender.
    /// </summary>
    public abstract class BaseReadWriteExchangeModel : BaseExchangeModel, IExchangeReader, IExchangeWriter
    {
        private IExchangeReader reader;
        private IExchangeWriter writer;
        /// <summary>
        /// Backing field for the overridden Client; the base constructor's setter call lands here
        /// through virtual dispatch.
        /// </summary>
        private IClient _client;

        /// <summary>
        /// Update the exchange with new Node Ids in case of re-upload or new exchange values.
        /// </summary>
        /// <param name="exchangeItem">ExchangeItem to update.</param>
        /// <param name="cancellationToken">To set timeout on async operation.</param>
        /// <returns></returns>
        public abstract Task UpdateExchangeAsync(Core.ExchangeItem exchangeItem, CancellationToken cancellationToken = default);

        internal void SetReader(IExchangeReader reader)
        {
            this.reader = reader;
        }

        internal void SetWriter(IExchangeWriter writer)
        {
            if (this.writer != null)
            {
                this.writer.BeforeCreateExchange -= ExchangeCreationStartedEventHandler;
                this.writer.AfterCreateExchange -= ExchangeCreatedEventHandler;
            }
            this.writer = writer;
            if (writer != null)
            {
                // Creation started event bubbles
                writer.BeforeCreateExchange -= ExchangeCreationStartedEventHandler;
                writer.BeforeCreateExchange += ExchangeCreationStartedEventHandler;

                // Created event bubbles
                writer.AfterCreateExchange -= ExchangeCreatedEventHandler;
                writer.AfterCreateExchange += ExchangeCreatedEventHandler;
            }
        }


        /// <summary>
        /// Replaces the options captured from the client, including the logger used in every catch
        /// block.
        /// </summary>
        internal void SetSDKOptions(SDKOptions sdkOptions)
        {
            _sDKOptions = sdkOptions;
        }

        /// <summary>
        /// async void because it is an event handler; the try/catch must stay, since an escaping
        /// exception here cannot be observed by the writer.
        /// </summary>
        async void ExchangeCreationStartedEventHandler(object sender, BeforeCreateExchangeEventArgs beforeCreateExchangeEventArgs)
        {
            try
            {
                if (null != BeforeCreateExchange)
                {
                    // Create a list of tasks for each event handler
                    Delegate[] invocationList = BeforeCreateExchange.GetInvocationList();
                    Task[] handlerTasks = new Task[invocationList.Length];

                    for (int i = 0; i < invocationList.Length; i++)
                    {
                        var eventHandler = (EventHandler<BeforeCreateExchangeEventArgs>)invocationList[i];
                        // A fresh args object is built for each handler, copying only
                        // ExchangeInput from the writer's args.
                        handlerTasks[i] = Task.Run(() => eventHandler(this, new BeforeCreateExchangeEventArgs() { ExchangeInput = beforeCreateExchangeEventArgs.ExchangeInput }));
                    }

                    // Wait for all event handler tasks to complete
                    await Task.WhenAll(handlerTasks);
                }
            }
            catch (Exception ex)
            {
                _sDKOptions?.Logger?.Warning(ex.Message, nameof(ExchangeCreationStartedEventHandler));
            }
        }
        async void ExchangeCreatedEventHandler(object sender, AfterCreateExchangeEventArgs afterCreateExchangeEventArgs)
        {
            try
            {
                if (null != AfterCreateExchange)
                {
                    // Create a list of tasks for each event handler
                    Delegate[] invocationList = AfterCreateExchange.GetInvocationList();
                    Task[] handlerTasks = new Task[invocationList.Length];

                    for (int i = 0; i < invocationList.Length; i++)
                    {
                        var eventHandler = (EventHandler<AfterCreateExchangeEventArgs>)invocationList[i];
                        handlerTasks[i] = Task.Run(() => eventHandler(this, new AfterCreateExchangeEventArgs() { DataExchange = afterCreateExchangeEventArgs.DataExchange }));
                    }

                    // Wait for all event handler tasks to complete
                    await Task.WhenAll(handlerTasks);
                }
            }
            catch (Exception ex)
            {
                _sDKOptions?.Logger?.Warning(ex.Message, nameof(ExchangeCreatedEventHandler));
            }
        }

        /// <summary>
        /// Constructor to initialize BaseModel
        /// </summary>
        public BaseReadWriteExchangeModel(IClient client) : base(client)
        {
            reader = new ExchangeReader(client);
            SetWriter(new ExchangeWriter(client) { RequestBuilder = GetExchangeRequest });

            // Modified exchange event bubbles
            if (null != EventsController)
            {
                // Subscribed only when the client is a concrete Client; nothing here unsubscribes.
                EventsController.ExchangeModified += ExchangeModifiedEventHandler;
            }
        }

        private void ExchangeModifiedEventHandler(object sender, ExchangeUpdatedEventArgs exchangeUpdatedEventArgs)
        {
            // Re-raised with this model as sender instead of the controller's sender.
            ExchangeUpdated?.Invoke(this, exchangeUpdatedEventArgs);
        }

        /// <summary>
        /// Triggers after getting the latest exchange details.
        /// </summary>
        public event EventHandler<AfterGetLatestExchangeDetailsEventArgs> AfterGetLatestExchangeDetails;

        /// <summary>
        /// Triggers before fetching the latest updates on an exchange.
        /// </summary>
        public event EventHandler BeforeGetLatestExchangeDetails;

        /// <summary>
        /// Triggers before creating new exchange on exchange server.
        /// </summary>
        public event EventHandler<BeforeCreateExchangeEventArgs> BeforeCreateExchange;

        /// <summary>
        /// Triggers after new exchange is created on exchange server
        /// </summary>
        public event EventHandler<AfterCreateExchangeEventArgs> AfterCreateExchange;

        /// <summary>
        /// Executed right before fetching the latest exchange details. Use SDKOptions to configure logic to get latest exchange details.
        /// </summary>
        public event Func<GetLatestExchangeDetailsEventArgs, Task> GetLatestExchangeDetails;

        /// <summary>
        /// Triggered when an exchange is changed on the exchange server.
        /// Exchanges are checked for changes periodically. Interval can be set with client setting 'ExchangePollingIntervalInMinutes'
        /// </summary>
        public override event EventHandler<ExchangeUpdatedEventArgs> ExchangeUpdated;

        /// <summary>
        /// Overridden only to store the value in a private field; get and set behave like the base
        /// auto-property.
        /// </summary>
        public override IClient Client
        {
            get
            {
                return _client;
            }
            protected internal set
            {
                _client = value;
            }
        }


        /// <summary>
        /// Create a exchange on exchange server
        /// </summary>
        /// <param name="exchange">The exchange object to create.</param>
        /// <param name="cancellationToken">Cancellation token</param>
        public virtual async Task<Core.Models.DataExchange> CreateExchangeAsync(ExchangeInput exchange,CancellationToken cancellationToken = default)
        {
            return await writer.CreateExchangeAsync(exchange,cancellationToken);
        }

        internal ExchangeCreateRequestBase GetExchangeRequest(ExchangeInput exchange)
        {

            // Always builds the ACC request type, whatever the exchange's project type.
            var exchangeRequest = new ExchangeCreateRequestACC
            {
                Host= _sDKOptions?.HostingProvider,
                Description = exchange.ExchangeDescription,
                Attributes = exchange.Attributes.ToDictionary(n => n.Key, n => n.Value),
                FolderPath = exchange.FolderPath,
                FileName = exchange.ExchangeTitle,
                ACCFolderURN = exchange.FolderID,
                ProjectId = exchange.ProjectID,
            };

            // The contract is set only when the options supply one, so the request's default is
            // left otherwise.
            if (_sDKOptions?.ContractProvider != null)
            {
                exchangeRequest.Contract = _sDKOptions.ContractProvider;
            }

            // A null ProjectType leaves the request's default project type in place.
            if (exchange.ProjectType != null)
            {
                exchangeRequest.ProjectType = exchange.ProjectType.Value;
            }

            return exchangeRequest;

        }

        /// <summary>
        /// Check if an exchange can be updated
        /// </summary>
        /// <param name="parameters">Input Parameters.</param>
        /// <returns>Set of strings containing validation info.</returns>
        public virtual Task<IEnumerable<string>> ValidateCanUpdateExchangeAsync(Dictionary<string, object> parameters)
        {
            return writer.ValidateCanUpdateExchangeAsync(parameters);
        }


        /// <summary>
        /// Validation to check if exchange can be created
        /// </summary>
        /// <returns></returns>
        public virtual Task<IEnumerable<string>> ValidateCanCreateExchangeAsync()
        {
            return writer.ValidateCanCreateExchangeAsync();
        }

        /// <summary>
        /// Delete given Exchange from exchange server
        /// </summary>
        /// <param name="exchangeItem">ExchangeItem to delete.</param>
        public virtual Task<bool> DeleteExchangeAsync(Core.ExchangeItem exchangeItem)
        {
            return writer.DeleteExchangeAsync(exchangeItem);
        }

        #region GetExchange

        /// <summary>
        /// Get the corresponding exchange from exchange server
        /// </summary>
        /// <param name="exchangeIdentifier">DataExchangeIdentifier of the exchange to get.</param>
        /// <returns>DataExchange</returns>
        public virtual async Task<Core.Models.DataExchange> GetExchangeAsync(DataExchangeIdentifier exchangeIdentifier)
        {
            return await reader.GetExchangeAsync(exchangeIdentifier);
        }

        /// <summary>
        /// Fetches the latest updates on the provided exchanges.
        /// </summary>
        /// <param name="dataExchanges">List of dataExchanges to update.</param>
        /// <returns>List of dataExchanges with updated parameters.</returns>
        public virtual async Task<List<Core.Models.DataExchange>> GetLatestUpdatesForExchangesAsync(List<Core.Models.DataExchange> dataExchanges)
        {
            return await reader.GetLatestUpdatesForExchangesAsync(dataExchanges);
        }
        #endregion

        #region GetLatestExchangeDetails

        /// <summary>
        /// Invokes all the assigned functions that are registered with the DataExchange SDK.
        /// </summary>
        /// <param name="sender">The sender is taken currently as the IExchange and the respective ISource used by the Exchange to plugin trigger methods for Export and Import data.</param>
        /// <param name="exchangeItem">The exchange item to be exported or imported.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>A task.</returns>
        public async Task InvokeOnGetLatestExchangeDetailsAsync(object sender, Core.ExchangeItem exchangeItem, CancellationToken cancellationToken = default)
        {
            if (GetLatestExchangeDetails != null)
            {
                var eventArgs = new GetLatestExchangeDetailsEventArgs
                {
                    ExchangeItem = exchangeItem,
                    CancellationToken = cancellationToken
                };

                var invocations = GetLatestExchangeDetails.GetInvocationList();
                var tasks = new List<Task>();
                foreach (Func<GetLatestExchangeDetailsEventArgs, Task> invocation in invocations)
                {
                    tasks.Add(invocation(eventArgs));
                }

                await Task.WhenAll(tasks);
            }
        }

        /// <summary>
        /// Get the latest exchange parameters from exchange server, if previously modified parameters are not found.
        /// Call BeforeGetLatestExchangeData, AfterGetLatestExchangeData events.
        /// </summary>
        /// <param name="exchangeItem">ExchangeItem to extract details for.</param>
        /// <param name="cancellationToken">Checks if the operation is cancelled by user.</param>
        /// <returns></returns>
        public virtual async Task OnGetLatestExchangeDataAction(Core.ExchangeItem exchangeItem, CancellationToken cancellationToken = default)
        {
            try
            {
                // Execute before event on our models
                if (null != BeforeGetLatestExchangeDetails)
                {
                    // Create a list of tasks for each event handler
                    Delegate[] invocationList = BeforeGetLatestExchangeDetails.GetInvocationList();
                    Task[] handlerTasks = new Task[invocationList.Length];

                    for (int i = 0; i < invocationList.Length; i++)
                    {
                        var eventHandler = (EventHandler)invocationList[i];
                        handlerTasks[i] = Task.Run(() => eventHandler(this, EventArgs.Empty));
                    }

                    // Wait for all event handler tasks to complete
                    await Task.WhenAll(handlerTasks);
                }

                // Cancellation is checked after the before-handlers have already run, so those
                // handlers still fire on a cancelled operation.
                cancellationToken.ThrowIfCancellationRequested();

                // Execute the ongetlatest on our models
                await InvokeOnGetLatestExchangeDetailsAsync(this, exchangeItem, cancellationToken);


                // Execute after event on user's models
                if (null != AfterGetLatestExchangeDetails)
                {
                    // Create a list of tasks for each event handler
                    Delegate[] invocationList = AfterGetLatestExchangeDetails.GetInvocationList();
                    Task[] handlerTasks = new Task[invocationList.Length];

                    for (int i = 0; i < invocationList.Length; i++)
                    {
                        var eventHandler = (EventHandler<AfterGetLatestExchangeDetailsEventArgs>)invocationList[i];
                        handlerTasks[i] = Task.Run(() => eventHandler(this, new AfterGetLatestExchangeDetailsEventArgs() { ExchangeItem = exchangeItem }));
                    }

                    // Wait for all event handler tasks to complete
                    await Task.WhenAll(handlerTasks);
                }
            }
            catch (OperationCanceledException)
            {
                _sDKOptions.Logger.Information("Operation cancelled by user", nameof(OnGetLatestExchangeDataAction));
                // Rethrown so callers can tell cancellation from completion; other exceptions
                // propagate without logging.
                throw;
            }
        }
        
        /// <summary>
        /// Validate if there are any pending source updates pending that will exceed provider's file size limit.
        /// </summary>
        /// <returns></returns>
        public virtual Task<bool> ValidateGetLatestExchangeDetailsAsync()
        {
            return reader.ValidateGetLatestExchangeDetailsAsync();
        }

        /// <summary>
        /// Validate if the exchange has any major changes (new or deleted exchange version) 
        /// that requires to modify nodes.
        /// </summary>
        /// <returns>True or False</returns>
        public virtual Task<bool> ValidateGetLatestExchangeAsync()
        {
            return reader.ValidateGetLatestExchangeAsync();
        }
        #endregion

        public virtual async Task<List<Core.Models.DataExchange>> GetValidExchangesAsync(ExchangeSearchFilter exchangeSearchFilter, List<Core.Models.DataExchange> dataExchanges)
        {
            // Raise the before event
            await RaiseBeforeGetExchangeEventAsync(exchangeSearchFilter);

            // Get Valid exchanges
            var validExchanges = await reader.GetValidExchangesAsync(exchangeSearchFilter, dataExchanges);

            // Raise the after event
            await RaiseAfterGetExchangeEventAsync(exchangeSearchFilter, validExchanges);

            return validExchanges;

        }

        /// <summary>
        /// Cancels unloading of exchange operation for the IExchange
        /// </summary>
        public abstract Task<IEnumerable<string>> UnloadExchangesAsync(List<Core.ExchangeItem> exchanges);
    }
}
