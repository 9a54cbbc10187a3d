/*
 * Loads, once at construction, the stored media files that match the vocation's name, the content
 * type and Settings.Language, sorted by display name. It also holds the selected file with change
 * notification.
 */
using System.Collections.Generic;
using System.Linq;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Models;
using MarketingMobileApp.Resources;

namespace MarketingMobileApp.ViewModels
{
    /// <summary>
    /// The stored documents of one vocation and content type in the current language, by name.
    /// </summary>
    public class AssetSelectionViewModel : BaseViewModel
    {
        private MediaFile selectedMediaFile;

        public AssetSelectionViewModel(Vocation vocation, string contentType)
        {
            Vocation = vocation;
            // The database is open only for this query and is disposed before the constructor
            // returns. Assets is a snapshot, so later changes to storage do not appear in it.
            using (var localDatabase = new LocalDatabase())
            {
                // GetAll loads every record and filters in memory. OrderBy is stable, so files
                // with equal display names keep their stored order.
                Assets = localDatabase.GetAll<MediaFile>()
                    .Where(file => file.VocationName == vocation.Name && file.ContentType == contentType && file.Language == Settings.Language)
                    .OrderBy(file => file.DisplayName)
                    .ToList();
            }
        }

        public Vocation Vocation { get; }

        public List<MediaFile> Assets { get; }

        public MediaFile SelectedMediaFile
        {
            get => selectedMediaFile;
            set
            {
                // Notifies even when the same file is set again.
                selectedMediaFile = value;
                OnPropertyChanged(nameof(SelectedMediaFile));
            }
        }
    }
}
