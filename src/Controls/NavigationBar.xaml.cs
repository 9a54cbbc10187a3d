/*
 * Provides a shared header bar with a back button, a right-hand button that switches between going
 * home and sharing, and a language picker. The constructor shows the home button and selects the
 * picker entry matching Settings.Language. A picker change writes the chosen code back to
 * Settings.Language and raises OnLanguageChanged for listeners. Pages call
 * ChangeRightNavigationButton to pick the right button's role and, for sharing, pass the callback
 * run on tap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MarketingMobileApp.Enums;
using MarketingMobileApp.Resources;
using MarketingMobileApp.Views;
using Xamarin.Forms;

namespace MarketingMobileApp.Controls
{    
    public partial class NavigationBar : ContentView
    {
        private ShareTappedHandler shareTappedHandler;

        private NavigationBarRightButtonType currentRightNavigationType;

        public List<Language> Languages { get; } = new List<Language>
        {
            new Language { Name = "English", Code = "EN", Value = "en" },
            new Language { Name = "Português", Code = "PT", Value = "pt" },
            new Language { Name = "Español", Code = "ES", Value = "es" }
        };

        private Language selectedLanguage;

        public Language SelectedLanguage
        {
            get => selectedLanguage;
            set
            {
                selectedLanguage = value;
                OnPropertyChanged(nameof(SelectedLanguage));
            }
        }
    
        public event EventHandler<EventArgs> OnLanguageChanged;

        public delegate void ShareTappedHandler();
    
        public NavigationBar()
        {      
            InitializeComponent();

            ChangeRightNavigationButton(NavigationBarRightButtonType.HomeButton);

            SetLanguagePicker();
        }

        /// <summary>
        /// First throws if Settings.Language matches none of the three Values, so the stored
        /// setting must be "en", "pt" or "es".
        /// </summary>
        public void SetLanguagePicker()
        {
            LanguagePicker.SelectedIndex = Languages.IndexOf(Languages.First(l => l.Value == Settings.Language));            
        }

        /// <summary>
        /// A share tap with no handler set does nothing.
        /// </summary>
        private void RightNavigation_OnTapped(object sender, EventArgs e)
        {
            switch (currentRightNavigationType)
            {
                case NavigationBarRightButtonType.HomeButton:
                    GoToHome();
                    break;
                case NavigationBarRightButtonType.ShareButton:
                    shareTappedHandler?.Invoke();
                    break;
            }            
        }

        /// <summary>
        /// Selects the first tab, then pops that tab's stack to its root page; this expects
        /// MainPage to be a RootTabbedPage.
        /// </summary>
        private void GoToHome()
        {
            var tabbedPage = Application.Current.MainPage as RootTabbedPage;
            Device.BeginInvokeOnMainThread(async () =>
            {
                tabbedPage.CurrentPage = tabbedPage.Children[0];                
                await tabbedPage.CurrentPage.Navigation.PopToRootAsync();
            });            
        }

        private async void BackIcon_OnTapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync(true);
            
        }
        
        /// <summary>
        /// One flag both hides and disables the back button, so it can't be tapped while invisible.
        /// </summary>
        public void ToggleBackButton(bool enabled)
        {
            BackButton.IsEnabled = enabled;
            BackButton.IsVisible = enabled;
        }

        /// <summary>
        /// Each call replaces the stored share handler, so switching to HomeButton without one
        /// clears any earlier callback.
        /// </summary>
        public void ChangeRightNavigationButton(NavigationBarRightButtonType buttonType, ShareTappedHandler shareTappedHandler = null)
        {
            this.shareTappedHandler = shareTappedHandler;
            currentRightNavigationType = buttonType;

            // On UWP the image names get an "Assets/" prefix, e.g. "Assets/home.png"; elsewhere
            // the bare file name is used.
            var uwpStartButtonPath = Device.RuntimePlatform == Device.UWP ? "Assets/" : "";

            switch (buttonType)
            {
                case NavigationBarRightButtonType.HomeButton:
                    RightNavButton.Source = uwpStartButtonPath + "home.png";
                    break;
                case NavigationBarRightButtonType.ShareButton:
                    RightNavButton.Source = uwpStartButtonPath + "share_header.png";
                    break;
            }            
        }

        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A SelectedIndex of -1 (nothing selected) is clamped to 0, which falls back to
            // English.
            Settings.Language = Languages[Math.Max(LanguagePicker.SelectedIndex, 0)].Value;
            OnLanguageChanged?.Invoke(sender, e);
        }        
    }
}
