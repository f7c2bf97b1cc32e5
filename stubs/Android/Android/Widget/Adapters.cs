// Part of the Android stand-in: adapters and the views that ask them for their rows (ListView, Spinner), with item clicks and selections.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    public interface ISectionIndexer
    {
        int GetPositionForSection(int sectionIndex);
        int GetSectionForPosition(int position);
        Java.Lang.Object[] GetSections();
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        /// <summary>Raised to the views that show this adapter.</summary>
        internal event Action Changed;

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public abstract class AdapterView : ViewGroup
    {
        private IAdapter _adapter;
        private bool _layoutPending;

        /// <summary>The row views, by position (children may hold other views too, such as section headers).</summary>
        internal readonly List<View> Rows = new List<View>();

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public class ItemClickEventArgs : EventArgs
        {
            internal ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            internal ItemSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public virtual void SetSelection(int position)
        {
        }

        internal IAdapter CurrentAdapter
        {
            get => _adapter;
            set
            {
                if (_adapter is BaseAdapter old)
                    old.Changed -= RequestLayout;
                _adapter = value;
                // A new adapter makes its own rows: none of the old one's are handed to it.
                RemoveAllViews();
                Rows.Clear();
                if (_adapter is BaseAdapter now)
                    now.Changed += RequestLayout;
                AdapterChanged();
                RequestLayout();
            }
        }

        internal virtual void AdapterChanged()
        {
        }

        /// <summary>The rows are made again on the UI thread's next turn, as after a layout request.</summary>
        internal void RequestLayout()
        {
            if (_layoutPending)
                return;
            _layoutPending = true;
            UiThread.Post(() =>
            {
                _layoutPending = false;
                Layout();
            });
        }

        internal virtual View HeaderBefore(int position) => null;

        /// <summary>The rows of all positions, each with the section header before it when the list has headers.</summary>
        internal virtual void Layout()
        {
            var old = Rows.ToList();
            RemoveAllViews();
            Rows.Clear();
            var count = CurrentAdapter?.Count ?? 0;
            for (var i = 0; i < count; i++)
            {
                var header = HeaderBefore(i);
                if (header != null)
                    AddView(header);
                var row = RowView(i, i < old.Count ? old[i] : null);
                Rows.Add(row);
                AddView(row);
            }
        }

        internal override IEnumerable<KeyValuePair<string, View>> ScreenChildren() =>
            Children.ToArray().Select(c => new KeyValuePair<string, View>(Rows.Contains(c) ? "row " + Rows.IndexOf(c) : "header", c));

        /// <summary>The row view of the adapter at that position, given its old view to reuse.</summary>
        internal View RowView(int position, View convertView) => _adapter.GetView(position, convertView, this);

        internal void PerformItemClick(int position)
        {
            var row = Rows.ElementAtOrDefault(position) ?? throw new HostException("the list has no row " + position + " (it has " + Rows.Count + ")");
            ItemClick?.Invoke(this, new ItemClickEventArgs(position));
        }

        internal void RaiseItemSelected(int position) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));

        /// <summary>A tap on a row is the row's item click.</summary>
        internal override bool HandleTap(View fromChild)
        {
            var position = Rows.IndexOf(fromChild);
            if (position < 0 || this is Spinner)
                return base.HandleTap(fromChild);
            PerformItemClick(position);
            return true;
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public IListAdapter Adapter
        {
            get => (IListAdapter)CurrentAdapter;
            set => CurrentAdapter = value;
        }
    }

    /// <summary>Shows its selected item; a selection that changes raises ItemSelected (a new adapter selects item 0, as Android does).</summary>
    public class Spinner : AdapterView
    {
        private int _selected = -1;
        private int _reported = -1;

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ISpinnerAdapter Adapter
        {
            get => (ISpinnerAdapter)CurrentAdapter;
            set => CurrentAdapter = value;
        }

        internal override void AdapterChanged()
        {
            _selected = (CurrentAdapter?.Count ?? 0) > 0 ? 0 : -1;
            _reported = -1;
        }

        public override void SetSelection(int position)
        {
            _selected = position;
            RequestLayout();
        }

        internal override void Layout()
        {
            var old = Rows.FirstOrDefault();
            RemoveAllViews();
            Rows.Clear();
            var count = CurrentAdapter?.Count ?? 0;
            if (_selected >= count)
                _selected = count - 1;
            if (_selected < 0)
                return;
            var row = RowView(_selected, old);
            Rows.Add(row);
            AddView(row);
            if (_selected != _reported)
            {
                _reported = _selected;
                RaiseItemSelected(_selected);
            }
        }

        internal override IEnumerable<KeyValuePair<string, View>> ScreenChildren() =>
            Rows.Select(r => new KeyValuePair<string, View>("selected " + _selected + " of " + (CurrentAdapter?.Count ?? 0), r));
    }
}
