/*
 * Treats a media file as a video when its file name's extension is in the list, compared
 * case-insensitively, so "Clip.MP4" counts; a null name never counts.
 */
using System;
using System.IO;
using System.Linq;
using MarketingMobileApp.Models;

namespace MarketingMobileApp.UpdateService
{
    public static class Extensions
    {
        private static readonly string[] VideoExtensions = { ".mp4", ".m4v", ".mov", ".wmv", ".avi" };

        public static bool IsVideo(this MediaFile mediaFile) =>
            VideoExtensions.Contains(Path.GetExtension(mediaFile.FileName ?? string.Empty), StringComparer.OrdinalIgnoreCase);
    }
}
