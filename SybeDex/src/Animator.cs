/*
 * Slides a view horizontally by animating its translationX from moveFrom to moveTo over speed
 * milliseconds. The animator is built and started on the UI thread. The optional update action
 * runs on every animation frame, and complete runs once the animation ends.
 */
using System;
using Android.Animation;
using Android.App;
using Android.Views;
using Android.Widget;

namespace SybeDex
{
    public static class Animator
    {
        public static void AnimateLayout(Activity activity, View layout, float moveFrom, float moveTo, int speed, Action update = null, Action complete = null) 
		{
            activity.RunOnUiThread(() =>
            {
                var animation = ObjectAnimator.OfFloat(layout, "translationX", moveFrom, moveTo);
                animation.SetDuration(speed); //in ms
                animation.Update += (sender, e) =>
                {
                    if (update != null)
                        update.Invoke();
                };

                animation.AnimationEnd += (sender, e) =>
                {
                    if (complete != null)
                        complete.Invoke();
                };

                animation.Start();
            }); //end run
        }
    }
}
