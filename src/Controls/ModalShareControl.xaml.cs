/*
 * Builds a share popup that centers a red-bordered panel at 70% of its layout's width and fills it
 * with one red-on-white button per definition. Setting ModalButtonDefinitions rebuilds the
 * buttons, and each button runs its own definition's action when clicked. The constructor must
 * create ButtonContainer before any rebuild, because the rebuild clears and adds to it.
 */
using MarketingMobileApp.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MarketingMobileApp.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModalShareControl : ContentView
    {
        /// <summary>
        /// Looked up once for the type: the first merged dictionary whose source path contains the
        /// FontSizes file.
        /// </summary>
        private static readonly ResourceDictionary Font = Application.Current.Resources.MergedDictionaries
            .Where(md => md.Source.OriginalString.Contains("Resources/FontSizes.xaml"))
            .FirstOrDefault();

        /// <summary>
        /// The implicit conversion from OnIdiom picks the value for the current device type when
        /// FontSize is assigned.
        /// </summary>
        private readonly OnIdiom<double> ContentFontSize = (OnIdiom<double>)Font["ContentFontSize"];

        public ModalShareControl()
        {
            InitializeComponent();

            ButtonContainer = new StackLayout
            {
                Padding = new Thickness(15, 25),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
            };

            // The two-unit padding lets the red background show as a border around the white
            // container.
            var modalButtonSubFrame = new ContentView
            {
                Content = ButtonContainer,
                BackgroundColor = CynonoColors.Red,
                Padding = new Thickness(2),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
            };

            // With parent width 400, X becomes parent.X + 400 * 0.3 / 2 = parent.X + 60 and width
            // becomes 280, which centers the panel.
            var layoutWidth = 0.7;
            ModalLayout.Children.Add
            (
                new ContentView
                {
                    Content = modalButtonSubFrame,
                },
                Constraint.RelativeToParent(parent => parent.X + (parent.Width * (1 - layoutWidth) / 2)),
                Constraint.RelativeToParent(parent => parent.Y), // Y = parent.Y
                Constraint.RelativeToParent(parent => parent.Width * layoutWidth),
                Constraint.RelativeToParent(parent => parent.Height) // Height = parent.Height
            );

            // Attempt to create modal without having to specify ModalButtonDefinitions beforehand.
            CreateAndArrangeModalShareButtons();
        }

        public List<ModalShareButtonDefinition> ModalButtonDefinitions
        {
            get { return shareButtons; }
            // Every assignment rebuilds the buttons, so editing the existing list in place does
            // not update the screen.
            set
            {
                shareButtons = value;
                CreateAndArrangeModalShareButtons();
            }
        }
        private List<ModalShareButtonDefinition> shareButtons;

        protected StackLayout ButtonContainer { get; set; }

        private void CreateAndArrangeModalShareButtons()
        {
            // The constructor reaches this point with no definitions yet, so it returns without
            // adding buttons.
            if (ModalButtonDefinitions == null)
            {
                return;
            }

            // Clearing first makes a new list replace the old buttons rather than add to them.
            ButtonContainer.Children.Clear();

            foreach (var buttonDefinition in ModalButtonDefinitions)
            {
                var buttonWrap = new ContentView
                {
                    Padding = new Thickness(0, 5),
                };

                var modalButton = new Button
                {
                    Text = buttonDefinition.LabelText,
                    TextColor = CynonoColors.Red,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center,
                    BorderColor = CynonoColors.Red,
                    BorderWidth = 2,
                    BackgroundColor = Color.White,
                    FontSize = ContentFontSize,
                };

                var localButtonDefinition = buttonDefinition;
                // The action is read when the button is clicked, so a later change to
                // OnClickedAction takes effect, and a null action does nothing.
                modalButton.Clicked += (sender, e) => localButtonDefinition.OnClickedAction?.Invoke();

                buttonWrap.Content = modalButton;
                ButtonContainer.Children.Add(buttonWrap);
            }
        }
    }

    public class ModalShareButtonDefinition
    {
        public string LabelText { get; set; }

        public Action OnClickedAction { get; set; }
    }
}
