/*
 * Tests of the ratings wizard, which leads from a vocation's landing page through vehicle, torque
 * range, weight range and transmission model to a RatingPage. Some vocations skip or redirect
 * steps, and the later tests build the selection view models directly to check how ratings are
 * filtered into ranges. Each helper builds on the one before it: the ratings are loaded, then a
 * vocation is opened from Home, then Ratings is tapped. Expected rows, models and values come from
 * the rating data the session loads, and the favorite, email and print results are read from the
 * database and the session's Outbox.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Models;
using MarketingMobileApp.Resources;
using MarketingMobileApp.Sharing;
using MarketingMobileApp.ViewModels;
using MarketingMobileApp.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace MarketingMobileApp.Tests
{
    public class RatingsTests
    {
        /// <summary>
        /// Reuses the given session or starts one with a saved selection. It then waits until
        /// RatingsAccess.AllRatings is set, because the wizard and the view models read from it.
        /// </summary>
        private static Session Loaded(Session session = null)
        {
            session = session ?? new Session(selectionSaved: true);
            session.RunUntil(() => RatingsAccess.AllRatings != null);
            return session;
        }

        /// <summary>
        /// Taps the vocation by name on Home and waits for its landing page. An existing session
        /// can be passed back in, as the calculations test does after a download.
        /// </summary>
        private static Session Landing(string vocation, Session session = null)
        {
            session = Loaded(session);
            session.WaitFor<HomePage>();
            session.Tap(vocation);
            session.WaitFor<VocationLandingView>();
            return session;
        }

        /// <summary>
        /// Starts at the vehicle step of the vocation's ratings wizard.
        /// </summary>
        private static Session Wizard(string vocation)
        {
            var session = Landing(vocation);
            session.Tap("Ratings");
            session.WaitFor<RatingSpecificationTemplatePage>();
            return session;
        }

        /// <summary>
        /// The step title is the label whose grandparent is a ListView, e.g. "Vehicle Weight Range"
        /// or "Transmission Model".
        /// </summary>
        private static string Title(Session session) => session.Find<Label>(l => l.Parent?.Parent is ListView).Text;

        /// <summary>
        /// Waits for the rating page and reads its named header label, which holds the model.
        /// </summary>
        private static string Header(Session session) => session.WaitFor<RatingPage>().FindByName<Label>("HeaderLabelXaml").Text;

        private static int Favorites()
        {
            using (var db = new LocalDatabase())
            {
                return db.GetAll<Favorite>().Count();
            }
        }

        /// <summary>
        /// Dump Truck, the top torque range and the 60,001 - 80,000 lbs weight lead to two models,
        /// and 4700 RDS opens its rating. The rating page's list holds Option items whose title and
        /// value make each row. A rating without a GCW still shows the row, with nothing after the
        /// colon.
        /// </summary>
        [Fact]
        public void WizardLeadsFromVehicleThroughTheRangesToTheRating()
        {
            using (var session = Wizard("Construction"))
            {
                Assert.Equal(new[] { "Dump Truck", "Mixer", "Tractor" }, session.Rows());
                session.TapRow("Dump Truck");
                Assert.Equal(new[] { "Up to 660 lb-ft", "661 - 1,250 lb-ft", "1,251 - 1,650 lb-ft" }, session.Rows());
                session.TapRow("1,251 - 1,650 lb-ft");
                Assert.Equal("Vehicle Weight Range", Title(session));
                session.TapRow("60,001 - 80,000 lbs");
                Assert.Equal("Transmission Model", Title(session));
                Assert.Equal(new[] { "4500 RDS", "4700 RDS" }, session.Rows());
                session.TapRow("4700 RDS");

                Assert.Equal("4700 RDS", Header(session));
                var rows = session.Find<ListView>(l => true).ItemsSource.Cast<Option>().Select(o => o.DisplayTitle + ": " + o.DisplayName);
                Assert.Equal(new[] { "Vocation: Construction", "Vehicle: Dump Truck", "GVW: 80,000 lbs", "GCW: ", "Max Input Torque: 1,650 lb-ft", "Max Input Torque (SEM): 1,550 lb-ft" }, rows);
            }
        }

        /// <summary>
        /// With AllRatings cleared, tapping Ratings shows the missing-ratings alert. After the list
        /// is restored, Mixer leads straight to its rating, since the header shows 4500 RDS without
        /// a range being picked.
        /// </summary>
        [Fact]
        public void WithoutRatingsAnAlertAndASingleMatchOpensTheRatingAtOnce()
        {
            using (var session = Landing("Construction"))
            {
                var ratings = RatingsAccess.AllRatings;
                RatingsAccess.AllRatings = null;
                session.Tap("Ratings");
                Assert.Equal(Strings.MissingRatingsAlertTitle, session.Prompt());
                session.Answer(false);

                RatingsAccess.AllRatings = ratings;
                session.Tap("Ratings");
                session.WaitFor<RatingSpecificationTemplatePage>();
                session.TapRow("Mixer");
                Assert.Equal("4500 RDS", Header(session));
            }
        }

        /// <summary>
        /// In City Bus, Transit Bus goes first to a page asking for GVW above or below 33,000 lbs.
        /// The answer decides which torque ranges follow: 661 - 1,650 lb-ft above and up to 1,250
        /// lb-ft below. The lower path ends with the models B220 and B300.
        /// </summary>
        [Fact]
        public void TheRedirectAnswersLeadToCityBusAboveOrSchoolBusBelow33k()
        {
            using (var session = Wizard("City Bus"))
            {
                session.TapRow("Transit Bus");
                session.WaitFor<RedirectorPage>();
                Assert.Equal(new[] { "Greater than 33,000 lbs GVW", "Less than 33,000 lbs GVW" }, session.Rows());
                session.TapRow("Greater than 33,000 lbs GVW");
                session.WaitFor<RatingSpecificationTemplatePage>();
                Assert.Equal(new[] { "661 - 1,250 lb-ft", "1,251 - 1,650 lb-ft" }, session.Rows());

                // The back button press on the main page leaves the wizard step the way a device
                // back button would.
                session.App.MainPage.SendBackButtonPressed();
                session.WaitFor<RedirectorPage>();
                session.TapRow("Less than 33,000 lbs GVW");
                session.WaitFor<RatingSpecificationTemplatePage>();
                Assert.Equal(new[] { "Up to 660 lb-ft", "661 - 1,250 lb-ft" }, session.Rows());
                session.TapRow("Up to 660 lb-ft");
                session.TapRow("26,001 - 33,000 lbs");
                Assert.Equal(new[] { "B220", "B300" }, session.Rows());
            }
        }

        /// <summary>
        /// For the Energy Frac Pump the torque range leads straight to the transmission models,
        /// with no weight step. Going back and choosing the lower range opens 4500 OFS at once.
        /// </summary>
        [Fact]
        public void EnergyGoesFromTheTorqueRangeToTheTransmissionModels()
        {
            using (var session = Wizard("Energy"))
            {
                session.TapRow("Frac Pump");
                Assert.Equal(new[] { "Up to 1,250 lb-ft", "1,251 - 2,050 lb-ft" }, session.Rows());
                session.TapRow("1,251 - 2,050 lb-ft");
                Assert.Equal("Transmission Model", Title(session));
                Assert.Equal(new[] { "4700 OFS", "4800 OFS" }, session.Rows());

                session.App.MainPage.SendBackButtonPressed();
                session.WaitFor<RatingSpecificationTemplatePage>();
                session.TapRow("Up to 1,250 lb-ft");
                Assert.Equal("4500 OFS", Header(session));
            }
        }

        /// <summary>
        /// The first tap, with email available, composes a request naming the vocation. The second
        /// tap, with email off, shows a toast instead, and both land in the Outbox in that order.
        /// </summary>
        [Fact]
        public void CantFindYourVehicleSendsAnEmailOrAToast()
        {
            using (var session = Wizard("Mining"))
            {
                session.Tap("Can't find your Vehicle?");
                Session.Phone.DeviceServices.EmailEnabled = false;
                session.Tap("Can't find your Vehicle?");
                Assert.Equal(new[] { "Email to contact@vendor.example: Rating Request\nI could not find my vehicle in the Mining ratings.\n", "Toast: No email account setup on this device." }, session.Outbox);
            }
        }

        /// <summary>
        /// Two clicks on the same Favorite button leave one stored favorite, and the reopened menu
        /// then offers Remove Favorite, Email and Print. Removing brings the count back to zero.
        /// </summary>
        [Fact]
        public void RatingPageShareFavoritesEmailsAndPrintsTheRating()
        {
            using (var session = Wizard("Construction"))
            {
                session.TapRow("Mixer");
                session.WaitFor<RatingPage>();
                session.TapImageButton("RightNavButton");
                // Both clicks go straight to the button controller, without reopening the menu,
                // and Run follows them.
                var favorite = (IButtonController)session.Find<Button>(b => b.Text == "Favorite");
                favorite.SendClicked();
                favorite.SendClicked();
                session.Run();
                Assert.Equal(1, Favorites());
                session.TapImageButton("RightNavButton");
                Assert.Equal(new[] { "Remove Favorite", "Email", "Print" }, Session.All<Button>(session.Shown).Select(b => b.Text));
                session.Tap("Remove Favorite");
                Assert.Equal(0, Favorites());

                session.TapImageButton("RightNavButton");
                session.Tap("Email");
                session.TapImageButton("RightNavButton");
                session.Tap("Print");
                // Each rating line is followed by the {0} placeholder. It is filled with "\n" for
                // the email body and "<br/>" for the HTML, so one template checks both. The email
                // entry carries the subject, the plain text and the HTML. The print entry carries
                // the model and the HTML.
                var text = "4500 RDS{0}Vocation: Construction{0}Vehicle: Mixer{0}GVW: 66,000 lbs{0}GCW: {0}Max Input Torque: 1,650 lb-ft{0}Max Input Torque (SEM): {0}Max Ground Speed: 65 mph{0}"
                    + CynonoBrandingTextGenerator.GetRatingsDisclaimer() + "{0}";
                var html = "<html><body>" + string.Format(text, "<br/>") + "</body></html>";
                Assert.Equal(new[] { "Email to (chosen by the user): Cynono Transmission Rating: 4500 RDS\n" + string.Format(text, "\n") + "\n" + html, "Print: 4500 RDS\n" + html }, session.Outbox);
            }
        }

        /// <summary>
        /// Tapping the calculations entry first offers to download the vocation. After Yes, the
        /// test waits until Settings records the download, and the same entry then opens a wizard
        /// with only Dump Truck and Mixer. The questions button opens one web address and sends
        /// nothing, and Dump Truck opens its savings PDF.
        /// </summary>
        [Fact]
        public void CalculationsOfferTheDownloadThenOpenTheVehiclesDocument()
        {
            using (var session = Landing("Construction"))
            {
                session.Tap("Cynono Total Advantage™");
                Assert.Equal(Strings.DownloadNewVocationTitle, session.Prompt());
                session.Answer(true);
                session.RunUntil(() => Settings.GetHasVocationBeenDownloaded(Vocation.Construction));
                Landing("Construction", session).Tap("Cynono Total Advantage™");
                session.WaitFor<RatingSpecificationTemplatePage>();
                Assert.Equal(new[] { "Dump Truck", "Mixer" }, session.Rows());
                session.Tap(Strings.ATAQuestions);
                Assert.Equal(new[] { new Uri("https://www.cynono.example/ratings") }, Launcher.OpenedAddresses);
                Assert.Empty(session.Outbox);
                session.TapRow("Dump Truck");
                var document = ((AssetViewingViewModel)session.WaitFor<AssetActionsPage>().BindingContext).AssetMediaFile;
                Assert.Equal("Dump Truck Savings.pdf", document.DisplayName);

                // No Mixer document: Yes downloads again what the device lacks.
                File.Delete(document.Path);
                session.App.MainPage.SendBackButtonPressed();
                session.WaitFor<RatingSpecificationTemplatePage>();
                session.TapRow("Mixer");
                Assert.Equal(Strings.DocumentMissingTitle, session.Prompt());
                session.Answer(true);
                // The wait is on the Dump Truck file deleted above, which the Yes answer downloads
                // again.
                session.RunUntil(() => File.Exists(document.Path));
            }
        }

        /// <summary>
        /// LoadOptions runs first so the display names come from freshly loaded options.
        /// </summary>
        private static List<string> Rows(RatingsSelectionBaseViewModel viewModel)
        {
            viewModel.LoadOptions();
            return viewModel.Options.Select(o => o.DisplayName).ToList();
        }

        /// <summary>
        /// Takes the range or other item behind the first row with that text. First throws if no
        /// row matches, and the cast throws if the item is of another type.
        /// </summary>
        private static T Item<T>(RatingsSelectionBaseViewModel viewModel, string text) =>
            (T)viewModel.Options.First(o => o.DisplayName == text).RatingsSpecificationItem;

        /// <summary>
        /// Checks the weight ranges offered under Construction's lowest torque range, and which
        /// models each range yields, including a GCW-only rating added to the list. In Mining the
        /// heavy 3500 ORS keeps only its own range.
        /// </summary>
        [Fact]
        public void ThreeKRatingsWidenToLighterWeightRangesExceptInMining()
        {
            using (Loaded())
            {
                var truck = new Vehicle { DisplayName = "Dump Truck" };
                var construction = Vocation.Construction;
                var torque = new TorqueSelectionViewModel(construction, truck);
                Rows(torque);
                var low = Item<TorqueRatingRange>(torque, "Up to 660 lb-ft");
                // 3500 RDS (1,250 lb-ft, 60,000 lbs) widens to 26,001 lbs.
                var weight = new VehicleWeightSelectionViewModel(construction, truck, low);
                Assert.Equal(new[] { "Up to 26,000 lbs", "26,001 - 33,000 lbs", "33,001 - 60,000 lbs" }, Rows(weight));
                Assert.Equal(new[] { "3000 RDS" }, Rows(new TransmissionModelSelectionViewModel(construction, truck, low, Item<VehicleWeightRatingRange>(weight, "Up to 26,000 lbs"))));
                Assert.Equal(new[] { "3500 RDS" }, Rows(new TransmissionModelSelectionViewModel(construction, truck, low, Item<VehicleWeightRatingRange>(weight, "26,001 - 33,000 lbs"))));
                // Passing true as the second argument leaves 3500 RDS with a single weight range.
                Assert.Single(VehicleWeightRatingRange.GetVehicleWeightRatingRanges(RatingsAccess.FindMatchingRating("Construction", "3500 RDS", "Dump Truck"), true));
                // A 3K rating with a GCW alone is weighed by its GCW.
                RatingsAccess.GetRatingsForVocation("Construction").Add(new Rating { Vocation = new Option { DisplayName = "Construction" }, Vehicle = truck, Model = new VehicleModel { DisplayName = "3200 RDS" }, GCW = new Option { DisplayName = "30,000 lbs" }, MaxInputTorque = new Option { DisplayName = "600 lb-ft" } });
                // The added 3200 RDS, with a GCW of 30,000 lbs, falls in the 26,001 - 33,000 lbs
                // range next to 3500 RDS.
                Assert.Equal(new[] { "3200 RDS", "3500 RDS" }, Rows(new TransmissionModelSelectionViewModel(construction, truck, low, Item<VehicleWeightRatingRange>(weight, "26,001 - 33,000 lbs"))));
                Assert.True((TorqueRatingRange)null == null);

                var haul = new Vehicle { DisplayName = "Haul Truck" };
                torque = new TorqueSelectionViewModel(Vocation.Mining, haul);
                Assert.Equal(new[] { "Up to 1,650 lb-ft", "Over 1,650 lb-ft" }, Rows(torque));
                // 3500 ORS (160,000 lbs) gets only its own Mining range.
                Assert.Equal(new[] { "Over 150,000 lbs" }, Rows(new VehicleWeightSelectionViewModel(Vocation.Mining, haul, Item<TorqueRatingRange>(torque, "Up to 1,650 lb-ft"))));
            }
        }

        [Fact]
        public void GvwClassificationSplitsAt33kAndBelowIsSchoolBusOnly()
        {
            using (Loaded())
            {
                // Builds a strict-GVW vehicle view model with only the above or only the below
                // flag set, loads it, and names each matching rating by vehicle and model.
                List<string> Matching(Vocation vocation, bool above)
                {
                    var vehicles = new VehicleSelectionViewModel(vocation) { IsGvwStrict = true, Above33kClassification = above, Below33kClassification = !above };
                    vehicles.LoadOptions();
                    return vehicles.MatchingRatings.Select(r => r.Vehicle.DisplayName + " " + r.Model.DisplayName).ToList();
                }
                // 3000 RDS (26,000 lbs) is out; the Tractor counts by its GCW.
                Assert.Equal(new[] { "Dump Truck 3500 RDS", "Dump Truck 4500 RDS", "Dump Truck 4700 RDS", "Mixer 4500 RDS", "Tractor 4700 RDS" }, Matching(Vocation.Construction, true));
                // 33,000 lbs is below; below is School Bus only.
                Assert.Equal(new[] { "Transit Bus B300", "Transit Bus B220", "Type C 3000 PTS" }, Matching(Vocation.SchoolBus, false));
                // School Bus has no rating above 33,000 lbs.
                Assert.Empty(Matching(Vocation.SchoolBus, true));
                // City Bus has none below, since only School Bus is classified there.
                Assert.Empty(Matching(Vocation.CityBus, false));
            }
        }
    }
}
