// Part of the Android stand-in: Context (files, preferences, services, resources and starting activities), Intent and the dialog click arguments.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.OS;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";

        public Java.IO.File FilesDir
        {
            get
            {
                var path = Path.Combine(Android.Runtime.Host.DataFolder, "files");
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }

        public Context ApplicationContext => Application.Context;
        public string PackageName => Android.Runtime.Host.PackageName;
        public Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();
        public Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;
        public Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        /// <summary>The layout inflater for this context, or the device's one location manager.</summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case LayoutInflaterService: return Android.Views.LayoutInflater.From(this);
                case LocationService: return Android.Locations.LocationManager.Device;
                // Any other service name gives null in this stub, while Android returns its
                // service for names such as window or connectivity.
                default: return null;
            }
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public void StartActivity(Intent intent) => Activity.Launch(intent, this as Activity, -1);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        /// <summary>No app of the device listens to broadcasts; the media scanner's is noted.</summary>
        public void SendBroadcast(Intent intent) => Android.Runtime.Host.Event("broadcast: " + Android.Runtime.Host.Describe(intent));
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    public class ComponentName : Java.Lang.Object
    {
        internal ComponentName(string name)
        {
            ClassName = name;
        }

        public string ClassName { get; }
    }

    public class DialogClickEventArgs : EventArgs
    {
        internal DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        internal const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        internal const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        internal const string ExtraIntent = "android.intent.extra.INTENT";
        internal const string ExtraTitle = "android.intent.extra.TITLE";

        internal readonly Bundle ExtraValues = new Bundle();

        public Intent()
        {
        }

        /// <summary>
        /// The context is ignored here, while Android takes the package name for the intent's
        /// component from it.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            ActivityType = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>The app's activity this intent starts; null for another app.</summary>
        internal Type ActivityType { get; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.ExtraValues.Put(ExtraIntent, target);
            chooser.ExtraValues.Put(ExtraTitle, title);
            return chooser;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        /// <summary>
        /// Unlike Android, setting the data leaves any type set before in place, while Android's
        /// SetData clears it.
        /// </summary>
        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        /// <summary>
        /// Unlike Android, setting the type leaves any data set before in place, while Android's
        /// SetType clears it.
        /// </summary>
        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        private Intent Put(string name, object value)
        {
            ExtraValues.Put(name, value);
            return this;
        }

        public string GetStringExtra(string name) => ExtraValues.Get(name) as string;
        public bool GetBooleanExtra(string name, bool defaultValue) => ExtraValues.Get(name) is bool b ? b : defaultValue;
        internal IParcelable GetParcelableExtra(string name) => ExtraValues.Get(name) as IParcelable;

        /// <summary>The device has an app for every intent: the app's own activity, or another app.</summary>
        public ComponentName ResolveActivity(Android.Content.PM.PackageManager packageManager) => new ComponentName(ActivityType?.FullName ?? Action);
    }
}
