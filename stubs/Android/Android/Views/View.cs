// Part of the Android stand-in: the view tree (View, ViewGroup), touch events and the window of a dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum LayerType
    {
        None = 0,
        Software = 1,
        Hardware = 2
    }

    public enum FocusSearchDirection
    {
        Down = 130
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        PointerUp = 6
    }

    public interface IViewParent
    {
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        private readonly float _x;

        internal MotionEvent(MotionEventActions action, float x)
        {
            Action = action;
            _x = x;
        }

        public MotionEventActions Action { get; }
        public float GetX() => _x;

        public override string ToString() => "MotionEvent { action=ACTION_" + Action.ToString().ToUpperInvariant() + ", x=" + _x + " }";
    }

    public class Window : Java.Lang.Object
    {
        internal Drawable Background;

        public void SetBackgroundDrawable(Drawable drawable) => Background = drawable;
    }

    public class View : Java.Lang.Object
    {
        internal ViewGroup ParentGroup;
        private IOnClickListener _clickListener;
        internal IOnTouchListener TouchListener;
        private bool _focused;
        private bool? _clickable;

        public View(Context context)
        {
            Context = context;
        }

        /// <summary>A view of a layout: the attributes id, visibility, background and clickable.</summary>
        public View(Context context, IAttributeSet attrs) : this(context)
        {
            var a = attrs as AttributeSet;
            if (a == null)
                return;
            var id = a.Get("id");
            if (id != null)
                Id = AttributeSet.IdOf(id);
            var visibility = a.Get("visibility");
            if (visibility != null)
                Visibility = AttributeSet.VisibilityOf(visibility);
            var background = a.Get("background");
            if (background != null)
                Background = AttributeSet.DrawableOf(background);
            var clickable = a.Get("clickable");
            if (clickable != null)
                _clickable = clickable == "true";
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : this(Android.App.Application.Context)
        {
        }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public IViewParent Parent => ParentGroup;
        public Drawable Background { get; set; }
        public float Alpha { get; set; } = 1;
        public bool Selected { get; set; }
        public float TranslationX { get; set; }
        public bool HorizontalFadingEdgeEnabled { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Android.Content.Res.Resources Resources => Context.Resources;

        /// <summary>The console device lays nothing out: a width is the one the layout params give, else 0.</summary>
        public int Width => LayoutParameters != null && LayoutParameters.Width > 0 ? LayoutParameters.Width : 0;

        /// <summary>Buttons and check boxes are clickable by themselves, other views once they get a click handler.</summary>
        public bool Clickable
        {
            get => _clickable ?? ClickableByDefault;
            set => _clickable = value;
        }

        internal virtual bool ClickableByDefault => false;

        public virtual bool IsFocused => _focused;

        public event EventHandler Click
        {
            add
            {
                ClickHandlers += value;
                Clickable = true;
            }
            remove => ClickHandlers -= value;
        }

        private EventHandler ClickHandlers;

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public static class MeasureSpec
        {
            public const int Unspecified = 0;
        }

        public void SetOnClickListener(IOnClickListener l)
        {
            _clickListener = l;
            Clickable = true;
        }

        public void SetOnTouchListener(IOnTouchListener l) => TouchListener = l;

        /// <summary>
        /// GetX here gives the translation alone, and SetX sets the translation directly. Android
        /// adds the view's left edge, which this stub never lays out, so both match Android only
        /// for a view at left 0.
        /// </summary>
        public float GetX() => TranslationX;
        public void SetX(float x) => TranslationX = x;

        /// <summary>
        /// Measure does nothing here, so no measured size is ever set. Android computes the view's
        /// measured width and height.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
        }

        public bool RequestFocus()
        {
            // Focus here is only ever set, never cleared: a later RequestFocus on another view
            // leaves this one focused. Android keeps focus on one view at a time and moves it.
            if (!_focused)
            {
                _focused = true;
                OnFocusChanged(true, FocusSearchDirection.Down, null);
            }
            // This returns true for every view. Android returns false when the view cannot take
            // focus, such as one that is not focusable or not visible.
            return true;
        }

        protected virtual void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect)
        {
        }

        public virtual void OnWindowFocusChanged(bool hasWindowFocus)
        {
        }

        /// <summary>A ColorDrawable background takes the colour; any other background is replaced by one.</summary>
        public void SetBackgroundColor(Color color)
        {
            if (Background is ColorDrawable colorDrawable)
                colorDrawable.Color = color;
            else
                Background = new ColorDrawable(color);
        }

        /// <summary>
        /// This stub drops the fading edge length here and the layer type below. Android keeps both
        /// and draws with them.
        /// </summary>
        public void SetFadingEdgeLength(int length)
        {
        }

        public void SetLayerType(LayerType layerType, Paint paint)
        {
        }

        /// <summary>The animation the view runs, kept: the console device draws no frames.</summary>
        public void StartAnimation(Android.Views.Animations.Animation animation) => Animation = animation;

        internal Android.Views.Animations.Animation Animation;

        public View FindViewById(int id) => FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        internal void DispatchWindowFocusChanged(bool hasFocus)
        {
            OnWindowFocusChanged(hasFocus);
            if (this is ViewGroup group)
                foreach (var child in group.Children.ToArray())
                    child.DispatchWindowFocusChanged(hasFocus);
        }

        /// <summary>The click of a tap: handlers and listener (a check box toggles first).</summary>
        internal virtual void PerformClick()
        {
            ClickHandlers?.Invoke(this, EventArgs.Empty);
            _clickListener?.OnClick(this);
        }

        /// <summary>A tap that reached this view from the child it was on; false passes it on to the parent.</summary>
        internal virtual bool HandleTap(View fromChild)
        {
            if (!Clickable)
                return false;
            PerformClick();
            return true;
        }

        /// <summary>True when this view and all its parents are visible.</summary>
        internal bool IsShown
        {
            get
            {
                for (var v = this; v != null; v = v.ParentGroup)
                    if (v.Visibility != ViewStates.Visible)
                        return false;
                return true;
            }
        }

        /// <summary>What the screen shows of this view besides its class and id: its shift, transparency and an opaque background colour.</summary>
        internal virtual string Describe()
        {
            var parts = new List<string>();
            if (TranslationX != 0)
                parts.Add("moved x" + (TranslationX > 0 ? "+" : "") + TranslationX.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Alpha < 1)
                parts.Add("alpha " + Alpha);
            if (Background is ColorDrawable colour && ((int)colour.Color >> 24 & 0xff) == 0xff)
                parts.Add("background " + colour.Color);
            if (Animation is Android.Views.Animations.RotateAnimation rotate && rotate.FillAfter && rotate.ToDegrees != 0)
                parts.Add("rotated " + rotate.ToDegrees.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return string.Join(" ", parts);
        }

        /// <summary>The children the screen shows, with a label for rows and pages.</summary>
        internal virtual IEnumerable<KeyValuePair<string, View>> ScreenChildren() => Enumerable.Empty<KeyValuePair<string, View>>();
    }

    public abstract class ViewGroup : View, IViewParent
    {
        internal readonly List<View> Children = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public int ChildCount => Children.Count;

        public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;

        public void AddView(View child) => AddView(child, -1);

        public void AddView(View child, int index)
        {
            if (child.ParentGroup != null)
                throw new InvalidOperationException("IllegalStateException: The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.ParentGroup = this;
            // An index below zero or past the end appends the child here. Android throws
            // IndexOutOfBoundsException for an index beyond the child count.
            if (index < 0 || index > Children.Count)
                Children.Add(child);
            else
                Children.Insert(index, child);
        }

        public void RemoveView(View view)
        {
            if (view != null && Children.Remove(view))
                view.ParentGroup = null;
        }

        public void RemoveAllViews()
        {
            foreach (var child in Children)
                child.ParentGroup = null;
            Children.Clear();
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in Children.ToArray())
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal override IEnumerable<KeyValuePair<string, View>> ScreenChildren() => Children.ToArray().Select(c => new KeyValuePair<string, View>(null, c));
    }
}
