// Part of the Android stand-in: what the host (the console device, or a test) sets and asks: the app's folders, package and version, starting the app, running its UI thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android.Runtime
{
    public static partial class Host
    {
        private static string _dataFolder;
        private static string _appFolder;
        private static Assembly _appAssembly;
        private static string _packageName;
        private static string _versionName;
        private static int _versionCode;
        private static bool _manifestRead;
        private static int _busy;

        /// <summary>The app's data folder: files, preferences, permissions, the database and the stand-ins' logs.</summary>
        public static string DataFolder
        {
            get { return _dataFolder ?? (DataFolder = Path.Combine(Path.GetTempPath(), "sybedex-data")); }
            set { _dataFolder = Path.GetFullPath(value); Directory.CreateDirectory(_dataFolder); }
        }

        /// <summary>The app assembly (the one with the generated Resource class); by default found among the loaded assemblies.</summary>
        public static Assembly AppAssembly
        {
            get
            {
                return _appAssembly ?? (_appAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => !a.IsDynamic && SafeTypes(a).Any(t => t.Name == "Resource" && t.GetNestedType("Layout") != null)));
            }
            set { _appAssembly = value; }
        }

        /// <summary>Where the app's Resources/, Assets/ and Properties/AndroidManifest.xml are: by default the app assembly's folder.</summary>
        public static string AppFolder
        {
            get { return _appFolder ?? Path.GetDirectoryName(AppAssembly?.Location ?? typeof(Host).Assembly.Location); }
            set { _appFolder = value; }
        }

        /// <summary>The package name: the manifest's, unless the host gives another (a club-specific build).</summary>
        public static string PackageName
        {
            get { ReadManifest(); return _packageName; }
            set { ReadManifest(); _packageName = value; }
        }

        public static string VersionName
        {
            get { ReadManifest(); return _versionName; }
        }

        public static int VersionCode
        {
            get { ReadManifest(); return _versionCode; }
        }

        /// <summary>Where the stand-in tells what happens (screens started, dialogs, other apps, crashes); null keeps it quiet.</summary>
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>True once an uncaught exception on the UI thread has stopped the app.</summary>
        public static bool Stopped => UiThread.Stopped;

        /// <summary>The activity in front; null when none of the app is open.</summary>
        public static Activity TopActivity => OnUi(() => Activity.Top);

        /// <summary>The device's activity stack, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities => OnUi(() => Activity.Running.ToList());

        private static void ReadManifest()
        {
            if (_manifestRead)
                return;
            _manifestRead = true;
            var path = Path.Combine(AppFolder, "Properties", "AndroidManifest.xml");
            if (!File.Exists(path))
                return;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var manifest = XDocument.Load(path).Root;
            _packageName = (string)manifest.Attribute("package");
            _versionName = (string)manifest.Attribute(android + "versionName");
            int.TryParse((string)manifest.Attribute(android + "versionCode"), out _versionCode);
        }

        /// <summary>Does what Android does when the icon is tapped: creates the application (its (IntPtr, JniHandleOwnership) constructor), calls OnCreate, starts the launcher activity.</summary>
        public static void Start(Type applicationType, Type launcherActivity)
        {
            if (_appAssembly == null)
                _appAssembly = applicationType.Assembly;
            UiThread.Start();
            UiThread.Invoke(() =>
            {
                var app = (Application)Activator.CreateInstance(applicationType, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
                try
                {
                    app.OnCreate();
                    Event("application created: " + applicationType.Name);
                    Activity.Launch(new Intent(app, launcherActivity) { Action = Intent.ActionMain }, null, -1);
                }
                catch (Exception e)
                {
                    UiThread.Crash(e);
                }
            });
        }

        /// <summary>Lets the UI thread and background work run until it is quiet: no UI message due, no busy thread-pool thread or download, for a moment. False when still busy after maxSeconds.</summary>
        public static bool RunUntilQuiet(double maxSeconds = 60)
        {
            var deadline = DateTime.UtcNow.AddSeconds(maxSeconds);
            DateTime? quietSince = null;
            while (DateTime.UtcNow < deadline && !UiThread.Stopped)
            {
                ThreadPool.GetMaxThreads(out var maxWorkers, out var maxIo);
                ThreadPool.GetAvailableThreads(out var workers, out var io);
                var idle = UiThread.IsIdle(TimeSpan.FromSeconds(2)) && Volatile.Read(ref _busy) == 0 && workers == maxWorkers && io == maxIo;
                if (!idle)
                    quietSince = null;
                else if (quietSince == null)
                    quietSince = DateTime.UtcNow;
                else if (DateTime.UtcNow - quietSince.Value > TimeSpan.FromMilliseconds(600))
                    return true;
                Thread.Sleep(25);
            }
            return UiThread.Stopped;
        }

        /// <summary>Lets the app run for that long.</summary>
        public static void RunFor(double seconds) => Thread.Sleep(TimeSpan.FromSeconds(seconds));

        /// <summary>Runs the action on the UI thread, after what is queued there now, and waits for it.</summary>
        public static void Invoke(Action action) => UiThread.Invoke(action);

        /// <summary>Counts a background operation of the stand-in (a download) as work for RunUntilQuiet.</summary>
        internal static IDisposable Busy()
        {
            Interlocked.Increment(ref _busy);
            return new BusyToken();
        }

        private class BusyToken : IDisposable
        {
            private int _done;

            public void Dispose()
            {
                if (Interlocked.Exchange(ref _done, 1) == 0)
                    Interlocked.Decrement(ref _busy);
            }
        }

        internal static void Event(string text)
        {
            var output = Output;
            if (output == null)
                return;
            lock (output)
                output.WriteLine("» " + text);
        }

        private static Type[] SafeTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
