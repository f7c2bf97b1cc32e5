// Starts the replacement for the servers the app calls (stubs/Server) for the tests and points the app's web requests at it.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace SybeDex.Tests
{
    /// <summary>
    /// Runs stubs/Server on a free loopback port as
    /// a child process, and makes it the proxy of every web request in this process.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        readonly Process _process;
        public int Port { get; }
        public string CertificateFile { get; }
        public string UploadFolder { get; }
        public string DataFolder { get; }

        public TestServer() : this(null)
        {
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", Port);
        }

        /// <summary>
        /// Another server, on a data folder of the test's own, for device runs only: this process's proxy stays as it is.
        /// </summary>
        public static TestServer WithData(string dataFolder)
        {
            return new TestServer(dataFolder);
        }

        TestServer(string dataFolder)
        {
            string root = RepositoryRoot(), project = Path.Combine(root, "stubs", "Server");
            string exe = Program("Server");
            string work = Path.Combine(Path.GetTempPath(), "sybedex-server-" + Path.GetRandomFileName());
            CertificateFile = Path.Combine(work, "certificate.pem");
            UploadFolder = Path.Combine(work, "uploads");
            DataFolder = dataFolder ?? Path.Combine(project, "data");
            Directory.CreateDirectory(UploadFolder);

            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" --port 0 --data \"{1}\" --cert \"{2}\" --uploads \"{3}\"",
                exe, DataFolder, CertificateFile, UploadFolder))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            _process = Process.Start(start);
            var ready = new ManualResetEventSlim();
            int port = 0;
            _process.OutputDataReceived += (s, e) =>
            {
                if (e.Data != null && port == 0 && e.Data.StartsWith("Listening on http://127.0.0.1:"))
                {
                    port = int.Parse(e.Data.Substring("Listening on http://127.0.0.1:".Length).Split(' ')[0]);
                    ready.Set();
                }
            };
            _process.ErrorDataReceived += (s, e) => { if (e.Data != null) Console.Error.WriteLine("server: " + e.Data); };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            if (!ready.Wait(TimeSpan.FromSeconds(60)))
                throw new Exception("the server did not start");
            Port = port;
        }

        static string RepositoryRoot()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "stubs", "Server", "Server.csproj")))
                    return dir.FullName;
            }
            throw new Exception("stubs/Server not found above " + AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// The newest build of a program of stubs/, which the test project has built.
        /// </summary>
        public static string Program(string name)
        {
            var bin = Path.Combine(RepositoryRoot(), "stubs", name, "bin");
            return Directory.GetFiles(bin, name + ".exe", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).First();
        }

        public void Dispose()
        {
            try
            {
                if (!_process.HasExited)
                    _process.Kill();
                _process.WaitForExit(5000);
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
