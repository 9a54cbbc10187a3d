/*
 * Shows one rating for a vocation and runs the share modal opened from the navigation bar's share
 * button. The first appearance installs that button and looks up the device capability service.
 * Each tap then builds a modal whose buttons depend on whether the rating is already a favorite
 * and on what the device supports. Favorites are matched in the local database by vocation name,
 * vehicle display name and model display name, and saving or removing one sends a favorites-edited
 * message. Every action closes the modal, and leaving the page closes it too.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MarketingMobileApp.Controls;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Enums;
using MarketingMobileApp.Models;
using MarketingMobileApp.Sharing;
using MarketingMobileApp.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RatingPage : NavigationBarPage
    {
        /// <summary>
        /// Guards the one-time setup in OnAppearing, since the page can appear again after
        /// returning from another page.
        /// </summary>
        bool initialized = false;

        Rating rating;
        Vocation vocation;

        IDeviceCapabilityService deviceService;

        public RatingPage(Vocation vocation, Rating rating)
        {
            InitializeComponent();

            // The view model gets the same objects kept in the fields below, and the email and
            // print actions use its plain-text and HTML renderings.
            BindingContext = new RatingPageViewModel
            {
                Rating = rating,
                Vocation = vocation,
            };

            this.vocation = vocation;
            this.rating = rating;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Without this flag, each reappearance would reinstall the share button and repeat the
            // service lookup.
            if (!initialized)
            {
                initialized = true;

                CurrentNavigationBar.ChangeRightNavigationButton(NavigationBarRightButtonType.ShareButton, ShareTappedHandler);

                // If this yields null, every use below skips the device actions, and the modal
                // offers only the favorite button.
                deviceService = DependencyService.Get<IDeviceCapabilityService>();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Keeps the share modal from staying open once the page leaves the screen.
            DismissModal();
        }
        /// <summary>
        /// Each read opens a new database connection, so building the modal queries the database
        /// every time.
        /// </summary>
        bool IsRatingFavorited => FindFavoriteForRating() != null;

        void ShareTappedHandler()
        {
            var buttonDefinitions = new List<ModalShareButtonDefinition>();

            // Exactly one of the two favorite buttons is added, and it always comes first in the
            // modal.
            if (IsRatingFavorited)
            {
                buttonDefinitions.Add(new ModalShareButtonDefinition { LabelText = "Remove Favorite", OnClickedAction = RemoveRatingFromFavorites });
            }
            else
            {
                buttonDefinitions.Add(new ModalShareButtonDefinition { LabelText = "Favorite", OnClickedAction = SaveRatingAsFavorite });
            }

            if (deviceService != null)
            {
                if (deviceService.EmailEnabled)
                {
                    buttonDefinitions.Add(new ModalShareButtonDefinition { LabelText = "Email", OnClickedAction = EmailRating });
                }

                if (deviceService.PrintingEnabled)
                {
                    buttonDefinitions.Add(new ModalShareButtonDefinition { LabelText = "Print", OnClickedAction = PrintRating });
                }
            }

            var modalShareView = new ModalShareControl { ModalButtonDefinitions = buttonDefinitions };

            DisplayModalView(modalShareView);
        }

        async void EmailRating()
        {
            // Rechecked so that if email is unavailable the method only closes the modal.
            if (deviceService != null && deviceService.EmailEnabled)
            {
                var viewModel = (RatingPageViewModel)BindingContext;

                var messageHeader = CynonoBrandingTextGenerator.GetRatingMessageTitle(rating.Model.DisplayName);
                var messageBody = viewModel.RenderRatingToPlainText();
                var messageBodyHtml = viewModel.RenderRatingToHtml();

                var ratingMessage = new SharingMessage { MessageTitle = messageHeader, MessageBody = messageBody, MessageBodyHtml = messageBodyHtml };

                // Any earlier sharing registration is cleared first, and the new registration is
                // awaited before the send call.
                deviceService.UnregisterForSharing();

                await deviceService.RegisterForSharingAsync(ratingMessage);

                deviceService.SendEmailMessage(ratingMessage);
            }

            // Runs whether or not an email was sent; as an async void method, its exceptions are
            // not observable by the caller.
            DismissModal();
        }

        async void PrintRating()
        {
            if (deviceService != null && deviceService.PrintingEnabled)
            {
                var viewModel = (RatingPageViewModel)BindingContext;

                // The rating is printed as a media file whose subtitle carries the same HTML used
                // for email.
                var ratingImageMediaFile = new MediaFile { ContentType = "Rating", DisplayName = rating.Model.DisplayName, VocationName = vocation.Name, DisplaySubtitle = viewModel.RenderRatingToHtml() };

                deviceService.UnregisterForPrinting();

                await deviceService.RegisterForPrintingAsync(ratingImageMediaFile);

                deviceService.PrintDocument(ratingImageMediaFile);
            }

            DismissModal();
        }

        Favorite FindFavoriteForRating()
        {
            using (var database = new LocalDatabase())
            {
                // A match requires all three names to be equal; FirstOrDefault yields null when
                // none match, and only the first is returned if there are duplicates.
                return database.GetAll<Favorite>().Where(r => r.Vocation == vocation.Name
                                                            && r.RatingVehicle == rating.Vehicle.DisplayName
                                                            && r.RatingModel == rating.Model.DisplayName).FirstOrDefault();
            }
        }

        void SaveRatingAsFavorite()
        {
            // Checked again so the same rating is not stored twice if it was favorited after the
            // modal was built.
            if (FindFavoriteForRating() == null)
            {
                using (var database = new LocalDatabase())
                {
                    // DisplayName and RatingModel both hold the model name; RatingModel is one of
                    // the three fields FindFavoriteForRating matches on.
                    var newFavorite = new Favorite
                    {
                        Vocation = vocation.Name,
                        AddedTimeStamp = DateTime.UtcNow,
                        ContentType = "Rating",
                        DisplayName = rating.Model.DisplayName,
                        RatingModel = rating.Model.DisplayName,
                        RatingVehicle = rating.Vehicle.DisplayName,
                    };

                    database.Save(newFavorite);
                }
            }

            DismissModal();

            // Sent even when nothing was saved, so listeners are notified after every favorite
            // action.
            MessagingCenter.Send(new object(), MessagingCenterConstants.FavoritesEditedCompleteMessage);
        }

        void RemoveRatingFromFavorites()
        {
            // If no match exists, nothing is deleted, but the modal still closes and the message
            // is still sent.
            var existingFavorite = FindFavoriteForRating();

            if (existingFavorite != null)
            {
                using (var database = new LocalDatabase())
                {
                    database.Delete(existingFavorite);
                }
            }

            DismissModal();

            MessagingCenter.Send(new object(), MessagingCenterConstants.FavoritesEditedCompleteMessage);
        }
    }
}
