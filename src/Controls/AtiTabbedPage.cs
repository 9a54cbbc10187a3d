/*
 * Tabbed page that can force one content update check the first time it appears.
 */
using System;
using MarketingMobileApp.Resources;
using Xamarin.Forms;

namespace MarketingMobileApp.Controls
{
	public class AtiTabbedPage : TabbedPage
	{
		bool forceContentUpdateOnAppear;
		public AtiTabbedPage(bool needsContentUpdate=false) : base()
		{
			forceContentUpdateOnAppear = needsContentUpdate;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			if(forceContentUpdateOnAppear)
			{
				forceContentUpdateOnAppear = false;

				var app = (App)Application.Current;
				// Backdates the last update past the polling interval so the stored time looks
				// stale.
				Settings.LastContentUpdateUtc = DateTime.UtcNow.Subtract(TimeSpan.FromDays(Settings.DaysBetweenUpdatePolling + 1));
				app.CheckForContentUpdates(true);
			}

		}
	}
}
