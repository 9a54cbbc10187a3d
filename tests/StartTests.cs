/*
 * Checks what the app opens on start: the vocation selection on a fresh install, with the ratings
 * loaded in the background, or the tabbed root when a selection is saved, where start also removes
 * favorites that are only partly set. It also checks how a vehicle model's display name maps to a
 * ratings family.
 */
using System.Linq;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Enums;
using MarketingMobileApp.Models;
using MarketingMobileApp.Views;
using Xamarin.Forms;
using Xunit;

namespace MarketingMobileApp.Tests
{
    public class StartTests
    {
        [Fact]
        public void FreshInstallOpensTheSelectionAndASavedSelectionOpensTheTabs()
        {
            using (var session = new Session())
            {
                session.WaitFor<DownloadVocationSelectionPage>();
                session.RunUntil(() => RatingsAccess.AllRatings != null);
                // The ratings keep the vocations in this order.
                Assert.Equal(new[] { "Construction", "City Bus", "School Bus", "Energy", "Mining" }, RatingsAccess.AllRatings.Keys);
                Assert.Equal(7, RatingsAccess.GetRatingsForVocation("Construction").Count);
            }

            using (var session = new Session(selectionSaved: true, start: false))
            {
                using (var db = new LocalDatabase())
                {
                    // Three favorites saved before start: a model without a vehicle, a model with
                    // a vehicle, and neither.
                    db.Save(new Favorite { Vocation = "Mining", RatingModel = "4700 ORS", DisplayName = "no vehicle" });
                    db.Save(new Favorite { Vocation = "Mining", RatingModel = "4700 ORS", RatingVehicle = "Haul Truck", DisplayName = "kept" });
                    db.Save(new Favorite { Vocation = "Mining", DisplayName = "neither" });
                }
                session.Start();

                var tabs = (TabbedPage)session.App.MainPage;
                Assert.IsType<RootTabbedPage>(tabs);
                Assert.Equal(new[] { "Home", "Favorites", "Features", "Contact" }, tabs.Children.Select(t => t.Title));
                Assert.IsType<HomePage>(session.Shown);
                using (var db = new LocalDatabase())
                {
                    // Only the favorite with a model but no vehicle is removed at start; the other
                    // two stay in saved order.
                    Assert.Equal(new[] { "kept", "neither" }, db.GetAll<Favorite>().Select(f => f.DisplayName));
                }
            }
        }

        [Fact]
        public void ModelFamilyFollowsTheLeadingDigitExceptForBuses()
        {
            VehicleModel Model(string name) => new VehicleModel { DisplayName = name };
            // The leading digit picks the family, even after a letter prefix: 3500 gives 3K and
            // T4-70 gives 4K.
            Assert.Same(RatingsModelFamily.Family3K, RatingsModelFamily.FamilyForModel(Model("3500 RDS")));
            Assert.Same(RatingsModelFamily.Family4K, RatingsModelFamily.FamilyForModel(Model("T4-70")));
            // Bus models are mapped differently: B400 goes to 3K, not 4K, B220 to 2K, and B600 has
            // no family.
            Assert.Same(RatingsModelFamily.Family3K, RatingsModelFamily.FamilyForModel(Model("B400")));
            Assert.Same(RatingsModelFamily.Family2K, RatingsModelFamily.FamilyForModel(Model("B220")));
            Assert.Same(RatingsModelFamily.Unassigned, RatingsModelFamily.FamilyForModel(Model("B600")));
            // A digit with no family, or a name with no digit, gives Unassigned.
            Assert.Same(RatingsModelFamily.Unassigned, RatingsModelFamily.FamilyForModel(Model("9000")));
            Assert.Same(RatingsModelFamily.Unassigned, RatingsModelFamily.FamilyForModel(Model("Allison")));
            // The default rating value is not a model and makes the lookup throw.
            Assert.Throws<System.ArgumentNullException>(() => RatingsModelFamily.FamilyForModel(Model(Strings.DefaultRatingValue)));
        }
    }
}
