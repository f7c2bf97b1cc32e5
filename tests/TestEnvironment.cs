using System.IO;
using Xunit;

namespace SybeDex.Tests
{
    /// <summary>
    /// One data folder for the app's database, preferences and logs in this test run.
    /// </summary>
    public static class TestEnvironment
    {
        static readonly object Lock = new object();
        public static string DataFolder { get; private set; }

        public static void Init()
        {
            lock (Lock)
            {
                if (DataFolder != null)
                    return;
                DataFolder = Path.Combine(Path.GetTempPath(), "sybedex-tests-" + Path.GetRandomFileName());
                Android.Runtime.Host.DataFolder = DataFolder;
            }
        }
    }

    [CollectionDefinition("app", DisableParallelization = true)]
    public class AppCollection
    {
    }
}
