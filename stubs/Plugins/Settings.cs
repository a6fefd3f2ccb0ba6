// Stand-in for the Xam.Plugins.Settings plug-in, which NuGet does not serve here: the values are
// kept in a JSON file so that they outlive a restart. The file is the one the environment variable
// APP_SETTINGS_FILE names, else settings.json in the user's local application data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only bool, int, string and DateTime values are offered here, and no method takes a file
    /// name; the plug-in's own interface also covers further value types, takes an optional file
    /// name, and has Remove, Clear and Contains.
    /// </summary>
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        string GetValueOrDefault(string key, string defaultValue);
        DateTime GetValueOrDefault(string key, DateTime defaultValue);
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, DateTime value);
    }
}

namespace Plugin.Settings
{
    public class FileSettings : ISettings
    {
        readonly object gate = new object();

        public static string FilePath =>
            Environment.GetEnvironmentVariable("APP_SETTINGS_FILE") is string path && path.Length > 0
                ? path
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Belvotix.Mobile", "settings.json");

        static Dictionary<string, string> Load(string path)
        {
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        T Get<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (gate)
                return Load(FilePath).TryGetValue(key, out var text) && text != null ? parse(text) : defaultValue;
        }

        bool Set(string key, string text)
        {
            lock (gate)
            {
                var path = FilePath;
                var values = Load(path);
                values[key] = text;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.WriteAllText(path, JsonConvert.SerializeObject(values));
                return true;
            }
        }

        public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue, bool.Parse);
        public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue, t => int.Parse(t, CultureInfo.InvariantCulture));
        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue, t => t);
        public DateTime GetValueOrDefault(string key, DateTime defaultValue) =>
            Get(key, defaultValue, t => DateTime.Parse(t, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));

        public bool AddOrUpdateValue(string key, bool value) => Set(key, value.ToString());
        public bool AddOrUpdateValue(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public bool AddOrUpdateValue(string key, string value) => Set(key, value);
        public bool AddOrUpdateValue(string key, DateTime value) => Set(key, value.ToString("o", CultureInfo.InvariantCulture));
    }

    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }
}
