/*
 * Defines the messages that carry a content update through its stages: a request to check, the
 * poll result with its pending operations, the request to download them, progress counts and the
 * final status. It also defines the contract those operations share. Each operation makes its
 * change through the file system service and local database it is given. DeleteContentOperation
 * removes a stored document's file, when there is a path, and then its record.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Models;

namespace MarketingMobileApp.UpdateService
{
    public enum ContentUpdateStatus
    {
        Success,
        NetworkFailure,
        ContentUpdateFailed
    }

    public class BeginCheckForContentUpdatesMessage
    {
        public bool RequestSkipUserAcceptancePrompt { get; set; }
        /// <summary>
        /// Carries the token with which the check and its update can be cancelled.
        /// </summary>
        public CancellationToken CancelUpdateToken { get; set; }
    }

    public class ContentUpdatePollCompleteMessage
    {
        public const string MessagingCenterName = "ContentUpdatePollCompleteMessage";

        public ContentUpdateStatus Status { get; set; }
        public List<IContentUpdateOperation> PendingUpdateOperations { get; set; }
        public bool RequestSkipUserAcceptancePrompt { get; set; }

        /// <summary>
        /// False once the content is too old to put off: the prompt then asks until accepted.
        /// </summary>
        public bool Optional { get; set; }
    }

    public class BeginContentUpdateDownloadMessage
    {
        public const string MessagingCenterName = "BeginContentUpdateDownloadMessage";

        public List<IContentUpdateOperation> PendingUpdateOperations { get; set; }
    }

    public class ContentUpdateDownloadProgressMessage
    {
        public const string MessagingCenterName = "ContentUpdateDownloadProgressMessage";

        /// <summary>
        /// Progress is CompletedOperations out of TotalOperations, for example 3 of 8.
        /// </summary>
        public int CompletedOperations { get; set; }
        public int TotalOperations { get; set; }
    }

    public class ContentUpdateDownloadCompleteMessage
    {
        public const string MessagingCenterName = "ContentUpdateDownloadCompleteMessage";

        public ContentUpdateStatus Status { get; set; }
    }

    public interface IContentUpdateOperation
    {
        Task PerformOperationAsync(IFileSystemService fileSystemService, ILocalDatabase localStorage);
    }

    /// <summary>
    /// Removes a document the server no longer lists: its file and its record.
    /// </summary>
    public class DeleteContentOperation : IContentUpdateOperation
    {
        public MediaFile DeletedMediaFile { get; set; }

        public Task PerformOperationAsync(IFileSystemService fileSystemService, ILocalDatabase localStorage)
        {
            // A record with no path has no file to remove, so only its record is deleted.
            if (!string.IsNullOrEmpty(DeletedMediaFile.Path))
            {
                fileSystemService.DeleteFile(DeletedMediaFile.Path);
            }
            localStorage.Delete(DeletedMediaFile);
            // The work is synchronous, so a completed task fulfils the asynchronous contract.
            return Task.CompletedTask;
        }
    }
}
