// Stand-in for Plugin.Settings (Xam.Plugins.Settings), which is not served here.
// CrossSettings.Current is a key/value store kept in a file in the app's data folder, so values
// survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);

        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    internal class FileSettings : ISettings
    {
        private static readonly object FileLock = new object();

        // Read on each call, so the store follows the data folder the process is given.
        private static string FilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            "settings.txt");

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            if (!Read().TryGetValue(key, out var text))
            {
                return defaultValue;
            }

            if (typeof(T) == typeof(DateTime))
            {
                return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (FileLock)
            {
                var values = Read();
                values[key] = value is DateTime date ? date.ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
                // Each change rewrites the whole store to one file, whereas the plugin keeps
                // values in the platform's preferences store (SharedPreferences on Android,
                // NSUserDefaults on iOS).
                File.WriteAllLines(FilePath, values.Select(v => v.Key + "=" + v.Value));
            }
            return true;
        }

        private static Dictionary<string, string> Read()
        {
            lock (FileLock)
            {
                return File.Exists(FilePath)
                    ? File.ReadAllLines(FilePath).Select(line => line.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1])
                    : new Dictionary<string, string>();
            }
        }
    }
}
