// Part of the Android stand-in: small namespaces: Android.Manifest, Android.Util, Android.Net.Uri, Android.Provider, Android.Text, and the namespaces the code imports but takes nothing from.
using System;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string Internet = "android.permission.INTERNET";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    /// <summary>
    /// Only Px, Dip and Sp exist here, whereas Android's TypedValue units also include Pt, In and
    /// Mm.
    /// </summary>
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }

    /// <summary>The console device's display: 1080 pixels wide at density 3.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;
        public float Density { get; set; } = 3f;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + System.Uri.EscapeUriString(file.AbsolutePath));

        /// <summary>
        /// Android's fromParts encodes ssp and fragment. This one joins them as given, so a space
        /// or # inside ssp stays raw.
        /// </summary>
        public static Uri FromParts(string scheme, string ssp, string fragment) => new Uri(scheme + ":" + ssp + (fragment != null ? "#" + fragment : ""));

        public string Scheme => _text.Contains(":") ? _text.Substring(0, _text.IndexOf(':')) : null;

        /// <summary>The decoded path of a hierarchical URI (file:///x/y gives /x/y); null for an opaque one such as mailto:.</summary>
        public string Path
        {
            get
            {
                if (_text.StartsWith("/"))
                    return System.Uri.UnescapeDataString(_text);
                if (!_text.Contains("://") || !System.Uri.TryCreate(_text, UriKind.Absolute, out var uri))
                    return null;
                return System.Uri.UnescapeDataString(uri.AbsolutePath);
            }
        }

        public override string ToString() => _text;
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE";
        public const string ExtraOutput = "output";

        public static class MediaColumns
        {
            public const string Data = "_data";
        }
    }

    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.Text
{
    public static class TextUtils
    {
        /// <summary>
        /// Android's TruncateAt also has Start and Middle, which this stub lacks.
        /// </summary>
        public enum TruncateAt
        {
            End,
            Marquee
        }
    }
}

namespace Android.Text.Method { internal static class NamespaceMarker { } }
namespace Android.Views.InputMethods { internal static class NamespaceMarker { } }
namespace Android.Support.V7.App { internal static class NamespaceMarker { } }
namespace Android.Support.V7.Widget { internal static class NamespaceMarker { } }
namespace Android.Support.Design.Widget { internal static class NamespaceMarker { } }
namespace Com.Refractored.Components { internal static class NamespaceMarker { } }
