/*
 * Decides which sections of a vocation landing page are shown: media, ratings, calculation and a
 * can't-find section. Setting Vocation raises VocationChanged, which the constructor wires to
 * OnVocationChanged, and that handler recomputes every flag except media. Aftermarket shows only
 * media and can't-find. Any other vocation shows ratings, and shows calculation unless none of its
 * ratings has calculation content. Each flag raises a property change whenever it is set, even to
 * the same value.
 */
using System;
using System.Linq;
using MarketingMobileApp.Analytics;
using MarketingMobileApp.EventArguments;

namespace MarketingMobileApp.ViewModels
{
    public class VocationLandingViewModel : BaseViewModel
    {
        public bool IsMediaVisible
        {
            get => isMediaVisible;
            set
            {
                isMediaVisible = value;
                OnPropertyChanged("IsMediaVisible");
            }
        }

        public bool IsRatingsVisible
        {
            get => isRatingsVisible;
            set
            {
                isRatingsVisible = value;
                OnPropertyChanged("IsRatingsVisible");
            }
        }

        public bool IsCalculationVisible
        {
            get => isCalculationVisible;
            set
            {
                isCalculationVisible = value;
                OnPropertyChanged("IsCalculationVisible");
            }
        }

        public bool IsCantFindVisible
        {
            get => isCantFindVisible;
            set
            {
                isCantFindVisible = value;
                OnPropertyChanged("IsCantFindVisible");
            }
        }

        private Vocation vocation;

        public Vocation Vocation
        {
            get => vocation;

            set
            {
                vocation = value;
                // The event fires before the Vocation notification, so the section flags are
                // already updated when bindings read Vocation.
                VocationChanged?.Invoke(this, new VocationEventArgs {Vocation = vocation});
                OnPropertyChanged("Vocation");
            }
        }

        public event EventHandler<VocationEventArgs> VocationChanged;

        /// <summary>
        /// All sections start visible until a vocation is first set.
        /// </summary>
        private bool isMediaVisible = true;
        private bool isRatingsVisible = true;
        private bool isCalculationVisible = true;
        private bool isCantFindVisible = true;

        public VocationLandingViewModel()
        {
            VocationChanged += OnVocationChanged;
        }

        private void OnVocationChanged(object sender, VocationEventArgs e)
        {
            // Reset first, so sections hidden for an earlier vocation show again. Only the
            // aftermarket branch turns the can't-find section back on.
            IsCantFindVisible = false;
            IsRatingsVisible = true;
            IsCalculationVisible = true;

            if (e.Vocation.Name.Equals(Vocation.Aftermarket.Name))
            {
                IsRatingsVisible = false;
                IsCalculationVisible = false;
                IsCantFindVisible = true;
                return;
            }

            try
            {
                var ratingResult = DataAccess.RatingsAccess.GetRatingsForVocation(e.Vocation.Name);
                // All is true on an empty result, so a vocation with no ratings also hides
                // calculation.
                if (ratingResult.All(r => !r.HasCalculationContent))
                {
                    IsCalculationVisible = false;
                }
            }
            catch (Exception ex)
            {
                // A failed lookup is only written to the console, and calculation stays visible.
                Console.WriteLine(ex.Message);
            }
        }
    }
}
