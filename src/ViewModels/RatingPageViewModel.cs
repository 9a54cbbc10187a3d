/*
 * Turns one Rating into a flat list of title and value rows for display, and into plain-text or
 * HTML output for sharing. Setting Rating fills Options from RatingToList. RatingToList reads the
 * Rating's Option-typed properties by reflection, copies the model name into ModelHeader as a side
 * effect, and appends the extra key and value pairs from Values. RenderRatingToPlainText reuses
 * that same list, so the screen and the shared text show the same rows, and RenderRatingToHtml is
 * that text with HTML line breaks.
 */
using MarketingMobileApp.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;

namespace MarketingMobileApp.ViewModels
{
    internal class RatingPageViewModel : BaseViewModel
    {
        Rating rating;
        string modelHeader;
        public ObservableCollection<Option> Options { get; set; }

        public Rating Rating
        {
            get { return this.rating; }
            set
            {
                this.rating = value;
                // Each row from RatingToList is added to the bound collection one at a time, so
                // the view sees each insertion; building the rows also sets ModelHeader.
                this.RatingToList().ForEach(r => Options.Add(r));
            }
        }
        public string ModelHeader
        {
            get { return modelHeader; }
            set
            {
                modelHeader = value;
                OnPropertyChanged("ModelHeader");
            }
        }

        Vocation vocation;
        public Vocation Vocation
        {
            get
            {
                return vocation;
            }

            set
            {
                vocation = value;
                OnPropertyChanged("Vocation");
            }
        }

        public RatingPageViewModel()
        {
            Options = new ObservableCollection<Option>();
        }

        public List<Option> RatingToList()
        {
            var props = typeof(Rating).GetRuntimeProperties().ToArray();
            // Every property left after these exclusions is read through GetPropValue and cast to
            // Option, so each one must hold an Option or the cast throws. The excluded names are
            // either read separately (Model, Values) or not shown as rows.
            var options = props.
                Where(p => p.Name != "DisplayTitle").
                Where(p => p.Name != "DisplayName").
                Where(p => p.Name != "Values").
                Where(p => p.Name != "Model").
                Where(p => p.Name != "ParsedValue").
                Where(p => p.Name != "Redirects").
                Where(p => p.Name != "IsVehicleHidden").
                Where(p => p.Name != "Above33kClassification").
                Where(p => p.Name != "Below33kClassification").
                Where(p => p.Name != "HasCalculationContent").
                Select(prop => GetPropValue(Rating, prop.Name)).
                ToList();
            // The model is read the same reflective way and used only for the header, not as a
            // row.
            var modelProp = props.Where(p => p.Name == "Model").FirstOrDefault();
            var model = GetPropValue(Rating, modelProp.Name);
            ModelHeader = model.DisplayName;
            // Extra rows come from Values, with the key as title and the value as text; a pair
            // whose value is null, empty or "---" is dropped, so a "Ratio" entry of "---" yields
            // no row.
            var allOtherOptions =
                Rating.
                Values.
                Where(r => !string.IsNullOrEmpty(r.Value) && r.Value != "---").
                Select(r => new Option { DisplayName = r.Value, DisplayTitle = r.Key });
            options.AddRange(allOtherOptions);
            return options;
        }

        private Option GetPropValue(object src, string propName)
        {
            // Looks the property up by name on the runtime type of src and casts its value to
            // Option.
            return (Option)src.GetType().GetRuntimeProperty(propName).GetValue(src, null);
        }

        /// <summary>
        /// Without a lineBreak the platform newline is used. The output is the model name, then one
        /// "Title: Value" line per row, then the disclaimer, each followed by lineBreak; for model
        /// "X" with one row Power/300 and "&lt;br/&gt;", it starts "X&lt;br/&gt;Power:
        /// 300&lt;br/&gt;".
        /// </summary>
        public string RenderRatingToPlainText(string lineBreak = null)
        {
            if (lineBreak == null)
                lineBreak = Environment.NewLine;
            StringBuilder builder = new StringBuilder();
            builder.Append(Rating.Model.DisplayName);
            builder.Append(lineBreak);
            foreach (var option in RatingToList())
            {
                builder.AppendFormat("{0}: {1}{2}", option.DisplayTitle, option.DisplayName, lineBreak);
            }
            // The disclaimer text comes from the Sharing branding generator and is appended after
            // all rows.
            builder.Append(Sharing.CynonoBrandingTextGenerator.GetRatingsDisclaimer());
            builder.Append(lineBreak);
            return builder.ToString();
        }

        public string RenderRatingToHtml()
        {
            // Passing "<br/>" makes every row end in an HTML break inside the body; row text is
            // inserted as it is.
            return string.Format("<html><body>{0}</body></html>", RenderRatingToPlainText("<br/>"));
        }
    }
}
