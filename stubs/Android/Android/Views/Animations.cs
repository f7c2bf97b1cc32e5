// Part of the Android stand-in: view animations (kept on the view) and property animators, which reach their end value after their duration on the UI thread.
using System;
using Android.Runtime;

namespace Android.Views.Animations
{
    public enum Dimension
    {
        Absolute = 0,
        RelativeToSelf = 1,
        RelativeToParent = 2
    }

    public interface IInterpolator
    {
    }

    public class LinearInterpolator : Java.Lang.Object, IInterpolator
    {
    }

    public abstract class Animation : Java.Lang.Object
    {
        public IInterpolator Interpolator { get; set; }
        public long Duration { get; set; }
        public int RepeatCount { get; set; }
        public bool FillEnabled { get; set; }
        public bool FillAfter { get; set; }
    }

    public class RotateAnimation : Animation
    {
        /// <summary>
        /// The pivot types and values are dropped and only the start and end angles are kept,
        /// whereas Android rotates around the given pivot.
        /// </summary>
        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue)
        {
            FromDegrees = fromDegrees;
            ToDegrees = toDegrees;
        }

        internal float FromDegrees { get; }
        internal float ToDegrees { get; }
    }
}

namespace Android.Animation
{
    public abstract class Animator : Java.Lang.Object
    {
        public event EventHandler AnimationEnd;

        public abstract void Start();

        internal void RaiseEnd() => AnimationEnd?.Invoke(this, EventArgs.Empty);
    }

    public class ValueAnimator : Animator
    {
        internal long Duration = 300;

        public class AnimatorUpdateEventArgs : EventArgs
        {
        }

        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public ValueAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        internal void RaiseUpdate() => Update?.Invoke(this, new AnimatorUpdateEventArgs());

        /// <summary>
        /// Does nothing, so a plain ValueAnimator never raises Update or AnimationEnd, unlike
        /// Android's, which animates over its duration and raises both.
        /// </summary>
        public override void Start()
        {
        }
    }

    public sealed class ObjectAnimator : ValueAnimator
    {
        private Android.Views.View _target;
        private string _property;
        private float[] _values;

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) =>
            new ObjectAnimator { _target = target as Android.Views.View, _property = propertyName, _values = values };

        /// <summary>Sets the first value now, and the last one (with an update and the end) after the duration.</summary>
        public override void Start()
        {
            Set(_values[0]);
            UiThread.Post(() =>
            {
                Set(_values[_values.Length - 1]);
                RaiseUpdate();
                RaiseEnd();
            }, (int)Duration);
        }

        private void Set(float value)
        {
            if (_target == null)
                return;
            switch (_property.ToLowerInvariant())
            {
                case "translationx": _target.TranslationX = value; break;
                case "x": _target.SetX(value); break;
                case "alpha": _target.Alpha = value; break;
            }
        }
    }
}
