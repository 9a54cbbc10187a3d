/*
 * Lists the distinct content types of media files stored for one vocation in the current language.
 * The list is loaded from the local database once, when the view model is built.
 */
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace MarketingMobileApp.ViewModels
{
    class ContentTypeSelectionViewModel : BaseViewModel
    {
        public Vocation Vocation { get; set; }
        public ObservableCollection<string> ContentTypes { get; } = new ObservableCollection<string>();
        public ContentTypeSelectionViewModel(Vocation vocation)
        {
            this.Vocation = vocation;
            LoadContentTypesAndCounts();
        }

        public void LoadContentTypesAndCounts()
        {
            using (var db = new LocalDatabase())
            {
                // A file counts only if its vocation name and language match case-insensitively; a
                // null language excludes it, and "Calculations" is left out. Grouping by content
                // type then yields each type once.
                var mediaFiles = db.GetAll<MediaFile>()
                                   .Where(mf => string.Equals(mf.VocationName, Vocation.Name, StringComparison.CurrentCultureIgnoreCase) && ((mf.Language?.Equals(Resources.Settings.Language, StringComparison.CurrentCultureIgnoreCase))??false) && !mf.ContentType.Equals("Calculations"))
                                   .GroupBy(mf => mf.ContentType)
                                   .Select(g => g.Key);
                // The query runs here, while the database is still open, and items are appended to
                // ContentTypes rather than replacing it.
                foreach(var ct in mediaFiles)
                {
                    ContentTypes.Add(ct);
                }
            }
        }
    }
}
