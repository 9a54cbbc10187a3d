/*
 * Offers the GVW classification choices for a redirect page and keeps the selection text and the
 * next selection view model it was built with.
 */
using System.Collections.Generic;
using System.Linq;

namespace MarketingMobileApp.ViewModels
{
    public class RedirectorPageViewModel
    {
        private readonly string selection;
        private readonly RatingsSelectionBaseViewModel nextViewModel;
        private List<RedirectOptionViewModel> options;
        public string CurrentPageName => Strings.SelectGVWClassification;

        public virtual List<RedirectOptionViewModel> Options
        {
            get
            {
                return this.options;
            }
            // Unlike the BaseViewModel types, this class raises no change notification when
            // Options is replaced.
            set
            {
                if (this.options != value)
                {
                    this.options = value;
                }
            }
        }

        /// <summary>
        /// Options are built and sorted by label here, so "Greater than 33,000 lbs GVW" is listed
        /// before "Less than 33,000 lbs GVW".
        /// </summary>
        public RedirectorPageViewModel(string selection, RatingsSelectionBaseViewModel rvm)
        {
            this.selection = selection;
            this.nextViewModel = rvm;
            Options = this.LoadRedirectOptions().OrderBy(op => op.DisplayName).ToList();
        }

        protected List<RedirectOptionViewModel> LoadRedirectOptions()
        {
            // Both entries set Vocation to "City Bus" and differ only in label.
            return new List<RedirectOptionViewModel>()
            {
                new RedirectOptionViewModel(){DisplayName="Less than 33,000 lbs GVW", PropToChange="Vocation", NewValue="City Bus"},
                new RedirectOptionViewModel(){DisplayName="Greater than 33,000 lbs GVW", PropToChange="Vocation", NewValue="City Bus"}
            };
        }
    }
}
