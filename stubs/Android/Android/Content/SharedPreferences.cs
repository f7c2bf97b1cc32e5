// Part of the Android stand-in: shared preferences, kept as Android keeps them: shared_prefs/NAME.xml in the app's data folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
        void Apply();
    }

    internal class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> Opened = new Dictionary<string, SharedPreferences>();
        private readonly string _path;
        private readonly Dictionary<string, string> _values;

        private SharedPreferences(string path)
        {
            _path = path;
            _values = File.Exists(path)
                ? XDocument.Load(path).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
                : new Dictionary<string, string>();
        }

        internal static ISharedPreferences Open(string name)
        {
            var path = Path.Combine(Android.Runtime.Host.DataFolder, "shared_prefs", name + ".xml");
            lock (Opened)
            {
                if (!Opened.TryGetValue(path, out var preferences))
                    Opened[path] = preferences = new SharedPreferences(path);
                return preferences;
            }
        }

        public string GetString(string key, string defValue)
        {
            lock (_values)
                return _values.TryGetValue(key, out var value) ? value : defValue;
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _preferences;
            private readonly Dictionary<string, string> _changes = new Dictionary<string, string>();

            public Editor(SharedPreferences preferences)
            {
                _preferences = preferences;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                _changes[key] = value;
                return this;
            }

            /// <summary>Writes the changes into the preferences and their file.</summary>
            public bool Commit()
            {
                lock (_preferences._values)
                {
                    foreach (var change in _changes)
                    {
                        if (change.Value == null)
                            _preferences._values.Remove(change.Key);
                        else
                            _preferences._values[change.Key] = change.Value;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(_preferences._path));
                    new XDocument(new XElement("map", _preferences._values.Select(p => new XElement("string", new XAttribute("name", p.Key), p.Value)))).Save(_preferences._path);
                }
                // The result is always true, and a failed write throws from Save, while Android's
                // Commit returns false when the write fails.
                return true;
            }

            /// <summary>
            /// This writes the file at once, before it returns, while Android's Apply updates
            /// memory and writes the file in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}
