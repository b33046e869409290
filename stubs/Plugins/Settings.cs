// Stand-in for Plugin.Settings: a real key/value store, kept as a JSON file (Settings.json) in the
// app's data folder (Environment.SpecialFolder.MyDocuments, read at each call).
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, bool value);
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
        private static readonly object Gate = new object();

        private static string FilePath() =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Settings.json");

        private static JObject Load(string path) =>
            File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();

        private static T Get<T>(string key, T defaultValue)
        {
            lock (Gate)
            {
                var token = Load(FilePath())[key];
                if (token == null || token.Type == JTokenType.Null) return defaultValue;
                try { return token.ToObject<T>(); }
                catch (Exception) { return defaultValue; }
            }
        }

        private static bool Set(string key, object value)
        {
            lock (Gate)
            {
                var path = FilePath();
                var all = Load(path);
                var token = value == null ? null : JToken.FromObject(value);
                if (JToken.DeepEquals(all[key], token)) return false;
                if (token == null) all.Remove(key); else all[key] = token;
                var folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
                File.WriteAllText(path, all.ToString(Formatting.Indented));
                return true;
            }
        }

        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);
        public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue);
        public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);
        public bool AddOrUpdateValue(string key, string value) => Set(key, value);
        public bool AddOrUpdateValue(string key, int value) => Set(key, value);
        public bool AddOrUpdateValue(string key, bool value) => Set(key, value);
    }
}
