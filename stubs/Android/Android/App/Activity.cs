// Part of the Android stand-in: activities, their lifecycle on the UI thread and the device's activity stack; the attributes an app declares.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    public class Activity : Context
    {
        internal enum State { New, Created, Resumed, Paused, Stopped, Destroyed }

        /// <summary>The activity stack of the device, bottom first.</summary>
        internal static readonly List<Activity> Running = new List<Activity>();

        internal State Lifecycle = State.New;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal readonly Android.Widget.FrameLayout Window;
        private FragmentManager _fragmentManager;

        public Activity()
        {
            Window = new Android.Widget.FrameLayout(this);
        }

        internal static Activity Top => Running.Count == 0 ? null : Running[Running.Count - 1];

        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public FragmentManager FragmentManager => _fragmentManager ?? (_fragmentManager = new FragmentManager(this));

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnLowMemory() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }

        /// <summary>Pops the fragment back stack, else finishes the activity.</summary>
        public virtual void OnBackPressed()
        {
            if (!FragmentManager.PopBackStack())
                Finish();
        }

        public void SetContentView(int layoutResId)
        {
            Window.RemoveAllViews();
            LayoutInflater.From(this).Inflate(layoutResId, Window, true);
        }

        public View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void RunOnUiThread(Action action) => UiThread.Run(action);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void StartActivityForResult(Intent intent, int requestCode) => Launch(intent, this, requestCode);

        public void Finish()
        {
            IsFinishing = true;
            UiThread.Post(() => Remove(this));
        }

        /// <summary>Starts an activity of the app on top of the stack, or opens another app for an intent without one.</summary>
        internal static void Launch(Intent intent, Activity caller, int requestCode)
        {
            // An intent without an activity type always opens an outside app in this stub; Android
            // throws ActivityNotFoundException when no app handles an implicit intent.
            if (intent.ActivityType == null)
            {
                OutsideApp.Open(intent, caller, requestCode);
                return;
            }
            UiThread.Post(() =>
            {
                var previous = Top;
                previous?.MovePaused();
                var activity = (Activity)System.Activator.CreateInstance(intent.ActivityType);
                activity.Intent = intent;
                activity.Caller = caller;
                activity.RequestCode = requestCode;
                Running.Add(activity);
                Host.Event("activity started: " + activity.GetType().Name);
                activity.OnCreate(null);
                activity.Lifecycle = State.Created;
                if (!activity.IsFinishing && activity == Top)
                    activity.MoveResumed();
                if (previous != null && previous != Top)
                {
                    previous.MoveStopped();
                    var attribute = previous.GetType().GetCustomAttributes(typeof(ActivityAttribute), false).OfType<ActivityAttribute>().FirstOrDefault();
                    if (attribute != null && attribute.NoHistory && !previous.IsFinishing)
                        previous.Finish();
                }
            });
        }

        private static void Remove(Activity activity)
        {
            if (!Running.Contains(activity))
                return;
            var wasTop = activity == Top;
            activity.MovePaused();
            Running.Remove(activity);
            Dialog.DismissAll(activity);
            Host.Event("activity finished: " + activity.GetType().Name);
            if (activity.Caller != null && activity.RequestCode >= 0 && Running.Contains(activity.Caller))
                activity.Caller.OnActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            if (wasTop && Top != null && !OutsideApp.IsOpen)
                Top.MoveResumed();
            activity.MoveStopped();
            activity.FragmentManager.DestroyAll();
            activity.OnDestroy();
            activity.Lifecycle = State.Destroyed;
            if (Running.Count == 0)
                Host.Event("the app has no screen open any more (home screen)");
        }

        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        internal void RequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) => OnRequestPermissionsResult(requestCode, permissions, grantResults);

        internal void MoveResumed()
        {
            if (Lifecycle == State.Resumed || Lifecycle == State.Destroyed)
                return;
            // Coming back from Stopped, this stub calls OnStart then OnResume. Android calls
            // onRestart first, and this class has no OnRestart.
            if (Lifecycle != State.Paused)
                OnStart();
            OnResume();
            Lifecycle = State.Resumed;
            FragmentManager.Dispatch(f => f.OnResume());
            UiThread.Post(() =>
            {
                if (this == Top && Lifecycle == State.Resumed)
                {
                    OnWindowFocusChanged(true);
                    Window.DispatchWindowFocusChanged(true);
                }
            });
        }

        internal void MovePaused()
        {
            if (Lifecycle != State.Resumed)
                return;
            // Fragments get no pause call here, unlike Android, which pauses added fragments along
            // with their activity.
            OnPause();
            Lifecycle = State.Paused;
        }

        internal void MoveStopped()
        {
            MovePaused();
            if (Lifecycle != State.Paused)
                return;
            // No OnStop callback exists in this stub; Android calls onStop at this point.
            Lifecycle = State.Stopped;
        }

        internal void SendBackKey() => OnBackPressed();
    }

    /// <summary>The other app an intent opened (share, mail, browser, maps, settings, camera, gallery): shown on the device until Back or a picked file answers it.</summary>
    internal static class OutsideApp
    {
        internal static Intent Intent;
        internal static Activity Caller;
        internal static int RequestCode = -1;

        internal static bool IsOpen => Intent != null;

        /// <summary>The intent a chooser wraps, else the intent itself.</summary>
        internal static Intent Target => Intent?.Action == Intent.ActionChooser ? Intent.GetParcelableExtra(Intent.ExtraIntent) as Intent ?? Intent : Intent;

        internal static bool WantsFile
        {
            get
            {
                var action = Target?.Action;
                return RequestCode >= 0 && (action == Intent.ActionGetContent
                    || action == Android.Provider.MediaStore.ActionImageCapture || action == Android.Provider.MediaStore.ActionVideoCapture);
            }
        }

        internal static void Open(Intent intent, Activity caller, int requestCode)
        {
            UiThread.Post(() =>
            {
                Activity.Top?.MoveStopped();
                Intent = intent;
                Caller = caller;
                RequestCode = requestCode;
                Host.LastOutsideApp = Host.Describe(intent);
                Host.Event("outside app: " + Host.Describe(intent) + (WantsFile ? " (answer with: pick FILE)" : ""));
            });
        }

        /// <summary>Back to the app, with the answer for a caller that waits for one.</summary>
        internal static void Close(Result result, Intent data)
        {
            var caller = Caller;
            var code = RequestCode;
            Intent = null;
            Caller = null;
            RequestCode = -1;
            if (caller != null && code >= 0 && Activity.Running.Contains(caller))
                caller.DeliverResult(code, result, data);
            Activity.Top?.MoveResumed();
        }
    }

    /// <summary>
    /// Only these four properties exist here. Xamarin.Android's ActivityAttribute also has Label,
    /// Icon and many more.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    /// <summary>
    /// This attribute is empty in this stub. Xamarin.Android's version carries properties such as
    /// Label, Icon and Theme.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class UsesPermissionAttribute : Attribute
    {
        public UsesPermissionAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
