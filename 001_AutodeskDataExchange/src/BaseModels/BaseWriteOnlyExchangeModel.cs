using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.DataExchange.Core;
using Autodesk.DataExchange.Core.Events;
using Autodesk.DataExchange.Core.Interface;
using Autodesk.DataExchange.Interface;
using Autodesk.DataExchange.Models;
using ExchangeCore = Autodesk.DataExchange.Core;

namespace Autodesk.DataExchange.BaseModels
{
    /// <summary>
    /// Inherit to enable Exchange Write (Create Exchange).
    /// </summary>
    public abstract class BaseWriteOnlyExchangeModel : BaseExchangeModel, ExchangeCore.Interface.IExchangeWriter
    {
        /// <summary>
        /// Exchange Writer responsible for creating exchange
        /// </summary>
        private ExchangeCore.Interface.IExchangeWriter writer;

        /// <summary>
        /// Sets the exchange writer. 
        /// </summary>
        /// <param name="writer"></param>
        internal void SetWriter(ExchangeCore.Interface.IExchangeWriter writer)
        {
            if (this.writer != null)
            {
                this.writer.BeforeCreateExchange -= ExchangeCreationStarted;
                this.writer.AfterCreateExchange -= AfterExchangeCreatedEventHandler;
            }
            this.writer = writer;
            if (writer != null)
            {
                // Removing each handler before adding it keeps it from being attached twice, so each
                // subscriber is notified only once per creation.
                writer.BeforeCreateExchange -= ExchangeCreationStarted;
                writer.BeforeCreateExchange += ExchangeCreationStarted;
                writer.AfterCreateExchange -= AfterExchangeCreatedEventHandler;
                writer.AfterCreateExchange += AfterExchangeCreatedEventHandler;
            }
        }

        /// <summary>
        /// Sets the SDKOption for the Model.
        /// </summary>
        /// <param name="sdkOptions"></param>
        internal void SetSDKOptions(SDKOptions sdkOptions)
        {
            _sDKOptions = sdkOptions;
        }

        /// <summary>
        /// Used to update the exchange at any point in time.
        /// </summary>
        /// Note: Updates the exchange based on the current update state of the exchange. 
        /// To update exchange manually, use <see cref="ExchangeItem.UpdateState"/> property to update the state of the Exchange before calling this method.
        /// Refer to the documentation in the ExchangeItem.UpdateState property for all possible options.
        /// <param name="exchangeItem">Exchange to be updated</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <returns>Task</returns>
        public abstract Task UpdateExchangeAsync(ExchangeItem exchangeItem, CancellationToken cancellationToken = default);

		/// <summary>
		/// Exchange Client provider
		/// </summary>
		private IClient _client;

		/// <summary>
		/// Runs before the exchange is created, handles the event from <see cref="IExchangeWriter.BeforeCreateExchange"/>
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="beforeCreateExchangeEventArgs"></param>
		private async void ExchangeCreationStarted(object sender, BeforeCreateExchangeEventArgs beforeCreateExchangeEventArgs)
        {
            // This method is async void, so an exception escaping it would surface on the
            // synchronization context and could end the process. The catch logs the failure as a
            // warning instead, and the writer that raised the notice never waits for these
            // handlers to finish.
            try
            {
                // With no subscribers the event field is null and nothing runs.
                if (BeforeCreateExchange != null)
                {
                    // The invocation list is captured once, so a subscriber added or removed while
                    // the handlers run does not change this round.
                    var handlerList = BeforeCreateExchange.GetInvocationList();
                    var handlerTasks = new Task[handlerList.Length];
                    int i = 0;
                    foreach (var item in handlerList)
                    {
                        var action = (EventHandler<BeforeCreateExchangeEventArgs>)item;
                        // Each subscriber runs on a thread-pool thread, so handlers that touch WPF
                        // UI objects must marshal back to the dispatcher themselves. The local
                        // copy of the delegate is what the lambda captures, so each task calls its
                        // own handler rather than the loop variable.
                        handlerTasks[i] = Task.Run(() => action(this, beforeCreateExchangeEventArgs));
                        i++;
                    }
                    // Task.WhenAll waits for every handler before this method ends. When several
                    // handlers throw, awaiting rethrows only the first exception, so only that one
                    // message reaches the log.
                    await Task.WhenAll(handlerTasks);
                }
            }
            catch (Exception ex)
            {
                _sDKOptions?.Logger?.Warning(ex.Message, nameof(ExchangeCreationStarted));
            }
        }

		/// <summary>
		/// Runs after the exchange is created, handles the event from <see cref="IExchangeWriter.AfterCreateExchange"/>
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="afterCreateExchangeEventArgs"></param>
		private async void AfterExchangeCreatedEventHandler(object sender, AfterCreateExchangeEventArgs afterCreateExchangeEventArgs)
        {
            // This mirrors ExchangeCreationStarted: handlers run in parallel on the thread pool,
            // and the first failure is logged rather than rethrown from this async void method.
            try
            {
                if (AfterCreateExchange != null)
                {
                    var handlerList = AfterCreateExchange.GetInvocationList();
                    var handlerTasks = new Task[handlerList.Length];
                    int i = 0;
                    foreach (var item in handlerList) {
                        var action = (EventHandler<AfterCreateExchangeEventArgs>)item;
                        handlerTasks[i] = Task.Run(() => action(this, afterCreateExchangeEventArgs));
                        i++;
                    }
                    await Task.WhenAll(handlerTasks);
                }
            }
            catch (Exception ex)
            {
                _sDKOptions?.Logger?.Warning(ex.Message, nameof(AfterExchangeCreatedEventHandler));
            }
        }

