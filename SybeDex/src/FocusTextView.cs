/*
 * A TextView that always reports itself focused and passes focus and window-focus changes to the
 * base class only when focus is gained. Focus-loss notifications never reach the base class.
 */
using System;
using Android.Content;
using Android.Widget;
using Android.Util;
using Android.Graphics;
using Android.Views;

namespace SybeDex
{
    public class FocusTextView : TextView
    {

        public FocusTextView(Context context) : base(context) { }
        public FocusTextView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public FocusTextView(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        public FocusTextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// On a loss (gainFocus false) nothing happens, so the base handling of losing focus is
        /// skipped.
        /// </summary>
        protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect)
        {
            {
                if (gainFocus)
                {
                    Console.WriteLine("ON FOCUSCHANGED GAIN FOCUS");
                    base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                }
            }

        }

        /// <summary>
        /// Same pattern as OnFocusChanged: only a window gaining focus is logged and forwarded.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasWindowFocus)
        {
            {
                if (hasWindowFocus)
                {
                    Console.WriteLine("ON WINDOW FOCUS GAIN FOCUS");
                    base.OnWindowFocusChanged(hasWindowFocus);
                }
            }
        }

        /// <summary>
        /// Returns true whatever the actual focus state, so any caller reading IsFocused sees this
        /// view as focused.
        /// </summary>
        public override bool IsFocused
        {
            get
            {
                return true;
            }
        }
    }
}
