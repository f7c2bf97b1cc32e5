// Part of the Android stand-in: dialogs (AlertDialog and its Builder, ProgressDialog) and Toast, shown on the device's screen over their activity.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Dialog : Java.Lang.Object
    {
        /// <summary>The open dialogs, oldest first.</summary>
        internal static readonly List<Dialog> Open = new List<Dialog>();

        internal readonly Context Owner;
        internal string Title;
        internal string Message;
        internal bool Cancelable = true;
        internal View Content;

        /// <summary>
        /// The constructor is internal in this stub, so app code cannot create a plain Dialog;
        /// Android's Dialog(Context) constructor is public.
        /// </summary>
        internal Dialog(Context context)
        {
            Owner = context;
        }

        public Android.Views.Window Window { get; } = new Android.Views.Window();

        internal bool IsShowing => Open.Contains(this);

        public void Show()
        {
            UiThread.Run(() =>
            {
                if (IsShowing)
                    return;
                Open.Add(this);
                Host.Event("dialog shown: " + Host.Describe(this));
            });
        }

        public void Dismiss()
        {
            UiThread.Run(() =>
            {
                if (Open.Remove(this))
                    Host.Event("dialog closed");
            });
        }

        public void SetContentView(int layoutResId)
        {
            var frame = new Android.Widget.FrameLayout(Owner);
            LayoutInflater.From(Owner).Inflate(layoutResId, frame, true);
            Content = frame;
        }

        /// <summary>The dialog the person sees: the newest one over the top activity.</summary>
        internal static Dialog Visible => Open.LastOrDefault(d => d.Owner == Activity.Top || !(d.Owner is Activity));

        internal static void DismissAll(Activity owner) => Open.RemoveAll(d => d.Owner == owner);

        internal virtual IEnumerable<string> Buttons => Enumerable.Empty<string>();
        internal virtual IList<string> Items => new string[0];
        internal virtual void Press(int which) { }
    }

    public class AlertDialog : Dialog
    {
        internal string[] ItemTexts;
        internal EventHandler<DialogClickEventArgs> ItemsHandler;
        internal readonly Dictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>> ButtonSet = new Dictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        internal AlertDialog(Context context) : base(context)
        {
        }

        /// <summary>
        /// These match Android's BUTTON_POSITIVE and BUTTON_NEGATIVE. This stub has no neutral
        /// button, unlike Android's SetNeutralButton.
        /// </summary>
        internal const int Positive = -1;
        internal const int Negative = -2;

        internal override IEnumerable<string> Buttons => ButtonSet.OrderBy(b => b.Key == Positive ? 0 : 1).Select(b => (b.Key == Positive ? "positive" : "negative") + " \"" + b.Value.Key + "\"");
        internal override IList<string> Items => ItemTexts ?? new string[0];

        /// <summary>A button (Positive, Negative) or an item (0...): its handler runs, then the dialog closes.</summary>
        internal override void Press(int which)
        {
            EventHandler<DialogClickEventArgs> handler;
            if (which >= 0)
            {
                if (ItemTexts == null || which >= ItemTexts.Length)
                    throw new HostException("the dialog has no item " + which);
                handler = ItemsHandler;
            }
            else
            {
                if (!ButtonSet.ContainsKey(which))
                    throw new HostException("the dialog has no " + (which == Positive ? "positive" : "negative") + " button");
                handler = ButtonSet[which].Value;
            }
            UiThread.Post(() =>
            {
                handler?.Invoke(this, new DialogClickEventArgs(which));
                Dismiss();
            });
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Context _context;
            private readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _context = context;
                _dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                _dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _dialog.Message = message;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                _dialog.Cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.ButtonSet[Positive] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.ButtonSet[Negative] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler);
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.ItemTexts = items;
                _dialog.ItemsHandler = handler;
                return this;
            }

            /// <summary>
            /// Every Create returns the same dialog in this stub; Android's Builder builds a new
            /// AlertDialog on each create().
            /// </summary>
            public AlertDialog Create() => _dialog;

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        internal ProgressDialog(Context context) : base(context)
        {
        }

        public static ProgressDialog Show(Context context, string title, string message)
        {
            var dialog = new ProgressDialog(context) { Title = title, Message = message, Cancelable = false };
            dialog.Show();
            return dialog;
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        /// <summary>The toast on the screen and when it goes.</summary>
        internal static Toast Current;
        internal static DateTime Until;

        internal readonly string Text;
        private readonly ToastLength _length;

        private Toast(string text, ToastLength length)
        {
            Text = text;
            _length = length;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

        public void Show()
        {
            // A new toast replaces the current one at once. Android queues toasts and shows the
            // next one only after the current one ends.
            Current = this;
            Until = DateTime.UtcNow.AddSeconds(_length == ToastLength.Long ? 3.5 : 2);
            Host.Event("toast: " + Text);
        }
    }
}
