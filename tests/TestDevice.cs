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
        /// "until TEXT" is no command: it holds the next ones back until the device has printed TEXT.
        /// </summary>
        public static string RunPackage(TestServer server, string dataFolder, string package, params string[] commands)
        {
            using (var device = Start(server, dataFolder, package))
            {
                foreach (var command in commands)
                {
                    if (command.StartsWith("until "))
                        device.Await(command.Substring(6), 60);
                    else
                        device.Send(command);
                }
                device.End();
                LastLog = device.Log;
                return device.Output;
            }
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
            readonly StringBuilder _log = new StringBuilder();
            int _seen;

            internal Session(Process process)
            {
                _process = process;
                _process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_output) _output.AppendLine(e.Data); };
                _process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (_log) _log.AppendLine(e.Data); };
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();
            }

            public string Output
            {
                get { lock (_output) return _output.ToString(); }
            }

            /// <summary>
            /// What the app wrote to its console.
            /// </summary>
            public string Log
            {
                get { lock (_log) return _log.ToString(); }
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

            /// <summary>
            /// Quits the app and waits until the device has ended and all its output is read.
            /// </summary>
            public void End()
            {
                if (_process.HasExited)
                    return;
                try
                {
                    Send("quit");
                    _process.StandardInput.Close();
                }
                catch (IOException)
                {
                }
                if (!_process.WaitForExit(180000))
                {
                    _process.Kill();
                    throw new TimeoutException("the device did not end:\n" + Output);
                }
                _process.WaitForExit();
            }

            public void Dispose()
            {
                End();
                _process.Dispose();
            }
        }
    }
}
