/*
 * End-to-end tests drive the app through a Session: they start it, switch tabs of the main
 * TabbedPage, tap buttons and rows, and answer prompts. They then check four things: the list
 * rows, the Favorite records in LocalDatabase, the session's Outbox of sent messages and the
 * addresses Launcher opened. Favorites are seeded either before the app starts or while it runs,
 * and are read back sorted so checks don't depend on storage order. Many expectations depend on
 * order. Favorite vocations list with the newest favorite first, and the app share menu offers
 * Email, Text and Print in that order.
 */
using System;
using System.Linq;
using MarketingMobileApp.Controls;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Helpers;
using MarketingMobileApp.Models;
using MarketingMobileApp.Resources;
using MarketingMobileApp.ViewModels;
using MarketingMobileApp.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static MarketingMobileApp.Sharing.CynonoBrandingTextGenerator;

namespace MarketingMobileApp.Tests
{
    public class FavoritesTests
    {
        /// <summary>
        /// The three Outbox entries expected when the app is shared by email, text message and
        /// print, in that order. They are built from the same branding text generator the app uses,
        /// so the wording is not repeated here. The sharing loops tap Email, Text and Print in this
        /// same order, and index 1, the text message, is checked on its own once modals are
        /// disabled.
        /// </summary>
        private static readonly string[] AppShared =
        {
            $"Email to (chosen by the user): {GetShareAppMessageTitle()}\n{GetShareAppMessageBody()}\n{GetShareAppMessageBodyHtml()}",
            $"Text message: {GetShareAppMessageBody()}",
            $"Print: {GetShareAppMessageTitle()}\n{GetShareAppMessageBodyHtml()}",
        };

        /// <summary>
        /// Opens its own LocalDatabase and saves each favorite in turn. Called before Start, the
        /// records are in place when the app first loads. With no arguments nothing is saved.
        /// </summary>
        private static void Save(params Favorite[] favorites)
        {
            using (var db = new LocalDatabase())
            {
                favorites.ToList().ForEach(db.Save);
            }
        }

        /// <summary>
        /// DisplayName and RatingModel are both the model, and the timestamp is minutesAgo minutes
        /// before now in UTC, so a larger value means an older favorite. For example 30 and 20 give
        /// 4700 ORS (20) as the newer of two Mining ratings. The language defaults to "en".
        /// </summary>
        private static Favorite Rating(string vocation, string model, string vehicle, int minutesAgo, string language = "en") =>
            new Favorite { Vocation = vocation, ContentType = "Rating", DisplayName = model, RatingModel = model, RatingVehicle = vehicle, AddedTimeStamp = DateTime.UtcNow.AddMinutes(-minutesAgo), Language = language };

        /// <summary>
        /// The display names are sorted so assertions compare sets of favorites regardless of
        /// insertion order, e.g. "3000 RDS" always comes before "9900 XYZ".
        /// </summary>
        private static string[] Favorites()
        {
            using (var db = new LocalDatabase())
            {
                return db.GetAll<Favorite>().Select(f => f.DisplayName).OrderBy(n => n).ToArray();
            }
        }

        /// <summary>
        /// The cast throws if the main page is not a TabbedPage.
        /// </summary>
        private static TabbedPage Tabs(Session session) => (TabbedPage)session.App.MainPage;

        /// <summary>
        /// Tabs are picked by index, and these tests use 0 for Home, 1 for Favorites and 3 for
        /// Contact. The wait returns the page of type T that is then shown.
        /// </summary>
        private static T ShowTab<T>(Session session, int index) where T : Page
        {
            Tabs(session).CurrentPage = Tabs(session).Children[index];
            return session.WaitFor<T>();
        }

        /// <summary>The buttons of the share menu on show.</summary>
        private static Button[] Menu(Session session) => Session.All<ModalShareControl>(session.Shown).SelectMany(Session.All<Button>).ToArray();

        /// <summary>Taps a button of the share menu (the Contact page has its own Email button).</summary>
        private static void TapShare(Session session, string text)
        {
            ((IButtonController)Menu(session).First(b => b.Text == text)).SendClicked();
            // The click is sent straight to the button controller, so Run follows to let the
            // session handle what the click started before anything is asserted.
            session.Run();
        }

