using System;
using System.Diagnostics;
using System.IO;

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

        /// <summary>
        /// Starts the app with its data folder, gives it the commands and returns what the device printed.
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
                var output = process.StandardOutput.ReadToEndAsync();
                var log = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
                process.StandardInput.Close();
                if (!process.WaitForExit(180000))
                {
                    process.Kill();
                    throw new TimeoutException("the device did not end:\n" + output.Result);
                }
                LastLog = log.Result;
                return output.Result;
            }
        }

        public static string Run(TestServer server, string dataFolder, params string[] commands)
        {
            return RunPackage(server, dataFolder, null, commands);
        }
    }
}
