// Part of the Android stand-in: a context whose files live in the host's data folder.
using System.IO;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public Java.IO.File FilesDir
        {
            get
            {
                var path = Path.Combine(Android.Runtime.Host.DataFolder, "files");
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }
    }
}
