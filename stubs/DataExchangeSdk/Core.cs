// STAND-IN: the cloud data-exchange SDK's core types that 001 names (exchange item, project type,
// events, interfaces, exchange models). The SDK can't be had; these hold only the members 001 and
// its ExchangeWriter use, in the namespaces where 001 looks for them.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.DataExchange.Core.Events;
using Autodesk.DataExchange.Core.Models;

namespace Autodesk.DataExchange.Core
{
    /// <summary>
    /// An exchange as a connector holds it: where its file lives in the hosting project.
    /// </summary>
    public class ExchangeItem
    {
        public Enums.ProjectType ProjectType { get; set; }
        public string HubRegion { get; set; }
        public string ProjectURN { get; set; }
        public string FolderURN { get; set; }
        public string FileURN { get; set; }
    }
}

namespace Autodesk.DataExchange.Core.Enums
{
    /// <summary>
    /// Kind of hosting project an exchange file is stored in.
    /// </summary>
    public enum ProjectType
    {
        ACC,
        FusionTeam,
        Other
    }
}

namespace Autodesk.DataExchange.Core.Models
{
    /// <summary>
    /// An exchange as the connector lists it.
    /// </summary>
    public class DataExchange
    {
        public string ProjectURN { get; set; }
        public string FileURN { get; set; }
        public string FolderURN { get; set; }
        public string CollectionID { get; set; }
        public string ExchangeID { get; set; }
        public string HubId { get; set; }
        public string HubRegion { get; set; }
        public string FileVersionId { get; set; }
        public bool IsValid { get; set; }
        public bool IsUpdateAvailable { get; set; }
        public ValidationStatus ValidationStatus { get; set; }
        public string ExchangeDescription { get; set; }
        public string FolderPath { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public string ExchangeThumbnail { get; set; }
        public DateTime Updated { get; set; }

        /// <summary>
        /// Version number after the last '=' of FileVersionId ("...?version=3" gives 3); 1 when it has none.
        /// </summary>
        public int GetExchangeVersion()
        {
            return int.TryParse(FileVersionId?.Split('=')[^1], out var version) ? version : 1;
        }

        /// <summary>
        /// Copies the server's details; the file version and modified time only when <paramref name="withVersion"/>
        /// is true, so a validated exchange keeps the version the connector holds.
        /// </summary>
        public void FromExchangeDetails(Autodesk.DataExchange.Models.ExchangeDetails details, bool withVersion)
        {
            ExchangeID = details.ExchangeID;
            CollectionID = details.CollectionID;
            HubId = details.HubId;
            HubRegion = details.HubRegion;
            ProjectURN = details.ProjectURN;
            FolderURN = details.FolderURN;
            FileURN = details.FileURN;
            ExchangeDescription = details.Description;
            if (withVersion)
            {
                FileVersionId = details.FileVersionId;
                Updated = details.LastModifiedTime;
            }
        }
    }

    /// <summary>
    /// Outcome of validating one exchange.
    /// </summary>
    public class ValidationStatus
    {
        public int StatusCode { get; set; }
        public string ResponseMessage { get; set; }
    }

    /// <summary>
    /// Identifies one exchange on the server.
    /// </summary>
    public class DataExchangeIdentifier
    {
        public string CollectionId { get; set; }
        public string ExchangeId { get; set; }
        public string HubId { get; set; }
    }

    /// <summary>
    /// Filter of an exchange listing; the connector decides what it selects.
    /// </summary>
    public class ExchangeSearchFilter
    {
    }

    /// <summary>
    /// What a connector gives to create an exchange.
    /// </summary>
    public class ExchangeInput
    {
        public string ExchangeTitle { get; set; }
        public string ExchangeDescription { get; set; }
        public Dictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>();
        public string FolderPath { get; set; }
        public string FolderID { get; set; }
        public string ProjectID { get; set; }
        public Enums.ProjectType? ProjectType { get; set; }
    }

    /// <summary>
    /// The hosting provider's answer about an exchange file.
    /// </summary>
    public class ExchangeMetadataDescriptor
    {
        public ExchangeMetadata Metadata { get; set; }
        public bool IsSuccess { get; set; }
        public int? StatusCode { get; set; }
        public string ResponseMessage { get; set; }
    }

