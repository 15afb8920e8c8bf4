// STAND-IN: the data-exchange SDK's hosting provider, the project storage (folders, files and
// their versions) that exchange files are kept in. The storage service can't be had, so this
// keeps one hub's folders and files in memory and answers from what was created, versioned,
// hidden or deleted in it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.DataExchange.Core.Models;

namespace Autodesk.DataExchange
{
    /// <summary>
    /// In-memory project storage of one hub.
    /// </summary>
    public class HostingProvider
    {
        private class StoredFile
        {
            public string FolderURN;
            public string CreatedBy;
            public string ModifiedBy;
            public bool Hidden;
            public List<DateTime> Versions = new List<DateTime>();
        }

        private readonly object sync = new object();
        private readonly Dictionary<string, string> folderPaths = new Dictionary<string, string>();
        private readonly HashSet<string> deletedFolders = new HashSet<string>();
        private readonly Dictionary<string, StoredFile> files = new Dictionary<string, StoredFile>();

        public HostingProvider(string hubId, string hubRegion)
        {
            HubId = hubId;
            HubRegion = hubRegion;
        }

        public string HubId { get; }
        public string HubRegion { get; }

        /// <summary>
        /// The signed-in user, recorded as creator and modifier.
        /// </summary>
        public string UserName { get; set; } = Environment.UserName;

        /// <summary>
        /// Stores a new file (version 1) in the folder, which is made if it is new; returns the file URN.
        /// </summary>
        public string CreateFile(string folderUrn, string folderPath)
        {
            lock (sync)
            {
                folderPaths.TryAdd(folderUrn, folderPath);
                var fileUrn = "urn:standin:file:" + Guid.NewGuid().ToString("N");
                var file = new StoredFile { FolderURN = folderUrn, CreatedBy = UserName, ModifiedBy = UserName };
                file.Versions.Add(DateTime.UtcNow);
                files.Add(fileUrn, file);
                return fileUrn;
            }
        }

        /// <summary>
        /// Adds a version to the file; returns its number.
        /// </summary>
        public int AddFileVersion(string fileUrn)
        {
            lock (sync)
            {
                var file = files[fileUrn];
                file.Versions.Add(DateTime.UtcNow);
                file.ModifiedBy = UserName;
                return file.Versions.Count;
            }
        }

        /// <summary>
        /// Moves the file to the bin: it stays, hidden.
        /// </summary>
        public void HideFile(string fileUrn)
        {
            lock (sync)
            {
                files[fileUrn].Hidden = true;
            }
        }

        public void DeleteFolder(string folderUrn)
        {
            lock (sync)
            {
                deletedFolders.Add(folderUrn);
            }
        }

        /// <summary>
        /// URN of the file's latest version, ending "?version=N".
        /// </summary>
        public string GetFileVersionId(string fileUrn)
        {
            lock (sync)
            {
                return $"{fileUrn}?version={files[fileUrn].Versions.Count}";
            }
        }

        public DateTime GetLastModifiedTime(string fileUrn)
        {
            lock (sync)
            {
                return files[fileUrn].Versions[^1];
            }
        }

        /// <summary>
        /// The file's item (path, users, hidden) and its versions; 404 for a file not stored here.
        /// </summary>
        public Task<ExchangeMetadataDescriptor> GetExchangeMetadataDescriptorAsync(string projectUrn, string fileUrn)
        {
            lock (sync)
            {
                if (fileUrn == null || !files.TryGetValue(fileUrn, out var file))
                {
                    return Task.FromResult(new ExchangeMetadataDescriptor { IsSuccess = false, StatusCode = 404, ResponseMessage = $"File {fileUrn} not found." });
                }
                return Task.FromResult(new ExchangeMetadataDescriptor
                {
                    IsSuccess = true,
                    StatusCode = 200,
                    Metadata = new ExchangeMetadata
                    {
                        Included = Enumerable.Range(1, file.Versions.Count)
                            .Select(n => new FileVersion { Attributes = new FileVersionAttributes { VersionNumber = n } }).ToList(),
                        Data = new FileItem
                        {
                            Attributes = new FileItemAttributes
                            {
                                PathInProject = folderPaths[file.FolderURN],
                                CreateUserName = file.CreatedBy,
                                LastModifiedUserName = file.ModifiedBy,
                                Hidden = file.Hidden
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// One record for each given folder stored here, telling whether it was deleted.
        /// </summary>
        public Task<List<DeletedFolders>> CheckDeletedFoldersAsync(string projectUrn, List<string> folderUrns)
        {
            lock (sync)
            {
                return Task.FromResult(folderUrns.Where(folderPaths.ContainsKey)
                    .Select(urn => new DeletedFolders { FolderURN = urn, Deleted = deletedFolders.Contains(urn) }).ToList());
            }
        }
    }
}
