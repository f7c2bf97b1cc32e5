// Part of the Android stand-in: Android.OS (Bundle, Build of the device, external storage inside the data folder).
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    /// <summary>
    /// This interface is empty here, whereas Android's Parcelable declares describeContents and
    /// writeToParcel.
    /// </summary>
    public interface IParcelable
    {
    }

    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        internal void Put(string key, object value) => _values[key] = value;
        internal object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;
        internal IEnumerable<KeyValuePair<string, object>> Values => _values;

        public bool ContainsKey(string key) => _values.ContainsKey(key);
        public void PutString(string key, string value) => Put(key, value);
        public string GetString(string key) => Get(key) as string;
        public void PutBoolean(string key, bool value) => Put(key, value);
        public bool GetBoolean(string key) => Get(key) is bool b && b;

        public override string ToString() => "Bundle[{" + string.Join(", ", _values.Select(p => p.Key + "=" + p.Value)) + "}]";
    }

    public enum BuildVersionCodes
    {
        M = 23,
        N = 24,
        O = 26,
        P = 28
    }

    public static class Build
    {
        public static string Manufacturer => "Console";
        public static string Model => "Device";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
            public static string Release => "9";
        }
    }

    public static class Environment
    {
        public static string DirectoryPictures => "Pictures";

        /// <summary>The shared storage of the device is the folder sdcard in the data folder.</summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var path = System.IO.Path.Combine(Android.Runtime.Host.DataFolder, "sdcard", type);
            // Android does not create this folder and leaves that to the caller, but this stub
            // always creates it under the data folder.
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }
}