        /// <summary>What the list's rows show: icon and title.</summary>
        private static string[] Shown(Session session) =>
            Session.All<ListView>(session.Shown).First().TemplatedItems.Select(cell => (cell as ViewCell)?.View as ListItem).Select(item => $"{item?.Icon} {item?.Title}").ToArray();

        /// <summary>
        /// The session is built with start false so the seeded favorites are already stored when
        /// the app starts. The method then waits until RatingsAccess has loaded all ratings, which
        /// the rating favorites are looked up against.
        /// </summary>
        private static Session StartWithFavorites(params Favorite[] favorites)
        {
            var session = new Session(selectionSaved: true, start: false);
            Save(favorites);
            session.Start();
            session.RunUntil(() => RatingsAccess.AllRatings != null);
            return session;
        }

        /// <summary>
        /// A brochure is favorited through the UI and a Mining rating straight through the
        /// database. The tab then lists both vocations with their icons, and each entry opens its
        /// document or rating. The rating page's share menu removes the rating favorite and adds it
        /// back.
        /// </summary>
        [Fact]
        public void FavoritesTabListsVocationsAndOpensTheirDocumentsAndRatings()
        {
            using (var session = new Session())
            {
                session.FirstRun(0, "Construction");
                ShowTab<FavoritesVocationSelectionPage>(session, 1);
                // Before any favorite exists the Favorites tab has no rows.
                Assert.Empty(session.Rows());

                ShowTab<HomePage>(session, 0);
                session.Tap("Construction");
                session.Tap("Media");
                session.Tap("Brochures");
                session.TapRow("Construction Brochure.pdf");
                session.WaitFor<AssetActionsPage>();
                session.Tap("Favorite");
                Save(Rating("Mining", "4700 ORS", "Haul Truck", 0));

                ShowTab<FavoritesVocationSelectionPage>(session, 1);
                // Mining comes first because its favorite was saved after the brochure, so it is
                // the newest.
                Assert.Equal(new[] { "mining.png Mining", "construction.png Construction" }, Shown(session));

                session.TapRow("Construction");
                session.WaitFor<FavoritesSelectionPage>();
                // The shown title lacks the ".pdf" extension, while the row is then tapped by the
                // file's display name.
                Assert.Equal(new[] { "brochure.png Construction Brochure" }, Shown(session));
                session.TapRow("Construction Brochure.pdf");
                var document = session.WaitFor<AssetActionsPage>();
                Assert.Equal("Construction Brochure.pdf", ((AssetViewingViewModel)document.BindingContext).AssetMediaFile.DisplayName);
                // The document page sees that this file is a favorite, so its button offers
                // removal.
                Assert.Contains(Session.All<ImageTextButton>(document), d => d.Text == "Remove Favorite");

                // The first Back leaves the document page and the second leaves the favorites list
                // for the vocation list.
                session.Back();
                session.Back();
                session.WaitFor<FavoritesVocationSelectionPage>();
                session.TapRow("Mining");
                session.WaitFor<FavoritesSelectionPage>();
                Assert.Equal(new[] { "rating.png 4700 ORS" }, Shown(session));
                session.TapRow("4700 ORS");
                Assert.Contains(Session.All<Label>(session.WaitFor<RatingPage>()), l => l.Text == "4700 ORS");

                // The rating page's share menu knows the favourite, and a favourite it makes is listed again.
                session.TapImageButton("RightNavButton");
                // Removing the rating leaves only the brochure in the database.
                TapShare(session, "Remove Favorite");
                Assert.Equal(new[] { "Construction Brochure.pdf" }, Favorites());
                session.TapImageButton("RightNavButton");
                TapShare(session, "Favorite");
                session.TapImageButton("BackButton");
                session.Back();
                // Favoriting the rating again gives it the newest timestamp, so Mining is back at
                // the top.
                Assert.Equal(new[] { "Mining", "Construction" }, session.Rows());
            }
        }

