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
        public static string NewDataFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "sybedex-device-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Starts the app with its data folder, gives it the commands and returns what the device printed.
        /// "until TEXT" is no command: it holds the next ones back until the device has printed TEXT (at most a minute).
        /// </summary>
        public static string RunPackage(TestServer server, string dataFolder, string package, params string[] commands)
        {
            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" --data \"{1}\" --trust \"{2}\"{3}",
                TestServer.Program("Device"), dataFolder, server.CertificateFile, package == null ? "" : " --package " + package))
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            start.EnvironmentVariables["http_proxy"] = "http://127.0.0.1:" + server.Port;
            using (var process = Process.Start(start))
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
    }
}
