// Part of the Android stand-in: Android.Graphics colours, colour filters, fonts from the app's assets, and drawables.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        /// <summary>
        /// These are fewer names than Android accepts: Android also parses grey, darkgrey,
        /// lightgrey, aqua, fuchsia, lime, maroon, navy, olive, purple, silver and teal, which
        /// throw here.
        /// </summary>
        private static readonly Dictionary<string, uint> Names = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase)
        {
            { "black", 0xff000000 }, { "darkgray", 0xff444444 }, { "gray", 0xff888888 }, { "lightgray", 0xffcccccc },
            { "white", 0xffffffff }, { "red", 0xffff0000 }, { "green", 0xff00ff00 }, { "blue", 0xff0000ff },
            { "yellow", 0xffffff00 }, { "cyan", 0xff00ffff }, { "magenta", 0xffff00ff }, { "transparent", 0 },
        };

        private readonly uint _argb;

        private Color(uint argb)
        {
            _argb = argb;
        }

        public Color(int argb) : this((uint)argb)
        {
        }

        public Color(int r, int g, int b, int a) : this(((uint)(a & 0xff) << 24) | ((uint)(r & 0xff) << 16) | ((uint)(g & 0xff) << 8) | (uint)(b & 0xff))
        {
        }

        public static Color White => new Color(0xffffffff);
        public static Color Gray => new Color(0xff888888);
        public static Color Transparent => new Color(0);

        /// <summary>#RRGGBB, #AARRGGBB or a colour name, as Android parses them; anything else throws.</summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString != null && colorString.StartsWith("#") && (colorString.Length == 7 || colorString.Length == 9)
                && uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
                return new Color(colorString.Length == 7 ? value | 0xff000000 : value);
            if (colorString != null && Names.TryGetValue(colorString, out var named))
                return new Color(named);
            throw new ArgumentException("Unknown color: " + colorString);
        }

        public static implicit operator int(Color color) => (int)color._argb;

        public override string ToString() => "#" + _argb.ToString("x8");
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            SrcAtop
        }
    }

    public class Rect : Java.Lang.Object
    {
    }

    public class Paint : Java.Lang.Object
    {
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1
    }

    public class Typeface : Java.Lang.Object
    {
        private Typeface(string path)
        {
            Path = path;
        }

        internal string Path { get; }

        /// <summary>A font file of the app's Assets folder; a missing one throws, as on Android.</summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(Android.Runtime.AppResources.AssetPath(path));

        public override string ToString() => System.IO.Path.GetFileName(Path);
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>A drawable: its name (a drawable resource) or colour, with the colour filter and alpha the app gives it.</summary>
    public class Drawable : Java.Lang.Object
    {
        internal string Name;

        internal Drawable(string name)
        {
            Name = name;
        }

        internal Color? Filter { get; private set; }
        internal int Alpha { get; private set; } = 255;

        /// <summary>
        /// Only the colour is kept and the mode is ignored, while Android blends the drawable with
        /// the colour by that mode when it draws.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => Filter = color;
        public void ClearColorFilter() => Filter = null;
        public void SetAlpha(int alpha) => Alpha = alpha;

        public override string ToString() => Name + (Filter != null ? " tinted " + Filter : "") + (Alpha != 255 ? " alpha " + Alpha : "");
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) : base(color.ToString())
        {
            Color = color;
        }

        public Color Color
        {
            get => _color;
            set
            {
                _color = value;
                Name = value.ToString();
            }
        }

        private Color _color;
    }
}
