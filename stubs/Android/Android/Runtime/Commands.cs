// Part of the Android stand-in: what a person does and sees on the device: the screen as text, taps, list items, pages, drags, pulls, Back, dialogs, permissions, picked files, the position.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace Android.Runtime
{
    public static partial class Host
    {
        /// <summary>The open dialog's title, message, buttons and items; null when none is open.</summary>
        public static string OpenDialog => OnUi(() => Dialog.Visible != null ? Describe(Dialog.Visible) : null);

        /// <summary>The permissions a request waits for; null when none waits.</summary>
        public static string[] PendingPermissions => OnUi(() => Permissions.Pending?.Names);

        /// <summary>The other app in front of the app (action, data, extras); null when the app is in front.</summary>
        public static string OutsideAppInFront => OnUi(() => OutsideApp.IsOpen ? Describe(OutsideApp.Intent) : null);

        /// <summary>The camera or gallery that waits for a picked file; null when none waits.</summary>
        public static string PendingPick => OnUi(() => OutsideApp.WantsFile ? Describe(OutsideApp.Intent) : null);

        /// <summary>The last other app an intent opened; null before any.</summary>
        public static string LastOutsideApp { get; internal set; }

        /// <summary>The device's position ("lat,lon"), or null while location is off or unknown.</summary>
        public static string Location => LocationManager.Device.Position == null ? null : LocationManager.Device.Position.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + LocationManager.Device.Position.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>What the person sees: the top activity's visible views as an indented tree, then the dialog, permission request, other app and toast in front of it.</summary>
        public static string Screen()
        {
            return OnUi(() =>
            {
                var text = new StringBuilder();
                var top = Activity.Top;
                if (top == null)
                    text.AppendLine(UiThread.Stopped ? "(the app has stopped)" : "(home screen: no activity of the app is open)");
                else
                {
                    text.AppendLine("activity " + top.GetType().Name);
                    foreach (var child in top.Window.ScreenChildren())
                        Print(text, child.Value, null, 1);
                }
                var dialog = Dialog.Visible;
                if (dialog != null)
                {
                    text.AppendLine("dialog " + Describe(dialog));
                    if (dialog.Content != null)
                        foreach (var child in dialog.Content.ScreenChildren())
                            Print(text, child.Value, null, 1);
                }
                if (Permissions.Pending != null)
                    text.AppendLine("permission request: " + string.Join(", ", Permissions.Pending.Names) + " (grant | deny)");
                if (OutsideApp.IsOpen)
                    text.AppendLine("outside app: " + Describe(OutsideApp.Intent) + (OutsideApp.WantsFile ? " (pick FILE)" : ""));
                if (Toast.Current != null && DateTime.UtcNow < Toast.Until)
                    text.AppendLine("toast \"" + Toast.Current.Text + "\"");
                return text.ToString();
            });
        }

        private static void Print(StringBuilder text, View view, string label, int depth)
        {
            if (view.Visibility != ViewStates.Visible)
                return;
            var line = new StringBuilder(new string(' ', depth * 2));
            if (label != null)
                line.Append(label).Append(": ");
            line.Append(view.GetType().Name);
            var id = IdName(view.Id);
            if (id != null)
                line.Append(' ').Append(id);
            var details = view.Describe();
            if (details.Length > 0)
                line.Append(' ').Append(details);
            text.AppendLine(line.ToString());
            foreach (var child in view.ScreenChildren())
                Print(text, child.Value, child.Key, depth + 1);
        }

        /// <summary>The visible views in the order the screen prints them.</summary>
        private static IEnumerable<View> Shown(View view)
        {
            if (view.Visibility != ViewStates.Visible)
                yield break;
            yield return view;
            foreach (var child in view.ScreenChildren())
                foreach (var shown in Shown(child.Value))
                    yield return shown;
        }

        internal static string IdName(int id) => id == -1 ? null : AppResources.Name("Id", id);

        /// <summary>The n-th (from 1) visible view with that id name on the top activity, which must be in front.</summary>
        private static View Find(string idName, int n = 1)
        {
            if (Activity.Top == null)
                throw new HostException("no activity of the app is open");
            if (Permissions.Pending != null)
                throw new HostException("a permission request is in front (grant | deny)");
            if (OutsideApp.IsOpen)
                throw new HostException("another app is in front (back" + (OutsideApp.WantsFile ? " | pick FILE" : "") + ")");
            if (Dialog.Visible != null)
                throw new HostException("a dialog is in front (dialog positive | negative | N, or back)");
            var matches = Shown(Activity.Top.Window).Where(v => IdName(v.Id) == idName).ToList();
            if (matches.Count == 0)
                matches = Shown(Activity.Top.Window).Where(v => string.Equals(IdName(v.Id), idName, StringComparison.OrdinalIgnoreCase)).ToList();
            if (matches.Count < n || n < 1)
                throw new HostException(matches.Count == 0 ? "no visible view with id " + idName : "only " + matches.Count + " visible views with id " + idName);
            return matches[n - 1];
        }

        private static string Name(View view) => view.GetType().Name + " " + IdName(view.Id);

        /// <summary>A finger down and up on the view: touch listeners, clickable views and lists (a row's item click) on the way up to the root answer it.</summary>
        public static void Tap(string id, int n = 1)
        {
            UiThread.Invoke(() =>
            {
                var view = Find(id, n);
                View from = null;
                for (var v = view; v != null; from = v, v = v.ParentGroup)
                {
                    if (v.TouchListener != null && v.TouchListener.OnTouch(v, new MotionEvent(MotionEventActions.Down, 0)))
                    {
                        v.TouchListener.OnTouch(v, new MotionEvent(MotionEventActions.Up, 0));
                        return;
                    }
                    if (v.HandleTap(from))
                        return;
                }
                Event("nothing reacts to a tap on " + Name(view));
            });
        }

        /// <summary>Clicks row POS of a list, or selects item POS of a spinner.</summary>
        public static void Item(string id, int position)
        {
            UiThread.Invoke(() =>
            {
                var list = Find(id) as AdapterView ?? throw new HostException(id + " is no list or spinner");
                if (list is Spinner spinner)
                {
                    var count = spinner.Adapter?.Count ?? 0;
                    if (position < 0 || position >= count)
                        throw new HostException("the spinner has no item " + position + " (it has " + count + ")");
                    spinner.SetSelection(position);
                }
                else
                    list.PerformItemClick(position);
            });
        }

        /// <summary>Shows page POS of a pager.</summary>
        public static void Page(string id, int position)
        {
            UiThread.Invoke(() =>
            {
                var pager = Find(id) as Android.Support.V4.View.ViewPager ?? throw new HostException(id + " is no pager");
                var count = pager.Adapter?.Count ?? 0;
                if (position < 0 || position >= count)
                    throw new HostException("the pager has no page " + position + " (it has " + count + ")");
                pager.SetCurrentItem(position, true);
            });
        }

        /// <summary>A finger from x=FROM to x=TO on the view (Down, Move, Up) to the first view on the way up that follows touches.</summary>
        public static void Drag(string id, float from, float to)
        {
            UiThread.Invoke(() =>
            {
                var view = Find(id);
                var target = view;
                while (target != null && target.TouchListener == null)
                    target = target.ParentGroup;
                if (target == null)
                    throw new HostException(Name(view) + " does not follow a finger");
                target.TouchListener.OnTouch(target, new MotionEvent(MotionEventActions.Down, from));
                target.TouchListener.OnTouch(target, new MotionEvent(MotionEventActions.Move, (from + to) / 2));
                target.TouchListener.OnTouch(target, new MotionEvent(MotionEventActions.Move, to));
                target.TouchListener.OnTouch(target, new MotionEvent(MotionEventActions.Up, to));
            });
        }

        /// <summary>Pulls a swipe-to-refresh view down.</summary>
        public static void Refresh(string id)
        {
            UiThread.Invoke(() =>
            {
                var layout = Find(id) as Android.Support.V4.Widget.SwipeRefreshLayout ?? throw new HostException(id + " is no swipe-to-refresh view");
                if (!layout.Pull())
                    Event(id + " does not refresh: its content can still scroll up");
            });
        }

        /// <summary>The Back key: answers a permission request with deny, leaves another app, cancels a dialog, or goes to the top activity.</summary>
        public static void Back()
        {
            UiThread.Invoke(() =>
            {
                if (Permissions.Pending != null)
                    Permissions.Answer(false);
                else if (OutsideApp.IsOpen)
                    OutsideApp.Close(Result.Canceled, null);
                else if (Dialog.Visible != null)
                {
                    if (Dialog.Visible.Cancelable)
                        Dialog.Visible.Dismiss();
                    else
                        Event("the dialog cannot be cancelled");
                }
                else if (Activity.Top != null)
                    Activity.Top.SendBackKey();
            });
        }

        /// <summary>Presses the open dialog's "positive" or "negative" button, or picks item N of its list.</summary>
        public static void AnswerDialog(string answer)
        {
            UiThread.Invoke(() =>
            {
                var dialog = Dialog.Visible ?? throw new HostException("no dialog is open");
                if (answer == "positive")
                    dialog.Press(AlertDialog.Positive);
                else if (answer == "negative")
                    dialog.Press(AlertDialog.Negative);
                else if (int.TryParse(answer, out var item))
                    dialog.Press(item);
                else
                    throw new HostException("answer a dialog with positive, negative or an item number");
            });
        }

        /// <summary>Grants or denies the waiting permission request (a grant is kept in the data folder).</summary>
        public static void AnswerPermission(bool grant) => UiThread.Invoke(() => Permissions.Answer(grant));

        /// <summary>Answers the waiting camera (the file becomes its output) or gallery (the file is the chosen one).</summary>
        public static void Pick(string file)
        {
            UiThread.Invoke(() =>
            {
                if (!OutsideApp.WantsFile)
                    throw new HostException("no camera or gallery waits for a file");
                if (!File.Exists(file))
                    throw new HostException("no file " + file);
                var target = OutsideApp.Target;
                var path = Path.GetFullPath(file);
                if (target.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput) is Android.Net.Uri output && output.Path != null)
                {
                    File.Copy(path, output.Path, true);
                    path = output.Path;
                }
                OutsideApp.Close(Result.Ok, new Intent { Data = Android.Net.Uri.FromFile(new Java.IO.File(path)) });
            });
        }

        /// <summary>The device is at that position, with location services on.</summary>
        public static void SetLocation(double latitude, double longitude) => UiThread.Invoke(() => LocationManager.Device.Set(latitude, longitude));

        /// <summary>Location services off.</summary>
        public static void LocationOff() => UiThread.Invoke(() => LocationManager.Device.Set(null, null));

        internal static string Describe(Intent intent)
        {
            if (intent.Action == Intent.ActionChooser && intent.GetParcelableExtra(Intent.ExtraIntent) is Intent target)
                return "chooser \"" + intent.GetStringExtra(Intent.ExtraTitle) + "\" for " + Describe(target);
            var parts = new List<string> { "action " + (intent.Action ?? intent.ActivityType?.Name) };
            if (intent.Data != null)
                parts.Add("data " + intent.Data);
            if (intent.Type != null)
                parts.Add("type " + intent.Type);
            if (intent.ExtraValues.Values.Any())
                parts.Add("extras {" + string.Join(", ", intent.ExtraValues.Values.Select(p => p.Key + "=" + p.Value)) + "}");
            return string.Join(", ", parts);
        }

        internal static string Describe(Dialog dialog)
        {
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(dialog.Title))
                parts.Add("title \"" + dialog.Title + "\"");
            if (!string.IsNullOrEmpty(dialog.Message))
                parts.Add("message \"" + dialog.Message + "\"");
            if (dialog.Items.Count > 0)
                parts.Add("items " + string.Join(", ", dialog.Items.Select((item, i) => i + " \"" + item + "\"")));
            parts.AddRange(dialog.Buttons);
            if (dialog is ProgressDialog)
                parts.Add("(progress)");
            return string.Join(", ", parts);
        }

        private static T OnUi<T>(Func<T> read)
        {
            var result = default(T);
            UiThread.Invoke(() => result = read());
            return result;
        }
    }
}
