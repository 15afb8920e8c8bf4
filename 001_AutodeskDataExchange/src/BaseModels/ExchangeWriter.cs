using Autodesk.DataExchange.Core;
using Autodesk.DataExchange.Core.Events;
using Autodesk.DataExchange.Core.Interface;
using Autodesk.DataExchange.Core.Models;
using Autodesk.DataExchange.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.DataExchange.BaseModels
{
    /// <summary>
    /// The Exchange Writer class for library: creates, validates and deletes exchanges through the client.
    /// </summary>
    /// <seealso cref="IExchangeWriter" />
    internal class ExchangeWriter : IExchangeWriter
    {
        /// <summary>Key of <see cref="ValidateCanUpdateExchangeAsync"/>'s parameters: the parameter type name.</summary>
        internal const string ParameterTypeNameKey = "ParameterTypeName";
        /// <summary>Key of the parameters to write.</summary>
        internal const string ParametersKey = "Parameters";
        /// <summary>Key of the <see cref="DataExchangeIdentifier"/> of the exchange to update.</summary>
        internal const string ExchangeIdentifierKey = "ExchangeIdentifier";
        /// <summary>Key of the attributes (IDictionary&lt;string, string&gt;) the exchange must hold.</summary>
        internal const string AttributesKey = "Attributes";

        /// <summary>
        /// Exchange Writer Constructor
        /// </summary>
        /// <param name="client">Client Instance.</param>
        internal ExchangeWriter(Interface.IClient client)
        {
            Client = client;
        }

        internal Interface.IClient Client { get; }

        /// <summary>
        /// Builds the service's create request from the input; the model sets its GetExchangeRequest.
        /// </summary>
        internal Func<ExchangeInput, ExchangeCreateRequestBase> RequestBuilder { get; set; }

        /// <inheritdoc />
        public event EventHandler<BeforeCreateExchangeEventArgs> BeforeCreateExchange;

        /// <inheritdoc />
        public event EventHandler<AfterCreateExchangeEventArgs> AfterCreateExchange;

        /// <summary>
        /// Creates the exchange on the server, raising BeforeCreateExchange and AfterCreateExchange around it.
        /// </summary>
        /// <exception cref="Exceptions.DataSyncException">The server refused the exchange.</exception>
        public async Task<Core.Models.DataExchange> CreateExchangeAsync(ExchangeInput exchange, CancellationToken cancellationToken = default)
        {
            BeforeCreateExchange?.Invoke(this, new BeforeCreateExchangeEventArgs { ExchangeInput = exchange });

            var response = await Client.CreateExchangeAsync(RequestBuilder(exchange), cancellationToken);
            if (response.IsFailed)
            {
                var error = response.Errors.First();
                throw new Exceptions.DataSyncException(error.Message, error.Exception);
            }

            var dataExchange = new Core.Models.DataExchange();
            dataExchange.FromExchangeDetails(response.Value, true);
            AfterCreateExchange?.Invoke(this, new AfterCreateExchangeEventArgs { DataExchange = dataExchange });
            return dataExchange;
        }

        /// <summary>
        /// Checks the parameters of an update: MissingParameterTypeName, MissingParameters, and for each
        /// attribute the exchange on the server lacks or holds with another value, MismatchAttributeName or
        /// MismatchAttributeValue.
        /// </summary>
        /// <returns>The reasons the exchange cannot be updated; null when it can.</returns>
        public async Task<IEnumerable<string>> ValidateCanUpdateExchangeAsync(Dictionary<string, object> parameters)
        {
            var reasons = new List<string>();
            if (!parameters.ContainsKey(ParameterTypeNameKey))
            {
                reasons.Add("MissingParameterTypeName");
            }
            if (!parameters.ContainsKey(ParametersKey))
            {
                reasons.Add("MissingParameters");
            }
            if (parameters.TryGetValue(ExchangeIdentifierKey, out var identifier) &&
                parameters.TryGetValue(AttributesKey, out var attributes))
            {
                var response = await Client.GetExchangeDetailsAsync((DataExchangeIdentifier)identifier);
                if (response.IsFailed)
                {
                    throw new Exceptions.DataSyncException(response.Errors.First().Message, response.Errors.First().Exception);
                }
                foreach (var attribute in (IDictionary<string, string>)attributes)
                {
                    if (!response.Value.Attributes.TryGetValue(attribute.Key, out var value))
                    {
                        reasons.Add("MismatchAttributeName");
                    }
                    else if (value != attribute.Value)
                    {
                        reasons.Add("MismatchAttributeValue");
                    }
                }
            }
            return reasons.Count == 0 ? null : reasons;
        }

        /// <summary>
        /// An exchange can be created when the client has somewhere to store it.
        /// </summary>
        /// <returns>The reasons it cannot; null when it can.</returns>
        public Task<IEnumerable<string>> ValidateCanCreateExchangeAsync()
        {
            IEnumerable<string> reasons = (Client as Client)?.SDKOptions?.HostingProvider == null
                ? new[] { "MissingHostingProvider" }
                : null;
            return Task.FromResult(reasons);
        }

        /// <summary>
        /// Deletes the exchange stored in the item's file.
        /// </summary>
        /// <returns>True when it was deleted; false when the server has no such exchange (logged).</returns>
        public async Task<bool> DeleteExchangeAsync(ExchangeItem exchangeItem)
        {
            var response = await Client.DeleteExchangeAsync(exchangeItem.FileURN);
            if (response.IsFailed)
            {
                (Client as Client)?.SDKOptions?.Logger?.Warning(response.Errors.First().Message, nameof(DeleteExchangeAsync));
                return false;
            }
            return response.Value;
        }
    }
}
