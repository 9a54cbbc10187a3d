/*
 * Base page that gives asset pages shared helpers over the local database. It checks, adds and
 * removes favorites, recovers from documents missing on the device, and reloads a stored
 * MediaFile. Each helper opens its own LocalDatabase in a using block, so no connection is shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using MarketingMobileApp.Controls;
using MarketingMobileApp.DataAccess;
using MarketingMobileApp.Models;
using MarketingMobileApp.Resources;
using MarketingMobileApp.Sharing;

namespace MarketingMobileApp.Views
{
	public class AssetViewingPage : NavigationBarPage
	{
		protected internal static bool IsAssetFavorited(MediaFile asset)
		{
			if (asset == null)
				return false;

			using (var localDb = new LocalDatabase())
			{
				return localDb.GetAll<Favorite>().Any(favorite => favorite.MediaFileId == asset.Id);
			}
		}

		protected internal static void SaveAssetFavorite(MediaFile asset)
		{
			// Returns early when a favorite with this asset's Id already exists, so repeated saves
			// add no duplicates.
			if (IsAssetFavorited(asset))
				return;

			using (var localDb = new LocalDatabase())
			{
				localDb.Save(new Favorite
				{
					Vocation = asset.VocationName,
					AddedTimeStamp = DateTime.UtcNow,
					ContentType = asset.ContentType,
					DisplayName = asset.DisplayName,
					MediaFileId = asset.Id,
					Language = asset.Language
				});
			}
		}

		protected internal static void DeleteAssetFavorite(MediaFile asset)
		{
			using (var localDb = new LocalDatabase())
			{
				// Only the first favorite with a matching MediaFileId is deleted, and nothing
				// happens when there is none.
				var favoriteToDelete = localDb.GetAll<Favorite>().FirstOrDefault(fav => fav.MediaFileId == asset.Id);

				if (favoriteToDelete != null)
				{
					localDb.Delete(favoriteToDelete);
				}
			}
		}

		protected async void AlertMissingDocument(MediaFile assetFile)
		{
			// Does nothing unless the user answers Yes.
			if (!await DisplayAlert(Strings.DocumentMissingTitle, Strings.DocumentMissingText, Strings.Yes, Strings.No))
			{
				return;
			}

			var deviceService = DependencyService.Get<IDeviceCapabilityService>();

			using (var localDb = new LocalDatabase())
			{
				var missingAssets = new List<MediaFile>();
				// Every stored MediaFile is checked on the device one awaited call at a time, and
				// the missing ones are collected before any is saved.
				foreach (var asset in localDb.GetAll<MediaFile>())
				{
					var exists = await deviceService.DoesDocumentExistAsync(asset);
					if (!exists)
					{
						missingAssets.Add(asset);
					}
				}

				foreach (var missingAsset in missingAssets)
				{
					// Resetting LastSavedTimeStamp to DateTime.MinValue marks the file as never
					// saved.
					missingAsset.LastSavedTimeStamp = DateTime.MinValue;
					localDb.Save(missingAsset);
				}
			}

			// Make sure the next sync happens today
			Settings.LastContentUpdateUtc = DateTime.UtcNow.Subtract(TimeSpan.FromDays(Settings.DaysBetweenUpdatePolling + 1));

			// Check if there's any new updates
			((App)App.Current).CheckForContentUpdates(true);
		}

		protected MediaFile RefreshMediaFile(MediaFile original)
		{
			using (var localDb = new LocalDatabase())
			{
				// Matches on five descriptive fields rather than Id and returns the first match,
				// or null if the record no longer exists.
				return localDb.GetAll<MediaFile>()
					.Where(file =>
						file.VocationName == original.VocationName &&
						file.ContentType == original.ContentType &&
						file.FileName == original.FileName &&
						file.DisplayName == original.DisplayName &&
						file.Language == original.Language)
					.FirstOrDefault();
			}
		}
	}
}