    public class ExchangeMetadata
    {
        /// <summary>
        /// The file's versions.
        /// </summary>
        public List<FileVersion> Included { get; set; }
        public FileItem Data { get; set; }
        public object ThumbnailsImage { get; set; }
    }

    public class FileVersion
    {
        public FileVersionAttributes Attributes { get; set; }
    }

    public class FileVersionAttributes
    {
        public int? VersionNumber { get; set; }
    }

    public class FileItem
    {
        public FileItemAttributes Attributes { get; set; }
    }

    public class FileItemAttributes
    {
        public string PathInProject { get; set; }
        public string CreateUserName { get; set; }
        public string LastModifiedUserName { get; set; }
        public bool Hidden { get; set; }
    }

    /// <summary>
    /// Whether a folder of a project was deleted.
    /// </summary>
    public class DeletedFolders
    {
        public string FolderURN { get; set; }
        public bool Deleted { get; set; }
    }
}

namespace Autodesk.DataExchange.Core.Events
{
    public class BeforeGetExchangesEventArgs : EventArgs
    {
        public ExchangeSearchFilter ExchangeSearchFilter { get; set; }
    }

    public class AfterGetExchangesEventArgs : EventArgs
    {
        public ExchangeSearchFilter Filter { get; set; }
        public List<Models.DataExchange> Exchanges { get; set; }
    }

    public class BeforeViewExchangeEventArgs : EventArgs
    {
        public ExchangeItem ExchangeItem { get; set; }
    }

    public class AfterViewExchangeEventArgs : EventArgs
    {
        public ExchangeItem ExchangeItem { get; set; }
    }

    public class ExchangeUpdatedEventArgs : EventArgs
    {
    }

    public class GetLatestExchangeDetailsEventArgs : EventArgs
    {
        public ExchangeItem ExchangeItem { get; set; }
        public CancellationToken CancellationToken { get; set; }
    }

    public class AfterGetLatestExchangeDetailsEventArgs : EventArgs
    {
        public ExchangeItem ExchangeItem { get; set; }
    }

    public class BeforeCreateExchangeEventArgs : EventArgs
    {
        public ExchangeInput ExchangeInput { get; set; }
    }

    public class AfterCreateExchangeEventArgs : EventArgs
    {
        public Models.DataExchange DataExchange { get; set; }
    }
}

namespace Autodesk.DataExchange.Core.Interface
{
    /// <summary>
    /// Marks a connector's exchange model.
    /// </summary>
    public interface IExchange
    {
    }

    public interface IExchangeReader
    {
        Task<Models.DataExchange> GetExchangeAsync(DataExchangeIdentifier exchangeIdentifier);
        Task<List<Models.DataExchange>> GetLatestUpdatesForExchangesAsync(List<Models.DataExchange> dataExchanges);
        Task<bool> ValidateGetLatestExchangeAsync();
        Task<bool> ValidateGetLatestExchangeDetailsAsync();
        Task<List<Models.DataExchange>> GetValidExchangesAsync(ExchangeSearchFilter exchangeSearchFilter, List<Models.DataExchange> dataExchanges);
    }

    public interface IExchangeWriter
    {
        Task<Models.DataExchange> CreateExchangeAsync(ExchangeInput exchange, CancellationToken cancellationToken = default);
        Task<IEnumerable<string>> ValidateCanUpdateExchangeAsync(Dictionary<string, object> parameters);
        Task<IEnumerable<string>> ValidateCanCreateExchangeAsync();
        Task<bool> DeleteExchangeAsync(ExchangeItem exchangeItem);
        event EventHandler<BeforeCreateExchangeEventArgs> BeforeCreateExchange;
        event EventHandler<AfterCreateExchangeEventArgs> AfterCreateExchange;
    }

    /// <summary>
    /// Tells when an exchange changed on the server.
    /// </summary>
    public interface IEventsController
    {
        event EventHandler<ExchangeUpdatedEventArgs> ExchangeModified;
    }
}
