/*
 * Compares the local media library with the remote content directory and returns the add and
 * delete operations needed to sync them, without running any. The caller's vocations plus the
 * internal one are walked in turn. For each vocation its content types are listed and compared
 * concurrently, and features assets are compared after the loop. A shared copy of ExistingContent
 * works as a checklist: each local file matched to a remote asset is struck off, and whatever
 * remains becomes a delete operation. Cancellation returns an empty list, never a partial one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MarketingMobileApp.Analytics;
using MarketingMobileApp.Exceptions;
using MarketingMobileApp.Models;
using MarketingMobileApp.Resources;

namespace MarketingMobileApp.UpdateService
{
    public class ContentUpdateService
    {
        public List<MediaFile> ExistingContent { get; set; }

        public IContentDirectoryAdapter ContentAdapter { get; set; }

        private static bool IsLocalFileOutdated(DateTime localTimeStamp, MarketingDocument remoteAsset) =>
            localTimeStamp < remoteAsset.LastModified;

        public async Task<List<IContentUpdateOperation>> EvaluateDirectoryDifferencesAsync(
            List<string> trackedVocations, string language, CancellationToken cancelToken)
        {
            var contentUpdateOperations = new List<IContentUpdateOperation>();
            // This is a copy, so removals made while matching leave ExistingContent intact; the
            // lookups in the comparison method still search ExistingContent.
            var unseenLocalContent = ExistingContent.ToList();

            var workingVocationList = trackedVocations.ToList();

            // The internal vocation is always checked in addition to the caller's list, and the
            // caller's own list is left unchanged.
            workingVocationList.Add(Vocation.Internal.Name);

            // This is called once with the full list before any per-vocation listing; its result
            // is neither awaited nor inspected.
            ContentAdapter.BeginPrefetchContentForVocations(workingVocationList, language);

            foreach (var vocation in workingVocationList)
            {
                var startCount = contentUpdateOperations.Count;
                contentUpdateOperations.AddRange(await CompareContentTypesForVocationAsync(vocation, language,
                    unseenLocalContent));

                // A vocation that added no operations is marked as downloaded; for example, a
                // count of two both before and after means it is already current.
                if (contentUpdateOperations.Count - startCount == 0)
                {
                    Settings.SetHasVocationBeenDownloaded(Vocation.GetVocationByName(vocation), true);
                }

                // Cancellation is checked only between vocations, so the current vocation's
                // comparison finishes and then everything gathered is discarded.
                if (cancelToken.IsCancellationRequested)
                {
                    return new List<IContentUpdateOperation>();
                }
            }

            // Only a ContentSourceException from the features comparison is logged and rethrown as
            // InvalidOperationException; errors from the vocation loop are not caught here.
            try
            {
                contentUpdateOperations.AddRange(await CompareAssetsForFeatures(unseenLocalContent, language));
            }
            catch (ContentSourceException ex)
            {
                CynonoAnalytics.TrackError(ex, true, new Dictionary<string, string>
                    {{"Class", "ContentUpdateService"}, {"Method", "EvaluateDirectoryDifferencesAsync"}});
                throw new InvalidOperationException(
                    "The update operation has failed.  Consider trying it again later.", ex);
            }

            if (cancelToken.IsCancellationRequested)
            {
                return new List<IContentUpdateOperation>();
            }

            // Local files that matched no remote asset under any vocation or under features are
            // scheduled for deletion.
            contentUpdateOperations.AddRange(unseenLocalContent.Select(missingMediaFile => new DeleteContentOperation
            {
                DeletedMediaFile = missingMediaFile
            }));

            if (cancelToken.IsCancellationRequested)
            {
                return new List<IContentUpdateOperation>();
            }

            return contentUpdateOperations;
        }

        private async Task<IEnumerable<IContentUpdateOperation>> CompareAssetsForFeatures(
            ICollection<MediaFile> unseenLocalContent, string language)
        {
            // Features use the literal vocation name "Features" and an empty content type, so
            // local files match them only with those exact values.
            return await CompareAssetsForContentTypeAndVocationAsync("Features", language, "",
                unseenLocalContent);
        }

        private async Task<IEnumerable<IContentUpdateOperation>> CompareContentTypesForVocationAsync(string vocation,
            string language, ICollection<MediaFile> unseenLocalContent)
        {
            // All content types of one vocation are compared in parallel with Task.WhenAll, and
            // their operation lists are flattened into one sequence.
            return (await Task.WhenAll((from contentType in await ContentAdapter.ListContentTypesForVocationAsync(
                    vocation, language)
                select CompareAssetsForContentTypeAndVocationAsync(vocation, language, contentType,
                    unseenLocalContent)))).SelectMany(o => o);
        }

        private async Task<IEnumerable<IContentUpdateOperation>> CompareAssetsForContentTypeAndVocationAsync(
            string vocation, string language, string contentType,
            ICollection<MediaFile> unseenLocalContent)
        {
            var contentUpdateOperations = new List<IContentUpdateOperation>();
            var discoveredAssets = await ContentAdapter.ListAssetsForVocationAndContentTypeAsync(vocation, language,
                contentType);

            foreach (var document in discoveredAssets)
            {
                // A match needs display name, vocation, content type and language to agree, so the
                // same name in another language or type counts as a different file.
                var checkFile = ExistingContent.FirstOrDefault(file =>
                    file.DisplayName == document.DisplayName && file.VocationName == vocation &&
                    file.ContentType == contentType && file.Language == language);
                // A new asset, or one whose remote LastModified is later than the local stamp,
                // gets an add operation; the new record stores that LastModified, so the next run
                // sees it as current.
                if (checkFile == null || IsLocalFileOutdated(checkFile.LastSavedTimeStamp, document))
                {
                    var savingDocument = new MediaFile
                    {
                        ContentType = contentType,
                        DisplayName = document.DisplayName,
                        DisplaySubtitle = document.Caption,
                        LastSavedTimeStamp = document.LastModified,
                        VocationName = vocation,
                        FileName = document.FileName,
                        Area = document.Area,
                        Language = document.Language
                    };

                    var operation = new AddContentOperation
                    {
                        SavingMediaFile = savingDocument,
                        DocumentStreamSource = ContentAdapter.CreateDocumentStreamLoader(document)
                    };

                    // For an update, the old record is attached so the operation can move its
                    // favorites to the new record and then delete it.
                    if (checkFile != null)
                        operation.SavedMediaFile = checkFile;

                    contentUpdateOperations.Add(operation);
                }

                // The file is struck off whether it was updated or already current, so only files
                // missing remotely stay for deletion.
                if (checkFile != null)
                    unseenLocalContent.Remove(checkFile);
            }

            return contentUpdateOperations;
        }
    }
}
