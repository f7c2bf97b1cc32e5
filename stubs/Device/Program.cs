// The console device: it does the phone's part for the app (creates the application, opens the launcher activity, runs the UI thread) and reads a person's commands from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Android.App;
using Android.Runtime;

namespace Device
{
    public static class Program
    {
        private const string Usage = "usage: mono Device.exe [--data DIR] [--package NAME] [--trust CERTFILE] < commands";

        private const string Help =
            "commands: screen | tap ID [N] | item ID POS | page ID POS | drag ID FROM TO | refresh ID | back\n" +
            "          dialog positive|negative|N | grant | deny | pick FILE | location LAT LON | location off\n" +
            "          wait [SECONDS] | quit";

        public static int Main(string[] args)
        {
            string data = null, package = null, trust = null;
            for (var i = 0; i < args.Length; i++)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data": data = value; i++; break;
                    case "--package": package = value; i++; break;
                    case "--trust": trust = value; i++; break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
                if (value == null)
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
            }

            // The device's own lines go to standard output; what the app writes to the console goes to standard error, as to a phone's log.
            var output = Console.Out;
            Console.SetOut(Console.Error);
            Host.Output = output;

            if (data != null)
                Host.DataFolder = data;
            if (trust != null)
                Trust(trust);

            var app = Assembly.Load("SybeDex");
            Host.AppAssembly = app;
            if (package != null)
                Host.PackageName = package;
            var types = app.GetTypes();
            var applicationType = types.Single(t => t.GetCustomAttributes(typeof(ApplicationAttribute), false).Any());
            // Single throws unless exactly one type in the app's assembly carries an
            // ActivityAttribute with MainLauncher set, so the device starts only with a single
            // launcher activity. Android itself accepts an app with several launcher activities
            // and shows each as its own entry in the launcher.
            var launcher = types.Single(t => t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher));

            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                lock (output)
                    output.WriteLine("* FATAL EXCEPTION in a background thread, the app has stopped: " + e.ExceptionObject);
                output.Flush();
            };

            output.WriteLine("device: " + Host.PackageName + " " + Host.VersionName + ", data folder " + Host.DataFolder);
            Host.Start(applicationType, launcher);

            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (Console.IsInputRedirected)
                {
                    lock (output)
                        output.WriteLine("$ " + line);
                }
                var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words[0] == "quit")
                    break;
                try
                {
                    var answer = Run(words);
                    if (answer != null)
                    {
                        lock (output)
                            output.Write(answer);
                    }
                }
                catch (HostException e)
                {
                    lock (output)
                        output.WriteLine("! " + e.Message);
                }
                catch (FormatException)
                {
                    lock (output)
                        output.WriteLine("! " + Help);
                }
                output.Flush();
            }
            output.Flush();
            Console.Error.Flush();
            // The app's work still under way ends with it, as when a phone closes an app. Mono's own shutdown
            // (after Main, and in Environment.Exit) could wait for that work, so the process ends without it.
            _exit(Host.Stopped ? 1 : 0);
            return 0;
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern void _exit(int status);

        /// <summary>Does one command; gives back what it prints, if anything.</summary>
        private static string Run(string[] words)
        {
            string Arg(int i) => i < words.Length ? words[i] : throw new FormatException();
            int Int(int i) => int.Parse(Arg(i), CultureInfo.InvariantCulture);
            double Number(int i) => double.Parse(Arg(i), CultureInfo.InvariantCulture);

            switch (words[0])
            {
                case "screen":
                    return Host.Screen();
                case "tap":
                    Host.Tap(Arg(1), words.Length > 2 ? Int(2) : 1);
                    return null;
                case "item":
                    Host.Item(Arg(1), Int(2));
                    return null;
                case "page":
                    Host.Page(Arg(1), Int(2));
                    return null;
                case "drag":
                    Host.Drag(Arg(1), (float)Number(2), (float)Number(3));
                    return null;
                case "refresh":
                    Host.Refresh(Arg(1));
                    return null;
                case "back":
                    Host.Back();
                    return null;
                case "dialog":
                    Host.AnswerDialog(Arg(1));
                    return null;
                case "grant":
                case "deny":
                    Host.AnswerPermission(words[0] == "grant");
                    return null;
                case "pick":
                    Arg(1);
                    Host.Pick(string.Join(" ", words.Skip(1)));
                    return null;
                case "location":
                    if (Arg(1) == "off")
                        Host.LocationOff();
                    else
                        Host.SetLocation(Number(1), Number(2));
                    return null;
                case "wait":
                    if (words.Length > 1)
                    {
                        Host.RunFor(Number(1));
                        return null;
                    }
                    return Host.RunUntilQuiet() ? null : "(still busy after 60 seconds)\n";
                default:
                    throw new FormatException();
            }
        }

        /// <summary>Trusts TLS server certificates equal to the one in the file (DER or PEM), as a tester's phone trusts its proxy.</summary>
        private static void Trust(string file)
        {
            var bytes = File.ReadAllBytes(file);
            var text = System.Text.Encoding.ASCII.GetString(bytes);
            var begin = text.IndexOf("-----BEGIN CERTIFICATE-----", StringComparison.Ordinal);
            if (begin >= 0)
            {
                var body = text.Substring(begin + 27);
                body = body.Substring(0, body.IndexOf("-----END CERTIFICATE-----", StringComparison.Ordinal));
                bytes = Convert.FromBase64String(string.Concat(body.Where(c => !char.IsWhiteSpace(c))));
            }
            var trusted = new X509Certificate2(bytes).RawData;
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
                errors == System.Net.Security.SslPolicyErrors.None || (certificate != null && certificate.GetRawCertData().SequenceEqual(trusted));
        }
    }
}
