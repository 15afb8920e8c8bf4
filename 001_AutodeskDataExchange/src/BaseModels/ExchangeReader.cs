/*
 * Validates and refreshes data exchanges by combining the client's exchange-detail and version
 * calls with the hosting provider's folder-deletion and file-metadata checks.
 * GetValidExchangesAsync groups exchanges by hub region and then by project. It asks which folders
 * were deleted, then runs one metadata check per remaining exchange concurrently. Those checks add
 * entries to a shared list under a lock, each with its validity and a ValidationStatus.
 * GetLatestUpdatesForExchangesAsync compares version numbers taken from the text after the last
 * '=' and returns only the exchanges that have a newer version. Both paths depend on SDK options,
 * which come from the client or from SetSDKOptions.
 */
using Autodesk.DataExchange.BaseModels.Helper;
using Autodesk.DataExchange.Core;
using Autodesk.DataExchange.Core.Enums;
using Autodesk.DataExchange.Core.Events;
using Autodesk.DataExchange.Core.Interface;
using Autodesk.DataExchange.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.DataExchange.BaseModels
{
    /// <summary>
    /// The Exchange Reader class for library
    /// </summary>
    /// <seealso cref="IExchangeReader" />
    internal class ExchangeReader : IExchangeReader
    {
        /// <summary>
        /// Replaces the options taken from the client in the constructor, so later
        /// hosting-provider, logger and thumbnail calls use the new options.
        /// </summary>
        internal void SetSDKOptions(SDKOptions sdkOptions) => _sDKOptions = sdkOptions;

        /// <summary>
        /// Exchange Reader Constructor
        /// </summary>
        /// <param name="client">Client Instance.</param>
        internal ExchangeReader(Interface.IClient client)
        {
            Client = client;
            // The options are read only when the client is the concrete Client type; for any other
            // IClient the field stays null until SetSDKOptions is called.
            _sDKOptions = (Client as Client)?.SDKOptions;
        }

        /// <summary>
        /// Get the latest exchange details based on client type.
        /// </summary>
        /// <param name="exchangeIdentifier">Exchange Identifier</param>
        /// <returns><see cref="DataExchange" /></returns>
        public async Task<Core.Models.DataExchange> GetExchangeAsync(DataExchangeIdentifier exchangeIdentifier)
        {
            Models.ExchangeDetails exchangeDetails = null;

            // A failed response becomes a DataSyncException. A successful response with a null
            // value makes the method return null instead of an empty DataExchange.
            var response = await Client.GetExchangeDetailsAsync(exchangeIdentifier);
            if (response.IsFailed)
            {
                // Only the first error is reported; when it carries an exception, a null error
                // message falls back to the exception's own message and the exception is kept as
                // the inner exception.
                var error = response.Errors.First();
                if(error.Exception != null)
                {
                    throw new Exceptions.DataSyncException(error.Message ?? error.Exception.Message,
                        error.Exception);
                }
                else
                {
                    throw new Exceptions.DataSyncException(error.Message);
                }
                
            }
            else
            {
                exchangeDetails = response.Value;
            }

            if (exchangeDetails == null)
            {
                return null;
            }

            var dataExchange = new Core.Models.DataExchange();
            // The details are copied into a new DataExchange with the flag set to true, whereas
            // the validation path below passes false.
            dataExchange.FromExchangeDetails(exchangeDetails, true);
            return dataExchange;
        }

        /// <summary>
        /// Unload Exchanges asynchronous
        /// </summary>
        /// <param name="exchanges">List Exchanges to be unloaded</param>
        public Task<IEnumerable<string>> UnloadExchangesAsync(List<ExchangeItem> exchanges)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc />
        public Task<bool> ValidateGetLatestExchangeAsync()
        {
            // This function is only supported in Three Leg Client
            return Task.FromResult(true);
        }

        /// <inheritdoc />
        public Task<bool> ValidateGetLatestExchangeDetailsAsync()
        {
            // This function is only supported in Two Leg Client
            return Task.FromResult(true);
        }

        #region Private Methods        
        /// <summary>
        /// Checks one exchange against its file metadata and adds it to the shared response list
        /// under syncObject, marked valid or invalid. An exchange whose metadata has no Data entry,
        /// or whose details come back as a null value without a failure, is not added at all.
        /// </summary>
        private async Task GetExchangeMetadataDescriptorAsync(Core.Models.DataExchange dataExchange,List<Core.Models.DataExchange> response,object syncObject)
        {
            var exchangeMetadataDescriptor =
                await _sDKOptions?.HostingProvider.GetExchangeMetadataDescriptorAsync(dataExchange.ProjectURN, dataExchange.FileURN);

            // A missing descriptor, missing metadata or an unsuccessful call marks the exchange
            // invalid; the descriptor's status code and message are used when present, otherwise
            // 500 and a generic message.
            if (exchangeMetadataDescriptor?.Metadata == null || !exchangeMetadataDescriptor.IsSuccess)
            {
                // It means exchange does not exist as either deleted or archive.
                lock (syncObject)
                {
                    dataExchange.IsValid = false;
                    dataExchange.ValidationStatus = new Core.Models.ValidationStatus
                    {
                        StatusCode = exchangeMetadataDescriptor?.StatusCode ?? (int)System.Net.HttpStatusCode.InternalServerError,
                        ResponseMessage = exchangeMetadataDescriptor?.ResponseMessage ??
                                          "Failed to validate exchange. For more insights, check logs!"
                    };
                    response.Add(dataExchange);
                }
                return;
            }
            Models.ExchangeDetails exchangeDetails = null;
            int currentVersion = dataExchange.GetExchangeVersion();
            // The latest version starts equal to the current one, so IsUpdateAvailable stays false
            // unless the metadata reports a higher number.
            int latestVersion = currentVersion; // Default to current version

            // A hidden file counts as deleted and is reported as 404; only a non-hidden file goes
            // on to fetch exchange details.
            if (IsExchangeFileDeleted(exchangeMetadataDescriptor))
            {
                HandleDeletedExchangeFile(dataExchange, response, syncObject);
                return;
            }

            if (IsExchangeFileActive(exchangeMetadataDescriptor))
            {
                // Extract latest version from metadata if available
                if (exchangeMetadataDescriptor.Metadata.Included != null && 
                    exchangeMetadataDescriptor.Metadata.Included.Any())
                {
                    // The highest VersionNumber among the included entries is taken as the latest
                    // version; entries whose VersionNumber is null are ignored by Max, and if
                    // every entry is null the current version is kept.
                    latestVersion = exchangeMetadataDescriptor.Metadata.Included?.Max((n) => n?.Attributes?.VersionNumber) ?? currentVersion;
                }
                
                // On failure the helper has already added the exchange as invalid, so returning
                // here keeps it from being added twice.
                exchangeDetails = await GetExchangeDetailsForActiveFile(dataExchange, response, syncObject);

                if (exchangeDetails == null)
                {
                    return;
                }
            }

            // Several of these checks run at once and all write to the same list, so the update
            // and the Add are done under the caller's shared lock object.
            lock (syncObject)
            {
                if (exchangeDetails != null)
                {
                    dataExchange.FromExchangeDetails(exchangeDetails, false);
                    // The description is reset to an empty string after the details are copied in.
                    dataExchange.ExchangeDescription = "";
                    dataExchange.IsValid = true;
                    dataExchange.FolderPath = exchangeMetadataDescriptor.Metadata.Data.Attributes.PathInProject;
                    dataExchange.CreatedBy = exchangeMetadataDescriptor.Metadata.Data.Attributes.CreateUserName;
                    dataExchange.UpdatedBy = exchangeMetadataDescriptor.Metadata.Data.Attributes.LastModifiedUserName;
                    // For example, a current version of 2 and a highest included version of 4 give
                    // true; equal numbers give false.
                    dataExchange.IsUpdateAvailable = latestVersion > currentVersion;
                    
                    // Save the thumbnail for this exchange from metadata
                    var thumbnailImage = exchangeMetadataDescriptor.Metadata.ThumbnailsImage as System.Drawing.Image;
                    // The thumbnail is cast with as, so metadata holding something other than an
                    // Image passes null to the save helper.
                    dataExchange.ExchangeThumbnail = Helper.Utilities.SaveExchangeThumbnail(
                        _sDKOptions?.ConnectorRootPath,
                        exchangeDetails.ExchangeID,
                        thumbnailImage,
                        _sDKOptions?.Logger);

                    // The Updated time is taken from the details only when no newer version
                    // exists; otherwise the existing value is kept.
                    if (!dataExchange.IsUpdateAvailable)
                        dataExchange.Updated = exchangeDetails.LastModifiedTime;

                    dataExchange.ValidationStatus = new Core.Models.ValidationStatus
                    {
                        StatusCode = (int)System.Net.HttpStatusCode.OK,
                        ResponseMessage = "Exchange Validation Successful."
                    };
                    response.Add(dataExchange);
                }
            }
        }

        /// <summary>
        /// A file counts as deleted when its metadata has a Data entry whose Hidden attribute is
        /// set; with no Data entry both this check and the active check return false.
        /// </summary>
        private bool IsExchangeFileDeleted(Core.Models.ExchangeMetadataDescriptor exchangeMetadataDescriptor)
        {
            return exchangeMetadataDescriptor?.Metadata?.Data != null &&
                   exchangeMetadataDescriptor.Metadata.Data.Attributes.Hidden;
        }

        private bool IsExchangeFileActive(Core.Models.ExchangeMetadataDescriptor exchangeMetadataDescriptor)
        {
            return exchangeMetadataDescriptor?.Metadata?.Data != null &&
                   !exchangeMetadataDescriptor.Metadata.Data.Attributes.Hidden;
        }

        /// <summary>
        /// Records the exchange as invalid with 404 and adds it to the shared list under the same
        /// lock as the other writers.
        /// </summary>
        private void HandleDeletedExchangeFile(Core.Models.DataExchange dataExchange, List<Core.Models.DataExchange> response, object syncObject)
        {
            lock (syncObject)
            {
                dataExchange.IsValid = false;
                dataExchange.ValidationStatus = new Core.Models.ValidationStatus
                {
                    StatusCode = (int)System.Net.HttpStatusCode.NotFound,
                    ResponseMessage = "Exchange file has been deleted and is no longer available."
                };
                response.Add(dataExchange);
            }
        }

        /// <summary>
        /// Fetches details by the exchange's collection, exchange and hub ids. On failure it adds
        /// the exchange as invalid with 500 and the first error's message, and returns null so the
        /// caller stops.
        /// </summary>
        private async Task<Models.ExchangeDetails> GetExchangeDetailsForActiveFile(Core.Models.DataExchange dataExchange, List<Core.Models.DataExchange> response, object syncObject)
        {
            var dataExchangeIdentifier = new Core.Models.DataExchangeIdentifier
            {
                CollectionId = dataExchange.CollectionID,
                ExchangeId = dataExchange.ExchangeID,
                HubId = dataExchange.HubId
            };

            var exchangeDetailsResponse = await Client.GetExchangeDetailsAsync(dataExchangeIdentifier);

            if (exchangeDetailsResponse.IsFailed)
            {
                var error = exchangeDetailsResponse.Errors.First();
                lock (syncObject)
                {
                    dataExchange.IsValid = false;
                    dataExchange.ValidationStatus = new Core.Models.ValidationStatus
                    {
                        StatusCode = (int)System.Net.HttpStatusCode.InternalServerError,
                        ResponseMessage = error.Message ?? "Failed to validate exchange. For more insights, check logs!"
                    };
                    response.Add(dataExchange);
                }
                
                return null;
            }

            return exchangeDetailsResponse.Value;
        }

        #endregion

        /// <summary>
        /// The client used for exchange details and latest-version lookups, set once in the
        /// constructor.
        /// </summary>
        internal protected Interface.IClient Client { get; }

        #region Protected Members
        /// <summary>
        /// Protected SDK options, used here for the hosting provider, the logger and the connector
        /// root path for thumbnails.
        /// </summary>
        protected SDKOptions _sDKOptions;
        #endregion

        /// <summary>
        /// Get Exchanges with latest updates for tag storing in Local Db.
        /// </summary>
        /// <param name="dataExchanges">List of <see cref="DataExchange"/> which need to check latest version.</param>
        /// <returns>List of <see cref="DataExchange"/>.</returns>
        public async Task<List<Core.Models.DataExchange>> GetLatestUpdatesForExchangesAsync(List<Core.Models.DataExchange> dataExchanges)
        {
            // The per-exchange lambdas run concurrently, so a ConcurrentBag collects results; the
            // returned list does not keep the input order.
            var updatedExchanges = new System.Collections.Concurrent.ConcurrentBag<Core.Models.DataExchange>();
            await System.Threading.Tasks.Task.WhenAll(dataExchanges.Select(async (exchange) =>
            {
                try
                {
                    var identifier = new Core.Models.DataExchangeIdentifier
                    {
                        CollectionId = exchange.CollectionID,
                        ExchangeId = exchange.ExchangeID,
                        HubId = exchange.HubId
                    };

                    // A null response leaves the exchange untouched. An exception is logged as a
                    // warning for that exchange only, so the other checks still finish.
                    var response = await Client.GetLatestExchangeVersionAsync(identifier);
                    if (response != null)
                    {
                        // The current version defaults to 1 and the latest defaults to the current
                        // one, so an unparsable latest value never signals an update. For example,
                        // "a=2" and "a=5" give 2 and 5, so an update is flagged.
                        var currentVersion = ExtractVersionFromUrn(exchange.FileVersionId, 1);
                        var latestVersion = ExtractVersionFromUrn(response.Value, currentVersion);
                        // IsUpdateAvailable is written back onto the caller's exchange object,
                        // including false when no newer version exists.
                        exchange.IsUpdateAvailable = latestVersion > currentVersion;
                        if (exchange.IsUpdateAvailable)
                        {
                            updatedExchanges.Add(exchange);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _sDKOptions?.Logger?.Warning($"Failed to check exchange update status: {ex}", nameof(GetLatestUpdatesForExchangesAsync));
                }
            }));
            return updatedExchanges.ToList();
        }

        private static int ExtractVersionFromUrn(string urn, int defaultValue)
        {
            // Parses the text after the last '='. A string without '=' is parsed whole, and a null
            // or non-numeric value gives the default; for example, "x=y=12" gives 12.
            return int.TryParse(urn?.Split('=').LastOrDefault(), out var version) ? version : defaultValue;
        }

        /// <summary>
        /// Validates all exchanges and verifies against deleted folders.
        /// </summary>
        /// <param name="exchangeSearchFilter">Exchange Search Filter</param>
        /// <param name="dataExchanges">List of data exchanges</param>
        /// <returns>
        /// Returns list of all valid exchanges.
        /// </returns>
        public async Task<List<Core.Models.DataExchange>> GetValidExchangesAsync(ExchangeSearchFilter exchangeSearchFilter, List<Core.Models.DataExchange> dataExchanges)
        {
            List<Core.Models.DataExchange> allExchanges = new List<Core.Models.DataExchange>();
            // Regions are handled one after another, and each region's exchanges are added to the
            // result only after all of that region's checks finish.
            var regionWiseGroupedExchanges = dataExchanges.GroupBy((n) => n.HubRegion).Select((n) => n.ToList())
                .ToList();
            try
            {
                foreach (var regionWiseGroupedExchange in regionWiseGroupedExchanges)
                {
                    var exchanges = new List<Core.Models.DataExchange>();
                    var deletedFolderTasks = new List<Task<List<DeletedFolders>>>();
                    // One deleted-folder request is made per project within the region, and the
                    // requests run concurrently.
                    foreach (var folderGroup in regionWiseGroupedExchange
                                 .GroupBy((n) => n.ProjectURN).Select((n) => n.ToList()))
                    {
                        // call for delection api; exchanges without a folder are left out of its list.
                        var result = _sDKOptions?.HostingProvider.CheckDeletedFoldersAsync(folderGroup.First().ProjectURN, folderGroup.Select((nn) => nn.FolderURN).Where((f) => f != null).ToList());
                        deletedFolderTasks.Add(result);
                    }

                    await Task.WhenAll(deletedFolderTasks);

                    // Every task has completed after WhenAll, so reading Result here does not
                    // block.
                    var allDelFolders = deletedFolderTasks.Select((n) => n.Result).ToList();

                    var tasks = new List<Task>();
                    var readLock = new object();

                    foreach (var dataExchange in regionWiseGroupedExchange)
                    {
                        DeletedFolders deletedFolder = null;

                        // The first record matching the folder URN in any project's result ends
                        // the search, even if that record is not marked deleted.
                        foreach (var deletedFolders in allDelFolders)
                        {
                            deletedFolder = deletedFolders.FirstOrDefault((f) => f.FolderURN == dataExchange.FolderURN);
                            if (deletedFolder != null)
                                break;
                        }

                        // Exchanges in deleted folders are marked invalid with 404 without a
                        // metadata call; the lock keeps this Add from colliding with checks that
                        // are already running.
                        if (deletedFolder != null && deletedFolder.Deleted)
                        {
                            lock (readLock)
                            {
                                dataExchange.IsValid = false;
                                dataExchange.ValidationStatus = new Core.Models.ValidationStatus
                                {
                                    StatusCode = (int)System.Net.HttpStatusCode.NotFound,
                                    ResponseMessage = "Folder in which this exchange was present has been deleted."
                                };
                                exchanges.Add(dataExchange);
                            }
                            continue;
                        }


                        // Every task gets the same list and lock object, and the metadata checks
                        // add to them concurrently.
                        tasks.Add(GetExchangeMetadataDescriptorAsync(dataExchange, exchanges, readLock));
                    }

                    await Task.WhenAll(tasks);

                    allExchanges.AddRange(exchanges);
                }

                return allExchanges;
            }
            catch (Exception e)
            {
                // Any exception, including one from a region's deleted-folder or metadata tasks,
                // is logged and rethrown, so no partial result is returned.
                _sDKOptions?.Logger?.Error(e);
                throw;
            }
        }
        
        public Task OnGetLatestExchangeDataAction(ExchangeItem exchangeItem, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }
        
        /// <summary>
        /// Notifies on latest exchange details action.
        /// </summary>
        /// <returns></returns>
        public event Func<GetLatestExchangeDetailsEventArgs, Task> GetLatestExchangeDetails;
        /// <summary>
        /// Notifies after reading exchange details.
        /// </summary>
        public event EventHandler<AfterGetLatestExchangeDetailsEventArgs> AfterGetLatestExchangeDetails;
        /// <summary>
        /// Notifies before getting latest exchange details.
        /// </summary>
        public event EventHandler BeforeGetLatestExchangeDetails;
    }
}