        /// <summary>
        /// The seeded favorite 9900 XYZ matches no loaded rating, so tapping it shows the
        /// missing-rating prompt. Answering No keeps the favorite and Yes deletes it. Once Mining
        /// has no favorites left, the vocation disappears from the tab.
        /// </summary>
        [Fact]
        public void AFavoriteWhoseRatingIsGoneOffersDeletionAndTheTabShowsWhatIsLeft()
        {
            using (var session = StartWithFavorites(Rating("Mining", "9900 XYZ", "Haul Truck", 1), Rating("Refuse", "3000 RDS", "Packer", 2)))
            {
                ShowTab<FavoritesVocationSelectionPage>(session, 1);
                // Mining is above Refuse because its favorite is 1 minute old against 2.
                Assert.Equal(new[] { "Mining", "Refuse" }, session.Rows());
                session.TapRow("Mining");
                session.WaitFor<FavoritesSelectionPage>();

                session.TapRow("9900 XYZ");
                Assert.Equal(Strings.MissingRatingTitle, session.Prompt());
                session.Answer(false);
                Assert.Equal(new[] { "3000 RDS", "9900 XYZ" }, Favorites());

                session.TapRow("9900 XYZ");
                session.Answer(true);
                Assert.Equal(new[] { "3000 RDS" }, Favorites());

                session.Back();
                session.WaitFor<FavoritesVocationSelectionPage>();
                Assert.Equal(new[] { "Refuse" }, session.Rows());
            }
        }

        /// <summary>
        /// The Energy favorite is stored in "pt", so it is hidden while the content language is
        /// English. Construction (10 minutes old) is listed above Mining, whose newest favorite is
        /// 20 minutes old. The picker's second entry switches the language to "pt", leaving only
        /// Energy.
        /// </summary>
        [Fact]
        public void FavoritesFollowTheContentLanguageAndTheNewestFavorite()
        {
            using (var session = StartWithFavorites(
                Rating("Mining", "3500 ORS", "Haul Truck", 30),
                Rating("Mining", "4700 ORS", "Haul Truck", 20),
                Rating("Construction", "3500 RDS", "Dump Truck", 10),
                Rating("Energy", "4700 OFS", "Frac Pump", 5, "pt")))
            {
                var page = ShowTab<FavoritesVocationSelectionPage>(session, 1);
                Assert.Equal(new[] { "Construction", "Mining" }, session.Rows());

                // The picker index is set directly, so Run follows to let the language change take
                // effect before the checks.
                Session.All<BorderlessPicker>(page).First().SelectedIndex = 1;
                session.Run();
                Assert.Equal("pt", Settings.Language);
                Assert.Equal(new[] { "Energy" }, session.Rows());

                Session.All<BorderlessPicker>(page).First().SelectedIndex = 0;
                session.Run();
                session.TapRow("Mining");
                session.WaitFor<FavoritesSelectionPage>();
                // Inside Mining the favorites are also newest first: 4700 ORS (20 minutes) before
                // 3500 ORS (30 minutes).
                Assert.Equal(new[] { "4700 ORS", "3500 ORS" }, session.Rows());
            }
        }

        /// <summary>
        /// The Contact tab's Email sends one message to the support address. The two link buttons
        /// open the addresses SalesAndServiceLocator builds for "Browse" and "Contact", in that
        /// order. Each share offers all three channels and closes its menu afterwards. With email
        /// and texting switched off, Email raises an alert and sharing offers Print only.
        /// </summary>
        [Fact]
        public void ContactTabEmailsSupportOpensTheSiteAndSharesTheApp()
        {
            using (var session = new Session(selectionSaved: true))
            {
                ShowTab<ContactUsPage>(session, 3);
                session.Tap("Email");
                // TrimEnd drops any trailing newlines of the Outbox entry, so only subject and
                // recipient are compared.
                Assert.Equal($"Email to {Strings.PublicSupportEmail}: {Strings.ContactUsEmailSubject}", session.Outbox.Single().TrimEnd('\n'));

                session.Tap("Browse Website");
                session.Tap("Locate Sales + Services");
                Assert.Equal(new[] { new SalesAndServiceLocator("Browse").Url, new SalesAndServiceLocator("Contact").Url }, Launcher.OpenedAddresses.Select(a => a.OriginalString));

                session.Outbox.Clear();
                foreach (var share in new[] { "Email", "Text", "Print" })
                {
                    session.Tap("Share This App");
                    Assert.Equal(new[] { "Email", "Text", "Print" }, Menu(session).Select(b => b.Text));
                    TapShare(session, share);
                    Assert.Empty(Menu(session));
                }
                Assert.Equal(AppShared, session.Outbox);

                session.Outbox.Clear();
                // The chained assignment turns off email and text messaging together.
                Session.Phone.DeviceServices.EmailEnabled = Session.Phone.DeviceServices.TextMessagingEnabled = false;
                session.Tap("Email");
                Assert.Equal(Strings.EmailMissingAlertTitle, session.Prompt());
                session.Answer(false);
                session.Tap("Share This App");
                // Sending nothing confirms that answering No to the alert composes no message.
                Assert.Equal(new[] { "Print" }, Menu(session).Select(b => b.Text));
                Assert.Empty(session.Outbox);
            }
        }

