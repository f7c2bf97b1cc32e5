// Part of the Android stand-in: the view libraries the app uses: CircleProgressBar, the sticky-header list and LinePageIndicator.
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Lsjwzh.Widget.MaterialLoadingProgressBar
{
    public class CircleProgressBar : Android.Widget.ImageView
    {
        public CircleProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal int[] SchemeColors;

        public void SetColorSchemeColors(params int[] colors) => SchemeColors = colors;
    }
}

namespace com.refractored.components.stickylistheaders
{
    public interface IStickyListHeadersAdapter : Android.Widget.IListAdapter
    {
        View GetHeaderView(int position, View convertView, ViewGroup parent);
        long GetHeaderId(int position);
    }

    /// <summary>A list whose rows come after the header of their section: a header shows before each row whose header id differs from the row before.</summary>
    public class StickyListHeadersListView : Android.Widget.AdapterView
    {
        public StickyListHeadersListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public IStickyListHeadersAdapter Adapter
        {
            get => (IStickyListHeadersAdapter)CurrentAdapter;
            set => CurrentAdapter = value;
        }

        internal override View HeaderBefore(int position)
        {
            var adapter = Adapter;
            if (position > 0 && adapter.GetHeaderId(position) == adapter.GetHeaderId(position - 1))
                return null;
            return adapter.GetHeaderView(position, null, this);
        }
    }
}

namespace DK.Ostebaronen.Droid.ViewPagerIndicator
{
    /// <summary>A line per page of its pager; the screen shows which page is current.</summary>
    public class LinePageIndicator : View
    {
        private Android.Support.V4.View.ViewPager _pager;

        public LinePageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetViewPager(Android.Support.V4.View.ViewPager view) => _pager = view;

        internal override string Describe()
        {
            var count = _pager?.Adapter?.Count ?? 0;
            return count == 0 ? "" : string.Concat(Enumerable.Range(0, count).Select(i => i == _pager.CurrentItem ? "[=]" : "[-]"));
        }
    }
}
