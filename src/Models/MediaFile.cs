using System;
using System.IO;
using System.Linq;
using MarketingMobileApp.Resources;
using SQLite;

namespace MarketingMobileApp.Models
{
    /// <summary>
    /// A downloaded document of the content server, kept in the local database.
    /// </summary>
    public class MediaFile
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string VocationName { get; set; }
        public string ContentType { get; set; }
        public string DisplayName { get; set; }
        public string DisplaySubtitle { get; set; }
        public string FileName { get; set; }
        public string Area { get; set; }
        public string Language { get; set; }

        /// <summary>
        /// Where the document's file lies on the device.
        /// </summary>
        public string Path { get; set; }
        public DateTime LastSavedTimeStamp { get; set; }

        /// <summary>
        /// The name of the document's file on the device: one name for each document, so a
        /// replacement overwrites the file it replaces.
        /// </summary>
        public string CreateFileName()
        {
            var name = string.Join("_", new[] { Language, VocationName, ContentType, Area, FileName }.Where(part => !string.IsNullOrEmpty(part)));
            return new string(name.Select(c => System.IO.Path.GetInvalidFileNameChars().Contains(c) || c == '/' || c == '\\' ? '_' : c).ToArray());
        }
    }

    public class Favorite
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Vocation { get; set; }
        public string ContentType { get; set; }
        public string DisplayName { get; set; }
        public int? MediaFileId { get; set; }
        public string RatingModel { get; set; }
        public string RatingVehicle { get; set; }
        public DateTime AddedTimeStamp { get; set; }

        /// <summary>
        /// A new favourite belongs to the content language it was made in.
        /// </summary>
        public string Language { get; set; } = Settings.Language;
    }

    /// <summary>
    /// A document as the content server lists it. FileName is its address on the server.
    /// </summary>
    public class MarketingDocument
    {
        public string DisplayName { get; set; }
        public string Caption { get; set; }
        public string FileName { get; set; }
        public string Area { get; set; }
        public string Language { get; set; }
        public DateTime LastModified { get; set; }
    }
}
