/*
 * Downloads one document into the file-system root and records it in the local database, replacing
 * an older record when SavedMediaFile is set. The stream factory is invoked first. A non-null
 * stream is written to a path built from the media file's own file name, and only then is Path
 * set; the record is saved either way. Favorites pointing at the old record's Id are repointed to
 * the new record before the old record is deleted. Any exception is sent to analytics and
 * swallowed, so callers never see a failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MarketingMobileApp.Analytics;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Models;

namespace MarketingMobileApp.UpdateService
{
    public class AddContentOperation : IContentUpdateOperation
    {
        public MediaFile SavingMediaFile { get; set; }

        public MediaFile SavedMediaFile { get; set; }

        public Func<Task<Stream>> DocumentStreamSource { get; set; }

        public async Task PerformOperationAsync(IFileSystemService fileSystemService,
            ILocalDatabase localStorage)
        {
            try
            {
                using (var contentStream = await DocumentStreamSource.Invoke())
                {
                    if (contentStream != null)
                    {
                        var fileTarget = Path.Combine(fileSystemService.FileDirectoryRoot,
                            SavingMediaFile.CreateFileName());
                        await fileSystemService.WriteFileAsync(fileTarget, contentStream);
                        SavingMediaFile.Path = fileTarget;
                    }
                }

                localStorage.Save(SavingMediaFile);

                if (SavedMediaFile != null)
                {
                    var favoritesWithOldIdResults = localStorage.GetAll<Favorite>().Where(f =>
                        f.MediaFileId == SavedMediaFile.Id).ToList();

                    if (favoritesWithOldIdResults.Any())
                    {
                        foreach (var fav in favoritesWithOldIdResults)
                        {
                            // This runs after the new record is saved, so favorites receive
                            // whatever Id that save left on it.
                            fav.MediaFileId = SavingMediaFile.Id;
                            localStorage.Save(fav);
                        }
                    }

                    // Delete comes last, so if repointing throws, the old record is kept and the
                    // catch below absorbs the error.
                    localStorage.Delete(SavedMediaFile);
                }
            }
            catch (Exception e)
            {
                CynonoAnalytics.TrackError(e, true, new Dictionary<string, string>
                    {{"Class", "AddContentOperation"}, {"Method", "PerformOperationAsync"}});
            }
        }
    }
}
