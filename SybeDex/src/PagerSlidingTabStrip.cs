/*
 * A strip of text tabs bound to a ViewPager. SetViewPager builds one TextView per adapter page,
 * and a tap on a tab sets the pager's current item. The pager's PageSelected event then recolours
 * the tabs, so the selected tab takes IndicatorColor and the others turn gray.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace SybeDex
{
    /// <summary>
    /// A row of tabs, one per page of its ViewPager and titled by the pager's adapter; a tap shows that page.
    /// </summary>
    public class PagerSlidingTabStrip : LinearLayout
    {
        private ViewPager pager;
        private Typeface tabTypeface;
        private TypefaceStyle tabTypefaceStyle;

        public PagerSlidingTabStrip(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// The size is in pixels, not sp, because tabs apply it with ComplexUnitType.Px.
        /// </summary>
        public int TabTextSize { get; set; }

        /// <summary>
        /// This is an ARGB int, used as the selected tab's text colour.
        /// </summary>
        public int IndicatorColor { get; set; }

        public bool ShouldExpand { get; set; }

        /// <summary>
        /// Call this and set TabTextSize before SetViewPager. Tabs copy the typeface and size only
        /// when they are built.
        /// </summary>
        public void SetTypeface(Typeface typeface, TypefaceStyle style)
        {
            tabTypeface = typeface;
            tabTypefaceStyle = style;
        }

        /// <summary>
        /// Builds the tabs anew from the pager's adapter; the current page's tab shows the indicator colour.
        /// </summary>
        public void SetViewPager(ViewPager viewPager)
        {
            // Unsubscribing from the previous pager keeps its page changes from recolouring these
            // tabs.
            if (pager != null)
                pager.PageSelected -= onPageSelected;
            pager = viewPager;
            pager.PageSelected += onPageSelected;

            RemoveAllViews();
            // The pager needs an adapter here. Later adapter changes show only after SetViewPager
            // is called again.
            for (int i = 0; i < pager.Adapter.Count; i++)
            {
                // Each click handler captures its own copy of the index. Capturing the loop
                // variable would make every tab jump to the same page.
                int position = i;
                var tab = new TextView(Context);
                tab.Text = pager.Adapter.GetPageTitleFormatted(i).ToString();
                tab.SetTypeface(tabTypeface, tabTypefaceStyle);
                tab.SetTextSize(ComplexUnitType.Px, TabTextSize);
                tab.Click += (sender, e) => pager.CurrentItem = position;
                AddView(tab);
            }
            // PageSelected fires only on a change, so the current page's tab is marked here.
            selectTab(pager.CurrentItem);
        }

        private void onPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            selectTab(e.Position);
        }

        private void selectTab(int position)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                var tab = (TextView)GetChildAt(i);
                tab.Selected = i == position;
                tab.SetTextColor(i == position ? new Color(IndicatorColor) : Color.Gray);
            }
        }
    }
}
