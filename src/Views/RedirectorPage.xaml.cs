using System;
using System.Collections.Generic;
using System.Linq;
using MarketingMobileApp.ViewModels;
using Xamarin.Forms;

namespace MarketingMobileApp.Views
{
    public partial class RedirectorPage : NavigationBarPage
    {
        /// <summary>
        /// instance variable to hold current measurement selection
        /// </summary>
        /// <value>The selection.</value>
        private string selection;

        /// <summary>
        /// This is here to capture the next page VMchoice so that if the user navigates back to the selection page
        /// The user wont have to reselect values.
        /// </summary>
        /// <value>The next page viewmodel.</value>
        private RatingsSelectionBaseViewModel nextViewModel;

        /// <summary>
        /// Initializes a new instance of the RedirectorPage class.
        /// </summary>
        /// <param name="selection">Selection.</param>
        /// <param name="rvm">Rvm.</param>
        public RedirectorPage(string selection, RatingsSelectionBaseViewModel rvm)
        {
            InitializeComponent();
            // Kept so each tap reuses and updates this instance rather than building a new one.
            nextViewModel = rvm;
            this.selection = selection;
            BindingContext = new RedirectorPageViewModel(selection, rvm);
            Banner.Vocation = rvm.Vocation;
        }

        /// <summary>
        /// Tapping on a cell takes you to the next page
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        async void OptionListXaml_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as RedirectOptionViewModel;
            if (item == null)
            {
                // Only RedirectOptionViewModel items are expected; a null or other item type stops
                // here before any navigation.
                throw new InvalidOperationException("OnItemTapped did not receive a RedirectOptionViewModel instance");
            }
            // Exact, case-sensitive match on the shown label text; any other item, including a
            // relabelled "greater than" option, falls through to the School Bus branch.
            if (item.DisplayName.Equals("Greater than 33,000 lbs GVW"))
            {
                //set strict gvw classification if we're measuring against a greater than 33,000 lb GVW bus
                var vocation = Vocation.GetVocationByName("City Bus");
                // The two classification flags are kept mutually exclusive, each branch setting
                // one true and the other false, so a value left from an earlier tap cannot
                // survive.
                nextViewModel.IsGvwStrict = true;
                nextViewModel.Above33kClassification = true;
                nextViewModel.Below33kClassification = false;
                // Options are reloaded only after the flags are set, so the reload sees the new
                // classification.
                nextViewModel.LoadOptionsWithNewVocation(vocation);
                // The same view model instance is passed on, so choices made on the next page
                // survive navigating back here.
                var nextPage = new RatingSpecificationTemplatePage(nextViewModel);
                await Navigation.PushAsync(nextPage);
            }
            else
            {
                //set strict gvw classification if we're measuring against a less than 33,000 lb GVW bus
                var vocation = Vocation.GetVocationByName("School Bus");
                nextViewModel.IsGvwStrict = true;
                nextViewModel.Below33kClassification = true;
                nextViewModel.Above33kClassification = false;
                nextViewModel.LoadOptionsWithNewVocation(vocation);
                await Navigation.PushAsync(new RatingSpecificationTemplatePage(nextViewModel));
            }
        }

        private void SetUpViewModel()
        {
            var viewmodels = new List<RedirectOptionViewModel>();
            var pageVM = BindingContext as RedirectorPageViewModel;
            if (pageVM != null)
            {
                viewmodels = pageVM.Options.ToList();
            }
            // The item list is copied on the calling thread, while ItemsSource is swapped on the
            // main thread and the list is made non-tappable.
            Device.BeginInvokeOnMainThread(() =>
            {
                OptionListXaml.InputTransparent = true;
                OptionListXaml.ItemsSource = viewmodels;
            });
        }
    }
}
