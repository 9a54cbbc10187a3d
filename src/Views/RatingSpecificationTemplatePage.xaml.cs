using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Threading.Tasks;
using MarketingMobileApp.Controls;
using MarketingMobileApp.Converters;
using MarketingMobileApp.DependencyServiceInterfaces;
using MarketingMobileApp.Helpers;
using MarketingMobileApp.Models;
using MarketingMobileApp.Resources;
using MarketingMobileApp.Sharing;
using MarketingMobileApp.ViewModels;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Analytics;

namespace MarketingMobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RatingSpecificationTemplatePage : NavigationBarPage
    {
        private static readonly Dictionary<Type, ViewModelFactory> CreateNextDelegates;

        private RatingsSelectionBaseViewModel ratingViewModel;

        // This static constructor allows the creation of a "map" that defines the logic necessary for creating
        // the next ViewModel in the chain of user interaction.
        [SuppressMessage("Lint", "CA1810:Initialize reference type static fields inline", Justification = "This creates a readable map that the compiler understands.")]
        static RatingSpecificationTemplatePage()
        {
            // Each entry maps the current step's view model type to the factory for the step after
            // it. The chain runs vehicle, then torque, then weight, then transmission, then
            // rating. Calculation selection leads straight to a calculation.
            CreateNextDelegates = new Dictionary<Type, ViewModelFactory>
            {
                { typeof(VehicleSelectionViewModel), CreateTorqueSelectionViewModel },
                { typeof(CalculationSelectionViewModel), CreateCalculationViewModel },
                { typeof(TorqueSelectionViewModel), CreateVehicleWeightSelectionViewModel },
                { typeof(VehicleWeightSelectionViewModel), CreateTransmissionModelSelectionViewModel },
                { typeof(TransmissionModelSelectionViewModel), CreateRatingSelectedViewModel }
            };
        }

        protected static RatingsSelectionBaseViewModel CreateTorqueSelectionViewModel(RatingsSelectionBaseViewModel current, object selection)
        {
            var selected = selection as Vehicle;
            return new TorqueSelectionViewModel(current.Vocation, selected);
        }

        protected static RatingsSelectionBaseViewModel CreateVehicleWeightSelectionViewModel(RatingsSelectionBaseViewModel current, object selection)
        {
            // Power train selection
            var selected = selection as TorqueRatingRange;
            // The cast assumes this factory is reached only from the torque step, which carries
            // the vehicle chosen earlier.
            var parent = current as TorqueSelectionViewModel;
            return new VehicleWeightSelectionViewModel(current.Vocation, parent.SelectedVehicle, selected);
        }

        protected static CalculationSelectedViewModel CreateCalculationViewModel(RatingsSelectionBaseViewModel current, object selection)
        {
            var selected = selection as Vehicle;
            return new CalculationSelectedViewModel(current.Vocation, selected);
        }

        protected static RatingsSelectionBaseViewModel CreateTransmissionModelSelectionViewModel(RatingsSelectionBaseViewModel current, object selection)
        {
            var selected = selection as VehicleWeightRatingRange;
            // The vehicle and torque range chosen earlier are carried forward from the weight step
            // alongside the new weight selection.
            var parent = current as VehicleWeightSelectionViewModel;
            return new TransmissionModelSelectionViewModel(current.Vocation, parent.SelectedVehicle, parent.SelectedTorqueRange, selected);
        }

        protected static RatingsSelectionBaseViewModel CreateRatingSelectedViewModel(RatingsSelectionBaseViewModel current, object selection)
        {
            var selected = selection as Rating;
            return new RatingSelectedViewModel(current.Vocation, selected);
        }

        public RatingSpecificationTemplatePage(RatingsSelectionBaseViewModel ratingViewModel)
        {
            InitializeComponent();
            BindingContext = this.ratingViewModel = ratingViewModel;

            // The exact type is compared, so subclasses of CalculationSelectionViewModel keep the
            // converter-bound text. With no email account on the device, the button is hidden.
            if (ratingViewModel.GetType() == typeof(CalculationSelectionViewModel))
            {
                if (DependencyService.Get<IDeviceCapabilityService>().EmailEnabled)
                {
                    CantFindButton.Text = Strings.ATAQuestions;
                }
                else
                {
                    CantFindButton.IsVisible = false;
                }
            }
        }

        private async void CantFindButton_Click(object sender, EventArgs e)
        {
            var selectedVocation = ratingViewModel.Vocation;
            var isCalculationFlow = ratingViewModel.GetType().Equals(typeof(CalculationSelectionViewModel));

            if (isCalculationFlow)
            {
                await Launcher.OpenAsync(new Uri(new SalesAndServiceLocator("Ratings").Url));
                return;
            }
            else
            {
                try
                {
                    IDeviceCapabilityService deviceCapabilityService = DependencyService.Get<IDeviceCapabilityService>();
                    if (deviceCapabilityService.EmailEnabled)
                    {
                        var message = new SharingMessage
                        {
                            MessageTitle = Strings.ATAEmailSubject,
                            MessageBody = string.Format(Strings.ATAEmailBody, selectedVocation.Name)
                        };

                        deviceCapabilityService.SendEmailMessage(message, "contact@vendor.example");
                    }
                    else
                    {
                        // The toast service may not be registered on a platform, so the call is
                        // null-conditional.
                        var toast = DependencyService.Get<IToast>();
                        toast?.ShortToast("No email account setup on this device.");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            // This runs after the email or toast, and also after an InvalidOperationException is
            // caught. It does not run in the branch that opens the locator link, which returns
            // early.
            DismissModal();
        }

        private async Task LoadNextPage(object selection)
        {
            // The constructor always assigns the view model, so null here means the page was built
            // without one.
            if (ratingViewModel == null)
            {
                throw new InvalidOperationException("RatingSpecificationTemplatePage was misconfigured with the incorrect ViewModel instance");
            }

            // Energy has an extra asset-type level that other vocations lack, so advance one extra level
            // before creating the next view model.
            var currentViewModel = ratingViewModel;
            if (ratingViewModel.Vocation == Vocation.Energy && ratingViewModel is TorqueSelectionViewModel)
            {
                // Energy runs the factory twice. The first call turns the torque step into a
                // weight step using the same tapped selection, and the general call below then
                // advances from that weight step.
                var weightViewModel = CreateNextDelegates[ratingViewModel.GetType()](currentViewModel, selection);
                LoadViewModelOptions(currentViewModel, weightViewModel);
                // Only the local is replaced, so the lookup on the next line is keyed by the
                // weight step's type while the page keeps its torque step for a later tap.
                currentViewModel = weightViewModel;
            }

            // The dictionary is keyed by the exact runtime type, so a subclass of a mapped view
            // model throws KeyNotFoundException. A type with no entry, such as a terminal view
            // model, also throws.
            var nextViewModel = CreateNextDelegates[currentViewModel.GetType()](currentViewModel, selection);
            LoadViewModelOptions(currentViewModel, nextViewModel);

            // the previous operation should tell us its terminal, so actions should be one of:
            // 1) If it's a final rating page, go to it
            if (nextViewModel.Rating != null)
            {
                await Navigation.PushAsync(new RatingPage(nextViewModel.Vocation, nextViewModel.Rating));
            }
            // 2) If there's a calculation to present, show that
            else if (nextViewModel.Calculation != null)
            {
                // The calculation document is matched by vocation name, the content type
                // "Calculations" and an Area equal to the vehicle's display name. The first match
                // wins, and null means no local document.
                var assetToLoad = GetMediaFile(nextViewModel.Calculation.Vocation, nextViewModel.Calculation.Vehicle);
                if (assetToLoad == null)
                {
                    await AlertMissingDocument();
                    return;
                }
                else
                {
                    // iOS opens the document in a viewer page, while other platforms get a page of
                    // actions for the asset.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        await Navigation.PushAsync(new iOSAssetViewerPage(assetToLoad));
                    }
                    else
                    {
                        await Navigation.PushAsync(new AssetActionsPage(assetToLoad));
                    }
                }
            }
            // 3) If additional selections are necessary, show that
            else
            {
                var ratings = nextViewModel.MatchingRatings;
                Option option = selection as Option;
                BaseRatingRange range = selection as BaseRatingRange;
                var userSelectionText = option != null ? option.DisplayName : range?.RangeText;
                // Redirect keys are matched against the text the user saw. That is the option's
                // DisplayName, or the range text for weight and torque ranges. If the selection is
                // neither, the text is null and only a null key would match.
                if (ratings.Any(x => x.Redirects.Any(r => r.Key == userSelectionText)))
                {
                    await Navigation.PushAsync(new RedirectorPage(userSelectionText, nextViewModel));
                }
                else
                {
                    await Navigation.PushAsync(new RatingSpecificationTemplatePage(nextViewModel));
                }
            }
        }

        public MediaFile GetMediaFile(Vocation vocation, Vehicle vehicle)
        {
            using (var localDatabase = new LocalDatabase())
            {
                return localDatabase.GetAll<MediaFile>().FirstOrDefault(mf => mf.VocationName == vocation.Name && mf.ContentType == "Calculations" && mf.Area == vehicle.DisplayName);
            }
        }

        /// <summary>
        /// Code to create alert that informs user the document they tried to access is missing.
        /// If they agree, the LastSavedTimeStamp of every asset whose document is missing is reset
        /// in the database and the LastContentUpdateUtc time in preferences is moved back.
        /// After the clean up the method calls for an updated check of it any new docs are needed.
        /// </summary>
        private async Task AlertMissingDocument()
        {
            bool response = await DisplayAlert(Strings.DocumentMissingTitle, Strings.DocumentMissingText, Strings.Yes, Strings.No);
            if (!response)
            {
                return;
            }

            var deviceService = DependencyService.Get<IDeviceCapabilityService>();

            using (var localDb = new LocalDatabase())
            {
                var missingAssets = new List<MediaFile>();
                var items = localDb.GetAll<MediaFile>();
                foreach (MediaFile asset in items)
                {
                    var exists = await deviceService.DoesDocumentExistAsync(asset);
                    if (!exists)
                    {
                        missingAssets.Add(asset);
                    }
                }

                foreach (var asset in missingAssets)
                {
                    // DateTime.MinValue makes the asset look older than any server copy, so the
                    // next content check downloads it again.
                    asset.LastSavedTimeStamp = DateTime.MinValue;
                    localDb.Save(asset);
                }
            }

            // Set the time back in preference so content checking will happen on next app open, assuming its not
            // this session
            Settings.LastContentUpdateUtc = DateTime.UtcNow.Subtract(TimeSpan.FromDays(Settings.DaysBetweenUpdatePolling + 1));
            // Check for new content right away
            ((App)Application.Current).CheckForContentUpdates(true);
        }

        private static void LoadViewModelOptions(RatingsSelectionBaseViewModel ratingViewModel, RatingsSelectionBaseViewModel nextViewModel)
        {
            ApplyPreviousViewModelWeightClassifications(ratingViewModel, nextViewModel);
            nextViewModel.LoadOptions();

            // NOTE: we only need to check for and flow thru 33k responses if
            // we aren't already in that mode
            if (!nextViewModel.IsGvwStrict && nextViewModel.MatchingRatings != null)
            {
                var ratings = nextViewModel.MatchingRatings;
                var containsAbove33kClassifications = ratings.Any(r => r.Above33kClassification);
                var containsBelow33kClassifications = ratings.Any(r => r.Below33kClassification);
                if (containsAbove33kClassifications || containsBelow33kClassifications)
                {
                    nextViewModel.IsGvwStrict = true;
                    nextViewModel.Above33kClassification = containsAbove33kClassifications;
                    nextViewModel.Below33kClassification = containsBelow33kClassifications;
                    // redo the options to only include the above/below values
                    nextViewModel.LoadOptions();
                }
            }
        }

        private static void ApplyPreviousViewModelWeightClassifications(RatingsSelectionBaseViewModel ratingViewModel, RatingsSelectionBaseViewModel nextViewModel)
        {
            // Flags are copied only when true, so a step can gain a classification from its
            // predecessor but never lose one here.
            if (ratingViewModel.IsGvwStrict)
            {
                nextViewModel.IsGvwStrict = true;
            }

            if (ratingViewModel.Above33kClassification)
            {
                nextViewModel.Above33kClassification = true;
            }

            if (ratingViewModel.Below33kClassification)
            {
                nextViewModel.Below33kClassification = true;
            }
        }

        private async void RatingInfoList_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Every row is expected to be a RatingsListItemViewModel. Anything else is reported to
            // analytics and then rethrown.
            if (!(e.Item is RatingsListItemViewModel listItem))
            {
                var ex = new InvalidOperationException("OnItemTapped did not receive a RatingsListItemViewModel instance");
                CynonoAnalytics.TrackError(ex, true, null);
                throw ex;
            }

            // Selection is cleared after navigation completes, so the same row can be tapped again
            // when the user comes back.
            await LoadNextPage(listItem.RatingsSpecificationItem);
            RatingInfoList.SelectedItem = null;
        }

        private delegate RatingsSelectionBaseViewModel ViewModelFactory(RatingsSelectionBaseViewModel current, object selection);
    }
}
