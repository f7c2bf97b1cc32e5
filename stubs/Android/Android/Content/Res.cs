// Part of the Android stand-in: the app's resources (colours from Resources/values, drawables, the display) and its assets.
using System.IO;
using Android.Graphics;
using Android.Runtime;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources System = new Resources();

        public class Theme : Java.Lang.Object
        {
        }

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        /// <summary>The colour that Resources/values gives the resource's name.</summary>
        public Color GetColor(int id) => AppResources.Color(id);
    }

    public class AssetManager : Java.Lang.Object
    {
        /// <summary>A file of the app's Assets folder.</summary>
        public Stream Open(string fileName) => File.OpenRead(AppResources.AssetPath(fileName));
    }
}
