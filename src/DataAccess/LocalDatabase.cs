using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MarketingMobileApp.Models;
using SQLite;

namespace MarketingMobileApp.DataAccess
{
    public interface ILocalDatabase
    {
        IEnumerable<T> GetAll<T>() where T : new();

        T Get<T>(int id) where T : new();

        T Get<T>(int? id) where T : new();

        void Save<T>(T item);

        void Delete<T>(T item);
    }

    /// <summary>
    /// The app's database file in its data folder, holding the MediaFile and Favorite tables.
    /// </summary>
    public class LocalDatabase : ILocalDatabase, IDisposable
    {
        private readonly SQLiteConnection connection;

        public LocalDatabase()
        {
            connection = new SQLiteConnection(Path.Combine(FileSystemService.DataFolder, "MarketingMobileApp.db3"));
            connection.CreateTable<MediaFile>();
            connection.CreateTable<Favorite>();
        }

        public IEnumerable<T> GetAll<T>() where T : new() => connection.Table<T>().ToList();

        /// <summary>
        /// Null when no row has that id.
        /// </summary>
        public T Get<T>(int id) where T : new() => connection.Find<T>(id);

        public T Get<T>(int? id) where T : new() => id.HasValue ? Get<T>(id.Value) : default(T);

        /// <summary>
        /// Inserts an item whose id is still 0, which assigns its id; updates any other.
        /// </summary>
        public void Save<T>(T item)
        {
            if ((int)connection.GetMapping(typeof(T)).PK.GetValue(item) == 0)
            {
                connection.Insert(item);
            }
            else
            {
                connection.Update(item);
            }
        }

        public void Delete<T>(T item) => connection.Delete(item);

        public void Dispose() => connection.Dispose();
    }

    public interface IFileSystemService
    {
        string FileDirectoryRoot { get; }

        System.Threading.Tasks.Task WriteFileAsync(string path, Stream content);

        void DeleteFile(string path);
    }

    /// <summary>
    /// The documents folder inside the app's data folder.
    /// </summary>
    public class FileSystemService : IFileSystemService
    {
        public static string DataFolder => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

        public string FileDirectoryRoot => Directory.CreateDirectory(Path.Combine(DataFolder, "Documents")).FullName;

        public async System.Threading.Tasks.Task WriteFileAsync(string path, Stream content)
        {
            using (var file = File.Create(path))
            {
                await content.CopyToAsync(file);
            }
        }

        public void DeleteFile(string path) => File.Delete(path);
    }
}
