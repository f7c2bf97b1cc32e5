// Part of the Android stand-in: what the host (the console device, or a test) tells it, here the app's data folder.
using System;
using System.IO;

namespace Android.Runtime
{
    public static class Host
    {
        private static string _dataFolder;

        /// <summary>The app's data folder: files, preferences, the database and the stand-ins' logs.</summary>
        public static string DataFolder
        {
            get { return _dataFolder ?? (DataFolder = Path.Combine(Path.GetTempPath(), "sybedex-data")); }
            set { _dataFolder = value; Directory.CreateDirectory(value); }
        }
    }
}
