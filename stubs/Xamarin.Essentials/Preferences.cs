// Stand-in for Xamarin.Essentials' Preferences, whose served package throws off a phone: typed
// values kept in preferences.xml in the app data folder, so that they survive a restart.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object _lock = new object();

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.xml");

        public static string Get(string key, string defaultValue) => Read(key, "string") ?? defaultValue;

        public static bool Get(string key, bool defaultValue) => Read(key, "boolean") is string value ? bool.Parse(value) : defaultValue;

        public static int Get(string key, int defaultValue) => Read(key, "int") is string value ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;

        public static double Get(string key, double defaultValue) => Read(key, "double") is string value ? double.Parse(value, CultureInfo.InvariantCulture) : defaultValue;

        /// <summary>
        /// A null value is stored here as an empty entry, whereas Xamarin.Essentials removes the
        /// key.
        /// </summary>
        public static void Set(string key, string value) => Write(key, "string", value);

        public static void Set(string key, bool value) => Write(key, "boolean", value ? "true" : "false");

        public static void Set(string key, int value) => Write(key, "int", value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, double value) => Write(key, "double", value.ToString("R", CultureInfo.InvariantCulture));

        private static XDocument Load() => File.Exists(FilePath) ? XDocument.Load(FilePath) : new XDocument(new XElement("map"));

        private static string Read(string key, string type)
        {
            lock (_lock)
            {
                return Load().Root.Elements(type).FirstOrDefault(e => (string)e.Attribute("name") == key)?.Value;
            }
        }

        private static void Write(string key, string type, string value)
        {
            lock (_lock)
            {
                var document = Load();
                document.Root.Elements().Where(e => (string)e.Attribute("name") == key).Remove();
                document.Root.Add(new XElement(type, new XAttribute("name", key), value));
                document.Save(FilePath);
            }
        }
    }
}
