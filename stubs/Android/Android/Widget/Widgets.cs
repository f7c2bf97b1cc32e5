// Part of the Android stand-in: the plain widgets (text, buttons, check boxes, images, progress bars) and layouts.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        /// <summary>A layout's text view: android:text gives the text.</summary>
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Text = (attrs as AttributeSet)?.Get("text") ?? "";
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Text { get; set; } = "";
        public Android.Text.TextUtils.TruncateAt Ellipsize { get; set; }
        internal Color? TextColor;
        internal Typeface Font;

        internal float TextSize;

        public void SetTextColor(Color color) => TextColor = color;

        /// <summary>
        /// This stub ignores the unit and stores the size as given. Android converts the size by
        /// its unit (sp, dp, px) before use.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;

        /// <summary>
        /// This stub drops the style argument. Android applies it, faking bold or italic when the
        /// typeface lacks that style.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Font = tf;

        public void SetMarqueeRepeatLimit(int marqueeLimit)
        {
        }

        /// <summary>
        /// The body is empty here. Android limits the text to one line.
        /// </summary>
        public void SetSingleLine()
        {
        }

        internal override string Describe() => Join("\"" + Text + "\"", base.Describe());

        internal static string Join(params string[] parts) => string.Join(" ", Array.FindAll(parts, p => !string.IsNullOrEmpty(p)));
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal override bool ClickableByDefault => true;
    }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Checked = (attrs as AttributeSet)?.Get("checked") == "true";
        }

        public bool Checked { get; set; }

        /// <summary>A tap toggles the box, then its click runs.</summary>
        internal override void PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
        }

        internal override string Describe() => Join(Checked ? "[x]" : "[ ]", base.Describe());
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        /// <summary>
        /// Here a tap on a checked radio button unchecks it, through CompoundButton's toggle.
        /// Android's RadioButton only becomes checked on a tap and never unchecks itself.
        /// </summary>
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        /// <summary>A layout's image view: android:src="@drawable/x" gives the image x.</summary>
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var src = (attrs as AttributeSet)?.Get("src");
            if (src != null)
                ImageSource = src.StartsWith("@drawable/") ? AttributeSet.DrawableName(src.Substring(10)) : src;
        }

        /// <summary>What the view shows: a drawable's name, a bitmap, or the url Picasso loaded.</summary>
        internal string ImageSource;
        internal Color? Tint;

        public void SetImageBitmap(Bitmap bm) => ImageSource = bm?.ToString();

        public void SetImageDrawable(Drawable drawable) => ImageSource = drawable?.Name;

        /// <summary>
        /// This stub drops the mode and keeps only the colour.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => Tint = color;

        internal override string Describe() => TextView.Join(ImageSource != null ? "image " + ImageSource : null, Tint != null ? "tinted " + Tint : null, base.Describe());
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal override bool ClickableByDefault => true;
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Vertical = (attrs as AttributeSet)?.Get("orientation") == "vertical";
        }

        internal bool Vertical;

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
