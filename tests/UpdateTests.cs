/*
 * Checks how content is downloaded and kept in step with the server: the first-run download,
 * skipping it, forced and scheduled update checks, failed checks and a newer check cancelling an
 * older one. End-to-end tests change files in the session's served copy and read the stored
 * records afterwards. Lower-level tests feed an in-memory directory to the difference evaluation
 * and run a single add operation against the database and file system. Each test ends on the Home
 * page or with the app not started.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Exceptions;
using MarketingMobileApp.Models;
using MarketingMobileApp.Resources;
using MarketingMobileApp.UpdateService;
using MarketingMobileApp.Views;
using Xamarin.Forms;
using Xunit;

namespace MarketingMobileApp.Tests
{
    public class UpdateTests
    {
        [Fact]
        public void FirstRunDownloadsTheChosenVocations()
        {
            using (var session = new Session())
            {
                session.FirstRun(0, "Construction", "Energy");

                // Only the chosen vocations become tracked and marked as downloaded.
                Assert.True(Vocation.Energy.IsTracked() && !Vocation.Mining.IsTracked());
                Assert.True(Settings.GetHasVocationBeenDownloaded(Vocation.Construction) && Settings.GetHasVocationBeenDownloaded(Vocation.Energy));
                var files = Session.Stored();
                // All downloaded documents of the chosen vocations, sorted by name as Stored
                // returns them.
                Assert.Equal(new[] { "Construction Brochure.pdf", "Construction Overview.mp4", "Dump Truck Profile.pdf", "Dump Truck Savings.pdf", "Energy Brochure.pdf", "Frac Pump Savings.pdf", "Price List.pdf", "Transmission Features.pdf" },
                    files.Select(f => f.DisplayName));
                Assert.All(files, f => Assert.True(File.Exists(f.Path)));
            }
        }

        [Fact]
        public void SkippingDownloadsTracksTheVocationsAndOpensTheTabsEmpty()
        {
            using (var session = new Session())
            {
                session.WaitFor<DownloadVocationSelectionPage>();
                session.TapAngleButton("SelectAllButton");
                // The backdoor message skips the downloads that Start would begin.
                MessagingCenter.Send(new object(), MessagingCenterConstants.SkipDownloadsBackdoorMessage);
                session.WaitFor<HomePage>();

                // Skipping still tracks every selected vocation, here all of them, but stores no
                // documents.
                Assert.All(Vocation.OrderedVocations, v => Assert.True(v.IsTracked()));
                Assert.Empty(Session.Stored());
            }
        }

        [Fact]
        public void ForcedUpdateAddsReplacesAndDeletesDocuments()
        {
            using (var session = new Session())
            {
                session.FirstRun(0, "Construction");
                var before = Session.Stored();
                var profile = before.Single(f => f.DisplayName == "Dump Truck Profile.pdf");
                using (var db = new LocalDatabase())
                {
                    // A favorite on the document that will be replaced must follow it to its new
                    // record.
                    db.Save(new Favorite { Vocation = "Construction", DisplayName = profile.DisplayName, MediaFileId = profile.Id, AddedTimeStamp = DateTime.UtcNow });
                }
                var brochures = Path.Combine(session.ContentFolder, "en", "Construction", "Brochures");
                File.WriteAllText(Path.Combine(brochures, "Mixer Profile.pdf"), "new");
                File.WriteAllText(Path.Combine(brochures, "Dump Truck Profile.pdf"), "changed");
                // The changed file gets a modified time a minute later than now, so it is newer
                // than the stored timestamp.
                File.SetLastWriteTimeUtc(Path.Combine(brochures, "Dump Truck Profile.pdf"), DateTime.UtcNow.AddMinutes(1));
                // Removing the video from the server must delete it on the device.
                File.Delete(Path.Combine(session.ContentFolder, "en", "Construction", "Videos", "Construction Overview.mp4"));

                // One day past the polling interval makes the check due.
                Settings.LastContentUpdateUtc = DateTime.UtcNow.AddDays(-Settings.DaysBetweenUpdatePolling - 1);
                session.App.CheckForContentUpdates(true);
                session.WaitFor<LoadingScreenPage>();
                session.WaitFor<HomePage>();

                var after = Session.Stored();
                // The video is gone and Mixer Profile added.
                Assert.Equal(new[] { "Construction Brochure.pdf", "Dump Truck Profile.pdf", "Dump Truck Savings.pdf", "Mixer Profile.pdf", "Price List.pdf", "Transmission Features.pdf" }, after.Select(f => f.DisplayName));
                var newProfile = after.Single(f => f.DisplayName == "Dump Truck Profile.pdf");
                // A changed document gets a new record rather than an update of the old one.
                Assert.NotEqual(profile.Id, newProfile.Id);
                Assert.Equal("changed", File.ReadAllText(newProfile.Path));
                using (var db = new LocalDatabase())
                {
                    Assert.Equal(newProfile.Id, db.GetAll<Favorite>().Single().MediaFileId);
                }
                Assert.False(File.Exists(before.Single(f => f.DisplayName == "Construction Overview.mp4").Path));
                // An unchanged document keeps its record.
                Assert.Equal(before.Single(f => f.DisplayName == "Construction Brochure.pdf").Id, after.Single(f => f.DisplayName == "Construction Brochure.pdf").Id);
            }
        }

        [Fact]
        public void ScheduledCheckPromptsAndAsksAgainOnceNotOptional()
        {
            using (var session = new Session(selectionSaved: true, start: false))
            {
                // Construction is tracked, but nothing is downloaded yet.
                Vocation.Construction.StartTracking();
                session.Start();
                // A forced check that finds nothing to do leaves later scheduled checks prompting.
                session.App.CheckForContentUpdates(true);
                session.WaitFor<LoadingScreenPage>();
                session.WaitFor<HomePage>();
                Settings.LastContentUpdateUtc = DateTime.UtcNow.AddDays(-Settings.DaysBetweenUpdatePolling - 1);
                // Registering the background service runs the scheduled check, which asks before
                // updating.
                BackgroundUpdateService.RegisterSingleton();
                Assert.Equal(Strings.UpdateContentTitle, session.Prompt());
                session.Answer(false);
                Assert.IsType<HomePage>(session.Shown);
                // Declining downloads nothing.
                Assert.Empty(Session.Stored());

                // Past the maximum interval the update is no longer optional.
                Settings.LastContentUpdateUtc = DateTime.UtcNow.AddDays(-Settings.MaximumDaysBetweenUpdate - 1);
                session.Start();
                // The first refusal is followed by the same question again.
                session.Answer(false);
                Assert.Equal(Strings.UpdateContentTitle, session.Prompt());
                session.Answer(true);
                session.WaitFor<HomePage>();
                Assert.Contains(Session.Stored(), f => f.DisplayName == "Construction Brochure.pdf");
                // A completed update stores its time.
                Assert.True(DateTime.UtcNow - Settings.LastContentUpdateUtc < TimeSpan.FromMinutes(1));
            }
        }

        [Fact]
        public void FailedChecksAlertAndTakeTheLoadingScreenDown()
        {
            // Without a server, the first-run download fails at once.
            using (var session = new Session(withServer: false))
            {
                session.WaitFor<DownloadVocationSelectionPage>();
                session.TapAngleButton("StartButton");
                Assert.Equal(Strings.UpdateContentNetworkFailedTitle, session.Prompt());
                // The alert appears over the loading screen, and answering it brings the app to
                // Home.
                Assert.IsType<LoadingScreenPage>(session.Shown);
                session.Answer(true);
                session.WaitFor<HomePage>();
            }

            using (var session = new Session(selectionSaved: true))
            {
                // A server that is running but has nothing at this path fails the check with a
                // different alert.
                Settings.ContentServerAddress = session.Server.Address + "unknown/";
                Settings.LastContentUpdateUtc = DateTime.UtcNow.AddDays(-Settings.DaysBetweenUpdatePolling - 1);
                session.App.CheckForContentUpdates(true);
                Assert.Equal(Strings.UpdateContentFailedTitle, session.Prompt());
                session.Answer(true);
                session.WaitFor<HomePage>();
            }
        }

        [Fact]
        public void ANewerCheckCancelsTheOlderOne()
        {
            using (var session = new Session(selectionSaved: true))
            {
                var replies = 0;
                // Counts every completed poll, whichever check sent it.
                MessagingCenter.Subscribe<BackgroundUpdateService, ContentUpdatePollCompleteMessage>(this, MessagingCenterConstants.ContentUpdatePollCompleteMessage, (s, m) => replies++);
                Settings.LastContentUpdateUtc = DateTime.UtcNow.AddDays(-Settings.DaysBetweenUpdatePolling - 1);
                session.App.CheckForContentUpdates(true);
                // The second check starts before the first has run, so the first is cancelled and
                // sends no reply.
                session.App.CheckForContentUpdates(true);
                session.WaitFor<HomePage>();
                // Unsubscribed before asserting, so the handler cannot count messages from later
                // tests.
                MessagingCenter.Unsubscribe<BackgroundUpdateService, ContentUpdatePollCompleteMessage>(this, MessagingCenterConstants.ContentUpdatePollCompleteMessage);
                Assert.Equal(1, replies);
            }
        }

        /// <summary>
        /// An in-memory directory: content types and documents come from the Documents list, and
        /// each document's stream holds its display name as UTF-8 bytes.
        /// </summary>
        private class FakeDirectory : IContentDirectoryAdapter
        {
            public List<(string Vocation, string ContentType, MarketingDocument Document)> Documents { get; } = new List<(string, string, MarketingDocument)>();
            public bool FeaturesFail { get; set; }

            public void BeginPrefetchContentForVocations(List<string> vocations, string language) { }

            public Task<IEnumerable<string>> ListContentTypesForVocationAsync(string vocation, string language) =>
                Task.FromResult(Documents.Where(d => d.Vocation == vocation).Select(d => d.ContentType).Distinct());

            public Task<IEnumerable<MarketingDocument>> ListAssetsForVocationAndContentTypeAsync(string vocation, string language, string contentType) =>
                FeaturesFail && vocation == "Features" ? throw new ContentSourceException("down")
                : Task.FromResult(Documents.Where(d => d.Vocation == vocation && d.ContentType == contentType).Select(d => d.Document));

            public Func<Task<Stream>> CreateDocumentStreamLoader(MarketingDocument document) =>
                () => Task.FromResult<Stream>(new MemoryStream(Encoding.UTF8.GetBytes(document.DisplayName)));
        }

        [Fact]
        public void DirectoryDifferencesCompareTimestampsAndFailWhole()
        {
            using (new Session(withServer: false, start: false))
            {
                var time = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                MediaFile Local(string name) => new MediaFile { DisplayName = name, VocationName = "Mining", ContentType = "Brochures", Language = "en", LastSavedTimeStamp = time };
                MarketingDocument Remote(string name, DateTime modified) => new MarketingDocument { DisplayName = name, Language = "en", LastModified = modified };
                var directory = new FakeDirectory();
                // The local records are all saved at the same time; remote documents are the same
                // age, one second newer, or absent locally.
                directory.Documents.Add(("Mining", "Brochures", Remote("same", time)));
                directory.Documents.Add(("Mining", "Brochures", Remote("newer", time.AddSeconds(1))));
                directory.Documents.Add(("Mining", "Brochures", Remote("new", time)));
                var same = Local("same");
                var newer = Local("newer");
                var gone = Local("gone");
                var service = new ContentUpdateService { ExistingContent = new List<MediaFile> { same, newer, gone }, ContentAdapter = directory };

                // Only Mining is requested.
                var operations = service.EvaluateDirectoryDifferencesAsync(new List<string> { "Mining" }, "en", CancellationToken.None).Result;
                var adds = operations.OfType<AddContentOperation>().ToList();
                // An equal timestamp makes no operation; the newer and the new documents become
                // adds in directory order.
                Assert.Equal(new[] { "newer", "new" }, adds.Select(a => a.SavingMediaFile.DisplayName));
                // The newer document's add carries the local record it replaces; a new document
                // has none.
                Assert.Same(newer, adds[0].SavedMediaFile);
                Assert.Null(adds[1].SavedMediaFile);
                // A local record with no remote document becomes a delete.
                Assert.Same(gone, operations.OfType<DeleteContentOperation>().Single().DeletedMediaFile);

                // An already cancelled token gives no operations.
                Assert.Empty(service.EvaluateDirectoryDifferencesAsync(new List<string> { "Mining" }, "en", new CancellationToken(true)).Result);

                directory.FeaturesFail = true;
                // Features is queried even though only Mining was requested, and its failure fails
                // the whole evaluation; through Result it arrives as an InvalidOperationException
                // inside an AggregateException.
                var failure = Assert.Throws<AggregateException>(() => service.EvaluateDirectoryDifferencesAsync(new List<string> { "Mining" }, "en", CancellationToken.None).Result);
                Assert.IsType<InvalidOperationException>(failure.InnerException);
            }
        }

        [Fact]
        public void AddingContentWritesTheFileAndMovesFavoritesOfTheReplacedRecord()
        {
            using (new Session(withServer: false, start: false))
            using (var db = new LocalDatabase())
            {
                var fileSystem = new FileSystemService();
                var old = new MediaFile { DisplayName = "a.pdf", VocationName = "Mining", ContentType = "Brochures", Language = "en", FileName = "en/Mining/Brochures/a.pdf" };
                db.Save(old);
                // The favorite points at the record that will be replaced.
                db.Save(new Favorite { DisplayName = "a.pdf", MediaFileId = old.Id });
                var replacement = new MediaFile { DisplayName = "a.pdf", VocationName = "Mining", ContentType = "Brochures", Language = "en", FileName = "en/Mining/Brochures/a.pdf" };
                // The replacement has the same file name as the record it replaces.
                new AddContentOperation
                {
                    SavingMediaFile = replacement,
                    SavedMediaFile = old,
                    DocumentStreamSource = () => Task.FromResult<Stream>(new MemoryStream(Encoding.UTF8.GetBytes("content")))
                }.PerformOperationAsync(fileSystem, db).Wait();

                Assert.Equal("content", File.ReadAllText(replacement.Path));
                // Only the replacement record remains, and the favorite moves to it.
                Assert.Equal(new[] { replacement.Id }, db.GetAll<MediaFile>().Select(f => f.Id));
                Assert.Equal(replacement.Id, db.GetAll<Favorite>().Single().MediaFileId);

                var withoutStream = new MediaFile { DisplayName = "b.pdf", Path = "kept" };
                // A null stream writes no file, but the record is still saved with the path it
                // already had.
                new AddContentOperation { SavingMediaFile = withoutStream, DocumentStreamSource = () => Task.FromResult<Stream>(null) }.PerformOperationAsync(fileSystem, db).Wait();
                Assert.Equal("kept", db.Get<MediaFile>(withoutStream.Id).Path);
            }
        }
    }
}
