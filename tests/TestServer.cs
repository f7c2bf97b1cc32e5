// Starts the replacement for the servers the app calls (stubs/Server) for the tests and points the app's web requests at it.
using System;
using System.Collections.Generic;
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
        readonly List<string> _requests = new List<string>();
        public int Port { get; }
        public string CertificateFile { get; }
        public string UploadFolder { get; }
        public string DataFolder { get; }

        public TestServer() : this(0, null)
        {
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", Port);
        }

        /// <summary>
        /// A server on that port (0: a free one) with that data folder (null: the sample clubs), for the device only.
        /// </summary>
        internal TestServer(int port, string dataFolder)
        {
            string root = RepositoryRoot(), project = Path.Combine(root, "stubs", "Server");
            string exe = Program("Server");
            string work = Path.Combine(Path.GetTempPath(), "sybedex-server-" + Path.GetRandomFileName());
            CertificateFile = Path.Combine(work, "certificate.pem");
            UploadFolder = Path.Combine(work, "uploads");
            DataFolder = dataFolder ?? Path.Combine(project, "data");
            Directory.CreateDirectory(UploadFolder);

            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" --port {4} --data \"{1}\" --cert \"{2}\" --uploads \"{3}\"",
                exe, DataFolder, CertificateFile, UploadFolder, port))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            _process = Process.Start(start);
            var ready = new ManualResetEventSlim();
            int listening = 0;
            _process.OutputDataReceived += (s, e) =>
            {
                if (e.Data != null && listening == 0 && e.Data.StartsWith("Listening on http://127.0.0.1:"))
                {
                    listening = int.Parse(e.Data.Substring("Listening on http://127.0.0.1:".Length).Split(' ')[0]);
                    ready.Set();
                }
                else if (e.Data != null)
                {
                    lock (_requests)
                        _requests.Add(e.Data);
                }
            };
            _process.ErrorDataReceived += (s, e) => { if (e.Data != null) Console.Error.WriteLine("server: " + e.Data); };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            if (!ready.Wait(TimeSpan.FromSeconds(60)))
                throw new Exception("the server did not start");
            Port = listening;

            // Its first answer of each kind takes a while (the JIT): the device would take that pause for a quiet app.
            using (var client = new WebClient { Proxy = new WebProxy("127.0.0.1", Port) })
            {
                foreach (var url in new[] { "http://google.com/", "http://clubapp.example/GetData.aspx?t=api_menuitem", "http://api.clubdata.example/api/proefabbo" })
                    client.DownloadString(url);
            }
        }

        /// <summary>
        /// The requests answered so far, one a line ("GET host/path -> status").
        /// </summary>
        public string[] Requests
        {
            get { lock (_requests) return _requests.ToArray(); }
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
        /// A copy of the sample data in a new temporary folder, for a test to change.
        /// </summary>
        public static string CopyOfSampleData()
        {
            string from = Path.Combine(RepositoryRoot(), "stubs", "Server", "data");
            string to = Path.Combine(Path.GetTempPath(), "sybedex-data-" + Path.GetRandomFileName());
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return to;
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
