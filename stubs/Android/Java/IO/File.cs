// Part of the Android stand-in: java.io.File over a path of the host, and IOException.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
        public string Path => AbsolutePath;
        public string Name => System.IO.Path.GetFileName(AbsolutePath);
        public bool Exists() => System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);

        /// <summary>Creates a new empty file named prefix + a unique number + suffix in the folder.</summary>
        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            System.IO.Directory.CreateDirectory(directory.AbsolutePath);
            var random = new System.Random();
            while (true)
            {
                var path = System.IO.Path.Combine(directory.AbsolutePath, prefix + random.Next(100000000, int.MaxValue) + (suffix ?? ".tmp"));
                if (System.IO.File.Exists(path))
                    continue;
                System.IO.File.WriteAllBytes(path, new byte[0]);
                return new File(path);
            }
        }

        public override string ToString() => AbsolutePath;
    }

    public class IOException : System.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }
}
