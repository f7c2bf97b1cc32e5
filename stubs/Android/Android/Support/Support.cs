// Part of the Android stand-in: the support library: permission and resource helpers, ViewPager with PagerAdapter, SwipeRefreshLayout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.App
{
    public class ActivityCompat : Java.Lang.Object
    {
        /// <summary>Granted permissions answer at once; else the request waits for the device's grant or deny.</summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            if (permissions.All(Permissions.IsGranted))
            {
                UiThread.Post(() => activity.RequestPermissionsResult(requestCode, permissions, permissions.Select(p => Android.Content.PM.Permission.Granted).ToArray()));
                return;
            }
            Permissions.Pending = new Permissions.Request { Activity = activity, Names = permissions, Code = requestCode };
            Host.Event("permission request: " + string.Join(", ", permissions) + " (answer with: grant | deny)");
        }
    }

    /// <summary>The permissions the person granted, kept in permissions.txt in the data folder, and the request waiting for an answer.</summary>
    internal static class Permissions
    {
        internal class Request
        {
            public Android.App.Activity Activity;
            public string[] Names;
            public int Code;
        }

        internal static Request Pending;

        private static string FilePath => Path.Combine(Host.DataFolder, "permissions.txt");

        internal static bool IsGranted(string permission) => File.Exists(FilePath) && File.ReadAllLines(FilePath).Contains(permission);

        internal static void Answer(bool grant)
        {
            var request = Pending ?? throw new HostException("no permission request is waiting");
            Pending = null;
            if (grant)
                File.WriteAllLines(FilePath, (File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0]).Union(request.Names));
            var results = request.Names.Select(p => IsGranted(p) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied).ToArray();
            UiThread.Post(() => request.Activity.RequestPermissionsResult(request.Code, request.Names, results));
        }
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) =>
            Android.Support.V4.App.Permissions.IsGranted(permission) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;

        public static Android.Graphics.Color GetColor(Context context, int id) => AppResources.Color(id);
    }
}

namespace Android.Support.V4.Content.Res
{
    public class ResourcesCompat : Java.Lang.Object
    {
        /// <summary>
        /// The theme and the Resources argument are not used: the drawable comes from the resource
        /// id alone, whereas Android resolves the drawable's themed attributes against the given
        /// theme.
        /// </summary>
        public static Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => new Drawable(AppResources.Drawable(id));
    }
}

namespace Android.Support.V4.View
{
    public class ViewCompat : Java.Lang.Object
    {
        /// <summary>Nothing scrolls on the console device: every view is at its top.</summary>
        public static bool CanScrollVertically(Android.Views.View view, int direction) => false;
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        internal event Action Changed;

        public abstract int Count { get; }
        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new NotSupportedException("Required method InstantiateItem was not overridden");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new NotSupportedException("Required method DestroyItem was not overridden");
        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

        internal string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();

        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    /// <summary>Pages from its adapter: the current one and OffscreenPageLimit pages on each side are instantiated.</summary>
    public class ViewPager : ViewGroup
    {
        private PagerAdapter _adapter;
        private int _current;
        private int _limit = 1;
        private readonly Dictionary<int, Java.Lang.Object> _items = new Dictionary<int, Java.Lang.Object>();

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public class PageSelectedEventArgs : EventArgs
        {
            internal PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.Changed -= DataSetChanged;
                    foreach (var item in _items.ToList())
                        _adapter.DestroyItem(this, item.Key, item.Value);
                }
                _items.Clear();
                _adapter = value;
                _current = 0;
                if (_adapter != null)
                    _adapter.Changed += DataSetChanged;
                Populate();
            }
        }

        public int OffscreenPageLimit
        {
            get => _limit;
            set
            {
                _limit = Math.Max(1, value);
                Populate();
            }
        }

        public int CurrentItem
        {
            get => _current;
            set => SetCurrentItem(value, true);
        }

        /// <summary>
        /// smoothScroll is ignored and the page changes at once, whereas Android's ViewPager
        /// animates to the new page when it is true.
        /// </summary>
        internal void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count == 0)
                return;
            item = Math.Max(0, Math.Min(item, _adapter.Count - 1));
            if (item == _current)
                return;
            _current = item;
            Populate();
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        private void Populate()
        {
            if (_adapter == null)
                return;
            var count = _adapter.Count;
            foreach (var item in _items.Where(i => i.Key < _current - _limit || i.Key > _current + _limit || i.Key >= count).ToList())
            {
                _items.Remove(item.Key);
                _adapter.DestroyItem(this, item.Key, item.Value);
            }
            for (var position = Math.Max(0, _current - _limit); position <= Math.Min(count - 1, _current + _limit); position++)
            {
                if (!_items.ContainsKey(position))
                    _items[position] = _adapter.InstantiateItem(this, position);
            }
        }

        /// <summary>Each page's new position from GetItemPosition: PositionNone destroys it, to be instantiated again.</summary>
        private void DataSetChanged()
        {
            var moved = new Dictionary<int, Java.Lang.Object>();
            foreach (var item in _items.ToList())
            {
                var position = _adapter.GetItemPosition(item.Value);
                if (position == PagerAdapter.PositionNone)
                    _adapter.DestroyItem(this, item.Key, item.Value);
                else
                    moved[position == PagerAdapter.PositionUnchanged ? item.Key : position] = item.Value;
            }
            _items.Clear();
            foreach (var item in moved)
                _items[item.Key] = item.Value;
            // When the current page's object reports a new position, Android's ViewPager moves the
            // current item with it, but here _current keeps its number and is only clamped to the
            // new count. For example, if the current page is 2 and its object moves to 4, the
            // pager stays on page 2.
            _current = Math.Max(0, Math.Min(_current, _adapter.Count - 1));
            Populate();
        }

        internal Android.Views.View PageView(int position) =>
            _items.TryGetValue(position, out var item) ? Children.FirstOrDefault(c => _adapter.IsViewFromObject(c, item)) : null;

        internal override string Describe() =>
            _adapter == null ? "" : "page " + _current + " of " + _adapter.Count + (_adapter.Count > 0 && _adapter.GetPageTitle(0) != null ? ", tabs: " + string.Join(" | ", Enumerable.Range(0, _adapter.Count).Select(_adapter.GetPageTitle)) : "");

        internal override IEnumerable<KeyValuePair<string, Android.Views.View>> ScreenChildren()
        {
            var page = PageView(_current);
            if (page != null)
                yield return new KeyValuePair<string, Android.Views.View>("page " + _current + (_adapter.GetPageTitle(_current) != null ? " \"" + _adapter.GetPageTitle(_current) + "\"" : ""), page);
        }
    }
}

namespace Android.Support.V4.Widget
{
    /// <summary>Pulled by the device's `refresh`: Refreshing turns on and Refresh is raised, unless its child can still scroll up.</summary>
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler Refresh;

        public bool Refreshing { get; set; }

        internal int[] SchemeColors;

        public void SetColorSchemeColors(params int[] colors) => SchemeColors = colors;

        public virtual bool CanChildScrollUp() => Android.Support.V4.View.ViewCompat.CanScrollVertically(GetChildAt(0), -1);

        internal bool Pull()
        {
            if (CanChildScrollUp())
                return false;
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
            return true;
        }

        internal override string Describe() => Android.Widget.TextView.Join(Refreshing ? "[refreshing]" : null, base.Describe());
    }
}