        /// <summary>
        /// This property is backed by a field of its own, so the client given to the constructor is
        /// stored only through the base constructor and the new writer. Client returns null until
        /// the setter is called.
        /// </summary>
        public override IClient Client { get => _client; protected internal set => _client = value; }

        public BaseWriteOnlyExchangeModel(IClient client) : base(client)
        {
            // A default writer is built here. SetWriter can later replace it, moving the handlers
            // from this instance to the new writer so creation notices still reach this model's events.
            SetWriter(new ExchangeWriter(client) { RequestBuilder = GetExchangeRequest });
        }

        /// <summary>
        /// Create exchange on a remote storage server, such as Autodesk Construction Cloud. The Data Exchange storage service is the default, if another service is not specified.
        /// After successfully creating a Exchange this API will trigger the following events:
        /// <list type="bullet">
        /// <item><see cref="IExchangeWriter.BeforeCreateExchange"/></item>
        /// <item><see cref="IExchangeWriter.AfterCreateExchange"/></item>
        /// </list>
        /// </summary>
        /// <param name="exchange">Exchange Details</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <returns>Task</returns>
        public virtual async Task<ExchangeCore.Models.DataExchange> CreateExchangeAsync(ExchangeCore.Models.ExchangeInput exchange, CancellationToken cancellationToken = default)
        {
            // All creation work goes through the writer. The before and after notices reach this
            // model's subscribers only by way of the handlers attached to the current writer.
            return await writer.CreateExchangeAsync(exchange, cancellationToken);
        }

        /// <summary>
        /// Return the Exchange Request for the input Exchange details required for Exchange Creation
        /// </summary>
        /// <param name="exchange"></param>
        /// <returns>Exchange Create Request</returns>
        internal ExchangeCreateRequestBase GetExchangeRequest(ExchangeCore.Models.ExchangeInput exchange)
        {
            // Each field is copied from the input as given. A null Attributes collection makes
            // ToDictionary throw, and duplicate keys throw ArgumentException.
            var exchangeRequest = new ExchangeCreateRequestACC
            {
                Host = _sDKOptions?.HostingProvider,
                Description = exchange.ExchangeDescription,
                Attributes = exchange.Attributes.ToDictionary(n => n.Key, n => n.Value),
                FolderPath = exchange.FolderPath,
                FileName = exchange.ExchangeTitle,
                ACCFolderURN = exchange.FolderID,
                ProjectId = exchange.ProjectID
            };
            // Contract is set only when a provider is configured, so any default the request type
            // holds is otherwise left in place.
            if(_sDKOptions?.ContractProvider != null)
            {
                exchangeRequest.Contract = _sDKOptions.ContractProvider;
            }
            return exchangeRequest;
        }

        /// <summary>
        /// Verify that all the input conditions required for the exchange to update (modify)
        /// The list of return parameters that can be supported are:
        /// <list type="bullet">
        /// <item>MissingParameterTypeName</item>
        /// <item>MissingParameters</item>
        /// <item>MismatchAttributeName</item>
        /// <item>MismatchAttributeValue</item>
        /// </list>
        /// </summary>
        /// <param name="parameters">Input Parameters</param>
        /// <returns>Task - IEnumerable string, list of messages containing reasons why the exchange cannot be updated, If the return value is null, exchange can be updated.</returns>
        public virtual Task<IEnumerable<string>> ValidateCanUpdateExchangeAsync(Dictionary<string, object> parameters)
        {
            return writer.ValidateCanUpdateExchangeAsync(parameters);
        }

        /// <summary>
        /// Verifies that the input conditions required for Exchange Creation are met
        /// </summary>
        /// <returns>Task - IEnumerable string , list of messages containing reasons why the exchange cannot be updated, If the return value is null, exchange can be updated.</returns>
        public virtual Task<IEnumerable<string>> ValidateCanCreateExchangeAsync()
        {
            return writer.ValidateCanCreateExchangeAsync();
        }

        /// <summary>
        /// Deletes the exchange on the server and on the local system
        /// </summary>
        /// <param name="exchangeItem">Exchange to delete</param>
        /// <returns>Task</returns>
        public virtual Task<bool> DeleteExchangeAsync(ExchangeItem exchangeItem)
        {
            return writer.DeleteExchangeAsync(exchangeItem);
        }

		/// <summary>
		/// Event raised before Exchange is created
		/// </summary>
		public event EventHandler<BeforeCreateExchangeEventArgs> BeforeCreateExchange;

		/// <summary>
		/// Event raised after Exchange is created
		/// </summary>
		public event EventHandler<AfterCreateExchangeEventArgs> AfterCreateExchange;

    }
}
