/*
 * Drives the app's screens through the headless phone by tapping buttons, rows and tiles the way a
 * user would, then checks the pages shown, the buttons offered, the pixels painted, the local
 * database and the device outbox. Each test opens its own Session, so its data folder and content
 * server start fresh. Small helpers read the visible button texts, the rendered list rows and the
 * alpha of a canvas snapshot. Waits go through Session, which runs the app until the expected page
 * or prompt appears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MarketingMobileApp.Controls;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Models;
using MarketingMobileApp.Resources;
using MarketingMobileApp.Views;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace MarketingMobileApp.Tests
{
    public class ScreensTests
    {
        /// <summary>
        /// Only visible buttons count, so a test sees a toggled pair such as Favorite and Remove
        /// Favorite as one entry.
        /// </summary>
        private static List<string> Buttons(Session session) =>
            Session.All<ImageTextButton>(session.Shown).Where(d => d.IsVisible).Select(d => d.Text).ToList();

        // The list's rows as a renderer builds them.
        private static List<View> Cells(Session session) =>
            Session.All<ListView>(session.Shown).First().TemplatedItems.Select(cell => ((ViewCell)cell).View).ToList();

        /// <summary>
        /// A row is either a ListItem or an ImageTextButton; any other view type makes the cast
        /// throw.
        /// </summary>
        private static List<string> Titles(Session session) =>
            Cells(session).Select(view => view is ListItem item ? item.Title : ((ImageTextButton)view).Text).ToList();

        // The alpha of the last painting at a point given as fractions of the canvas.
        private static byte Alpha(SKCanvasView canvas, double x, double y)
        {
            // Reads the canvas's latest snapshot, so the canvas must have painted before this is
            // called.
            using (var bitmap = SKBitmap.FromImage(canvas.Snapshot))
            {
                // Fractions map onto pixel indices, so 1 means the last column or row: on a 100
                // pixel wide bitmap x = 1 gives (int)(1 * 99) = 99.
                return bitmap.GetPixel((int)(x * (bitmap.Width - 1)), (int)(y * (bitmap.Height - 1))).Alpha;
            }
        }

        /// <summary>
        /// Walks from the Home tiles to a document's actions page: vocation tile, Media, content
        /// type, then the row whose label is the document's display name, extension included.
        /// </summary>
        private static AssetActionsPage OpenDocument(Session session, string vocation, string type, string document)
        {
            // The caller must be on a page that shows the vocation tile.
            session.Tap(vocation);
            session.Tap("Media");
            session.Tap(type);
            session.TapRow(document);
            return session.WaitFor<AssetActionsPage>();
        }

        [Fact]
        public void HomeTilesOpenTheVocationLandingPage()
        {
            // A saved selection skips the first-run page, so the app opens straight on the tabs.
            using (var session = new Session(selectionSaved: true))
            {
                session.WaitFor<HomePage>();
                // The landing page's buttons depend on the ratings, so the test waits until they
                // have loaded.
                session.RunUntil(() => RatingsAccess.AllRatings != null);
                // Two 160 wide tiles with the 10 spacing between them fit the 360 wide phone.
                Assert.All(Session.All<VocationTile>(session.Shown), tile => Assert.Equal(160, tile.Width));

                session.Tap("Construction");
                session.WaitFor<VocationLandingView>();
                // Construction has ratings and the extra program button, so it shows three
                // buttons.
                Assert.Equal(new[] { "Media", "Ratings", "Cynono Total Advantage™" }, Buttons(session));
                var blueBar = Session.All<SKCanvasView>(session.Shown).First();
                // The top-right corner is transparent while the bottom-right and top-left are
                // painted, so the bar's right edge slants.
                Assert.True(Alpha(blueBar, 1, 0) == 0 && Alpha(blueBar, 1, 1) > 0 && Alpha(blueBar, 0, 0) > 0);

                session.Back();
                session.Tap("Aftermarket");
                // Aftermarket offers the vehicle help button in place of Ratings.
                Assert.Equal(new[] { "Media", "Can't Find Your Vehicle?" }, Buttons(session));
                session.Tap("Can't Find Your Vehicle?");
                // Tapping it hands one address to the launcher and opens no page in the app.
                Assert.Equal(new[] { new Uri("https://www.cynono.example/aftermarket") }, Launcher.OpenedAddresses);

                session.Back();
                session.Tap("Mining");
                Assert.Equal(new[] { "Media", "Ratings" }, Buttons(session));
            }
        }

        [Fact]
        public void TheTileGridLaysOutItemsSetAfterItsSizeAtAnyWidth()
        {
            // The grid is built by hand, so the app is not started and no server is needed.
            using (new Session(withServer: false, start: false))
            {
                var grid = new GridViewControl { ItemWidth = 160, ItemHeight = 140, InterColumnSpacing = 10, StretchType = Enums.GridViewControlStretchType.StretchColumnSpacing };
                var container = grid.FindByName<Grid>("GridContainer");
                // The size is set before the items, so the items must be laid out from the width
                // already known.
                grid.Layout(new Rectangle(0, 0, 200, 600));
                grid.ItemTemplate = new DataTemplate(typeof(Label));
                grid.ItemsSource = new[] { "a", "b" };
                // One child per item.
                Assert.Equal(2, container.Children.Count);
                // One column: no gap to widen.
                Assert.Equal(10, container.ColumnSpacing);

                // Narrower than a tile: still one column.
                grid.Layout(new Rectangle(0, 0, 100, 600));
                // At this width both items still sit in column 0, each on its own row.
                Assert.Equal(new[] { 0, 1 }, container.Children.Select(Grid.GetRow));
            }
        }

        [Fact]
        public void MediaListsTheDownloadedDocumentsAndTheirActionsReachTheDevice()
        {
            // Without a saved selection the app opens the first-run page that FirstRun drives.
            using (var session = new Session())
            {
                session.FirstRun(0, "Construction");
                session.Tap("Construction");
                session.Tap("Media");
                // Sorted before comparing, so the order of the content types does not matter.
                Assert.IsType<ContentTypeSelectionView>(session.Shown);
                Assert.Equal(new[] { "Brochures", "Videos" }, Titles(session).OrderBy(t => t));
                // The download view stays hidden because Construction already has documents.
                Assert.False(Session.All<DownloadAssetsView>(session.Shown).Single().IsVisible);

                session.Tap("Brochures");
                // The list shows titles without the extension, while TapRow matches the display
                // name with it.
                Assert.Equal(new[] { "Construction Brochure", "Dump Truck Profile" }, Titles(session));
                session.TapRow("Dump Truck Profile.pdf");
                session.WaitFor<AssetActionsPage>();
                // The stored record supplies the path that each action must pass to the device.
                var file = Session.Stored().Single(f => f.DisplayName == "Dump Truck Profile.pdf");

                session.Tap("Open");
                // Each device action writes one line to the outbox, so the last line is the one
                // just sent.
                Assert.Equal("Open: " + file.Path, session.Outbox.Last());

                session.Tap("Favorite");
                // A new connection sees what the page saved.
                using (var db = new LocalDatabase())
                {
                    Assert.Equal(file.Id, db.GetAll<Favorite>().Single().MediaFileId);
                }
                // Favoriting flips the button to its removal form and back.
                Assert.Contains("Remove Favorite", Buttons(session));
                session.Tap("Remove Favorite");
                Assert.Contains("Favorite", Buttons(session));
                using (var db = new LocalDatabase())
                {
                    Assert.Empty(db.GetAll<Favorite>());
                }

                session.Tap("Email");
                Assert.StartsWith("Email to", session.Outbox.Last());
                Assert.EndsWith("Attachment: " + file.Path, session.Outbox.Last());
                session.Tap("Print");
                Assert.Equal($"Print: Dump Truck Profile.pdf\n{file.Path}", session.Outbox.Last());

                // Switching to iOS changes where a PDF row leads: the in-app viewer, not the
                // actions page.
                Session.Phone.RuntimePlatform = "iOS";
                session.Back();
                session.TapRow("Dump Truck Profile.pdf");
                Assert.IsType<iOSAssetViewerPage>(session.Shown);
                // The viewer loads the stored file by its local path.
                Assert.Equal(file.Path, ((UrlWebViewSource)Session.All<PDFViewer>(session.Shown).Single().Source).Url);
            }
        }

        [Fact]
        public void MediaOffersTheDownloadOfAVocationNotYetDownloaded()
        {
            using (var session = new Session())
            {
                // Only Construction is downloaded, so Energy has no documents yet.
                session.FirstRun(0, "Construction");
                session.Tap("Energy");
                session.Tap("Media");
                Assert.Equal(Strings.DownloadNewVocationTitle, session.Prompt());
                session.Answer(false);
                // Declining leaves Energy untracked and keeps the landing page shown.
                Assert.False(Vocation.Energy.IsTracked());
                Assert.IsType<VocationLandingView>(session.Shown);

                session.Tap("Media");
                // Answered on the phone directly, not through Session.Answer, which would run the
                // app until idle and could pass the loading screen before the test sees it.
                Session.Phone.Answer(true);
                session.RunUntil(() => session.Shown is LoadingScreenPage);
                Assert.True(Vocation.Energy.IsTracked());
                session.WaitFor<HomePage>();
                // The downloaded record's file must exist on disk, not just its database row.
                Assert.Contains(Session.Stored(), f => f.DisplayName == "Energy Brochure.pdf" && File.Exists(f.Path));
            }
        }

        [Fact]
        public void OpeningAMissingDocumentDownloadsTheMissingDocumentsAgain()
        {
            using (var session = new Session())
            {
                session.FirstRun(0, "Construction");
                var count = Session.Stored().Count;
                // Both Dump Truck documents lose their files while their records stay.
                var gone = Session.Stored().Where(f => f.DisplayName.StartsWith("Dump Truck")).ToList();
                gone.ForEach(f => File.Delete(f.Path));
                // The actions page still opens for a document whose file is missing.
                OpenDocument(session, "Construction", "Brochures", "Dump Truck Profile.pdf");

                session.Tap("Open");
                Assert.Equal(Strings.DocumentMissingTitle, session.Prompt());
                session.Answer(false);
                Assert.IsType<AssetActionsPage>(session.Shown);
                // Declining changes no record: none has its saved timestamp cleared to the
                // minimum.
                Assert.All(Session.Stored(), f => Assert.NotEqual(DateTime.MinValue, f.LastSavedTimeStamp));

                session.Tap("Open");
                session.Answer(true);
                session.WaitFor<HomePage>();
                Assert.All(gone, f => Assert.True(File.Exists(f.Path), f.Path));
                // The count stays the same, so the download refills the records it had instead of
                // adding copies.
                Assert.Equal(count, Session.Stored().Count);
            }
        }

        [Fact]
        public void FeaturesTabListsTheFeaturesDocumentsOrOffersTheDownload()
        {
            using (var session = new Session(selectionSaved: true))
            {
                var tabs = (TabbedPage)session.App.MainPage;
                // The third tab is Features; with nothing downloaded, selecting it asks to
                // download.
                tabs.CurrentPage = tabs.Children[2];
                Assert.Equal(Strings.MissingDocumentsTitle, session.Prompt());
                Session.Phone.Answer(true);
                session.RunUntil(() => session.Shown is LoadingScreenPage);
                session.WaitFor<HomePage>();

                // The main page is read again after the download instead of reusing the earlier
                // reference.
                tabs = (TabbedPage)session.App.MainPage;
                tabs.CurrentPage = tabs.Children[2];
                session.WaitFor<FeaturesSelectionPage>();
                // Once documents exist, the tab opens with no prompt pending.
                Assert.Null(Session.Phone.Pending);
                Assert.Equal(new[] { "Transmission Features" }, Titles(session));
                session.TapRow("Transmission Features.pdf");
                session.WaitFor<AssetActionsPage>();
            }
        }

        [Fact]
        public void AnEmptyDownloadedVocationShowsTheDownloadViewWhoseButtonOffersTheDownload()
        {
            using (var session = new Session())
            {
                // Mining is chosen but the sample content gives it no documents.
                session.FirstRun(0, "Construction", "Mining");
                session.Tap("Mining");
                session.Tap("Media");
                var view = Session.All<DownloadAssetsView>(session.Shown).Single();
                // An empty downloaded vocation shows the download view in place of the list.
                Assert.True(view.IsVisible);
                var button = Session.All<AngleButton>(view).Single();
                var shape = Session.All<SKCanvasView>(button).Single();
                // The top-right and bottom-left corners are transparent and the center is painted,
                // so the button is drawn as a slanted shape.
                Assert.True(Alpha(shape, 1, 0) == 0 && Alpha(shape, 0, 1) == 0 && Alpha(shape, 0.5, 0.5) > 0);

                ((TapGestureRecognizer)button.GestureRecognizers[0]).SendTapped(button);
                Assert.Equal(Strings.DownloadNewVocationTitle, session.Prompt());
                session.Answer(false);
            }
        }

        [Fact]
        public void AssetActionsFollowTheDeviceAndVideosOpenTheActionsEvenOnIOS()
        {
            using (var session = new Session())
            {
                session.FirstRun(0, "Construction");
                Session.Phone.RuntimePlatform = "iOS";
                // Both flags are turned off before the actions page is built, so its buttons must
                // follow them.
                Session.Phone.DeviceServices.EmailEnabled = Session.Phone.DeviceServices.PrintingEnabled = false;
                OpenDocument(session, "Construction", "Videos", "Construction Overview.mp4");
                // Email and Print are gone, and the video opens the actions page on iOS instead of
                // a viewer.
                Assert.Equal(new[] { "Open", "Favorite" }, Buttons(session));
            }
        }
    }
}
