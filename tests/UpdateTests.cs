using System;
using System.IO;
using System.Linq;
using MarketingMobileApp.Controls;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Models;
using MarketingMobileApp.Resources;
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

                Assert.True(Vocation.Energy.IsTracked() && !Vocation.Mining.IsTracked());
                Assert.True(Settings.GetHasVocationBeenDownloaded(Vocation.Construction) && Settings.GetHasVocationBeenDownloaded(Vocation.Energy));
                using (var db = new LocalDatabase())
                {
                    var files = db.GetAll<MediaFile>().ToList();
                    Assert.Equal(new[] { "Construction Brochure.pdf", "Construction Overview.mp4", "Dump Truck Profile.pdf", "Dump Truck Savings.pdf", "Energy Brochure.pdf", "Frac Pump Savings.pdf", "Price List.pdf", "Transmission Features.pdf" },
                        files.Select(f => f.DisplayName).OrderBy(n => n));
                    Assert.All(files, f => Assert.True(File.Exists(f.Path)));
                }
            }
        }
    }
}
