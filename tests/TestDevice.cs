using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace SybeDex.Tests
{
    /// <summary>
    /// Runs the app on the console device (stubs/Device) with piped commands, against the test server.
    /// </summary>
    public static class TestDevice
    {
        /// <summary>
        /// What the app wrote to its console in this thread's last run.
        /// </summary>
        [ThreadStatic]
        public static string LastLog;

        public static string NewDataFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "sybedex-device-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        static Process StartDevice(int proxyPort, string certificateFile, string dataFolder, string package)
        {
            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" --data \"{1}\" --trust \"{2}\"{3}",
                TestServer.Program("Device"), dataFolder, certificateFile, package == null ? "" : " --package " + package))
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            start.EnvironmentVariables["http_proxy"] = "http://127.0.0.1:" + proxyPort;
            return Process.Start(start);
        }

        /// <summary>
        /// Starts the app with its data folder, gives it the commands and returns what the device printed.
        /// "until TEXT" is no command: it holds the next ones back until the device has printed TEXT (at most a minute).
        /// </summary>
        public static string RunPackage(TestServer server, string dataFolder, string package, params string[] commands)
        {
            using (var process = StartDevice(server.Port, server.CertificateFile, dataFolder, package))
            {
                var output = new StringBuilder();
                process.OutputDataReceived += (sender, e) => { lock (output) output.Append(e.Data).Append(e.Data == null ? "" : "\n"); };
                process.BeginOutputReadLine();
                var log = process.StandardError.ReadToEndAsync();
                foreach (var command in commands)
                {
                    if (command.StartsWith("until "))
                        WaitFor(output, command.Substring(6));
                    else
                        process.StandardInput.WriteLine(command);
                }
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
                if (!process.WaitForExit(180000))
                {
                    process.Kill();
                    throw new TimeoutException("the device did not end:\n" + Printed(output));
                }
                process.WaitForExit();
                LastLog = log.Result;
                return Printed(output);
            }
        }

        static string Printed(StringBuilder output)
        {
            lock (output)
                return output.ToString();
        }

        static void WaitFor(StringBuilder output, string text)
        {
            for (var waited = 0; waited < 60000 && !Printed(output).Contains(text); waited += 50)
                Thread.Sleep(50);
        }

        public static string Run(TestServer server, string dataFolder, params string[] commands)
        {
            return RunPackage(server, dataFolder, null, commands);
        }

        /// <summary>
        /// Starts the app for a session of commands given one by one, its proxy at that port.
        /// </summary>
        public static Session Start(int proxyPort, string certificateFile, string dataFolder, string package = null)
        {
            return new Session(StartDevice(proxyPort, certificateFile, dataFolder, package));
        }

        public static Session Start(TestServer server, string dataFolder, string package = null)
        {
            return Start(server.Port, server.CertificateFile, dataFolder, package);
        }

        /// <summary>
        /// A running device whose output is read while commands are given, so that a step can wait for what the app shows.
        /// </summary>
        public sealed class Session : IDisposable
        {
            readonly Process _process;
            readonly StringBuilder _output = new StringBuilder();
            int _seen;

            internal Session(Process process)
            {
                _process = process;
                _process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_output) _output.AppendLine(e.Data); };
                _process.ErrorDataReceived += (s, e) => { };
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();
            }

            public string Output
            {
                get { lock (_output) return _output.ToString(); }
            }

            public void Send(params string[] commands)
            {
                foreach (var command in commands)
                    _process.StandardInput.WriteLine(command);
                _process.StandardInput.Flush();
            }

            /// <summary>
            /// Waits until the output after the last text waited for holds this text; returns the output up to it.
            /// </summary>
            public string Await(string text, int seconds = 90)
            {
                var deadline = DateTime.UtcNow.AddSeconds(seconds);
                while (true)
                {
                    lock (_output)
                    {
                        var all = _output.ToString();
                        var at = all.IndexOf(text, _seen, StringComparison.Ordinal);
                        if (at >= 0)
                        {
                            var part = all.Substring(_seen, at + text.Length - _seen);
                            _seen = at + text.Length;
                            return part;
                        }
                    }
                    if (DateTime.UtcNow > deadline)
                        throw new TimeoutException("no \"" + text + "\" in:\n" + Output);
                    Thread.Sleep(50);
                }
            }

            /// <summary>
            /// What the device shows now.
            /// </summary>
            public string Screen()
            {
                Send("screen", "wait 0");
                var part = Await("$ wait 0");
                return part.Substring(part.LastIndexOf("$ screen", StringComparison.Ordinal));
            }

            public void Dispose()
            {
                try
                {
                    Send("quit");
                    _process.StandardInput.Close();
                }
                catch (IOException)
                {
                }
                if (!_process.WaitForExit(20000))
                    _process.Kill();
                _process.Dispose();
            }
        }
    }
}