        /// <summary>
        /// The Home page's right navigation button shares the app through the modal menu, once for
        /// each channel. With DisableModals set, the same button shows an action sheet titled
        /// "Share" instead. Cancel sends nothing, while "Text" sends only the text message entry
        /// and no modal menu appears.
        /// </summary>
        [Fact]
        public void HomeShareButtonSharesTheAppByModalOrActionSheet()
        {
            using (var session = new Session(selectionSaved: true))
            {
                session.WaitFor<HomePage>();
                foreach (var share in new[] { "Email", "Text", "Print" })
                {
                    session.TapImageButton("RightNavButton");
                    TapShare(session, share);
                    Assert.Empty(Menu(session));
                }
                Assert.Equal(AppShared, session.Outbox);

                session.Outbox.Clear();
                DeviceExtensions.DisableModals = true;
                session.TapImageButton("RightNavButton");
                Assert.Equal("Share", session.Prompt());
                session.Answer(Strings.Cancel);
                Assert.Empty(session.Outbox);
                session.TapImageButton("RightNavButton");
                session.Answer("Text");
                Assert.Equal(new[] { AppShared[1] }, session.Outbox);
                Assert.Empty(Menu(session));
            }
        }

        /// <summary>
        /// A Portuguese brochure is saved after first run. In English, Media offers Brochures and
        /// Videos. Switching the picker to "pt" shows the PT label and only Brochures, because that
        /// is the only Portuguese content. The back buttons step back through the same pages, and
        /// the Contact tab's right button returns Home without resetting the language.
        /// </summary>
        [Fact]
        public void NavigationBarGoesBackGoesHomeAndReloadsInTheChosenLanguage()
        {
            using (var session = new Session())
            {
                session.FirstRun(0, "Construction");
                using (var db = new LocalDatabase())
                {
                    db.Save(new MediaFile { VocationName = "Construction", ContentType = "Brochures", DisplayName = "Folheto Construção.pdf", Language = "pt" });
                }
                session.Tap("Construction");
                session.Tap("Media");
                var contentTypes = session.WaitFor<ContentTypeSelectionView>();
                // Only the set of content types is checked, so the rows are sorted before
                // comparing.
                Assert.Equal(new[] { "Brochures", "Videos" }, session.Rows().OrderBy(r => r));

                Session.All<BorderlessPicker>(contentTypes).First().SelectedIndex = 1;
                session.Run();
                Assert.Equal("pt", Settings.Language);
                Assert.Contains(Session.All<Label>(contentTypes), l => l.Text == "PT");
                Assert.Equal(new[] { "Brochures" }, session.Rows());
                session.Tap("Brochures");
                Assert.Equal(new[] { "Folheto Construção.pdf" }, session.Rows());

                session.TapImageButton("BackButton");
                // Assert.Same shows that going back returns to the very page instance shown
                // before, not a rebuilt one.
                Assert.Same(contentTypes, session.Shown);
                session.TapImageButton("BackButton");
                session.WaitFor<VocationLandingView>();

                ShowTab<ContactUsPage>(session, 3);
                session.TapImageButton("RightNavButton");
                session.WaitFor<HomePage>();
                // After going Home the current tab's navigation stack holds only its root page.
                Assert.Single(Tabs(session).CurrentPage.Navigation.NavigationStack);
                Assert.Equal("pt", Settings.Language);
            }
        }
    }
}
