// Part of the Android stand-in: the layout inflater, which reads the app's Resources/layout/*.axml and makes the views by element name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly Dictionary<string, Type> Known = new Dictionary<string, Type>
        {
            { "View", typeof(View) },
            { "LinearLayout", typeof(Android.Widget.LinearLayout) },
            { "RelativeLayout", typeof(Android.Widget.RelativeLayout) },
            { "FrameLayout", typeof(Android.Widget.FrameLayout) },
            { "ScrollView", typeof(Android.Widget.ScrollView) },
            { "TextView", typeof(Android.Widget.TextView) },
            { "ImageView", typeof(Android.Widget.ImageView) },
            { "ImageButton", typeof(Android.Widget.ImageButton) },
            { "Button", typeof(Android.Widget.Button) },
            { "CheckBox", typeof(Android.Widget.CheckBox) },
            { "ListView", typeof(Android.Widget.ListView) },
            { "Spinner", typeof(Android.Widget.Spinner) },
            { "ProgressBar", typeof(Android.Widget.ProgressBar) },
            { "WebView", typeof(Android.Webkit.WebView) },
            { "android.support.v4.view.ViewPager", typeof(Android.Support.V4.View.ViewPager) },
            { "android.support.v4.widget.SwipeRefreshLayout", typeof(Android.Support.V4.Widget.SwipeRefreshLayout) },
            { "com.google.android.gms.maps.MapView", typeof(Android.Gms.Maps.MapView) },
            { "com.lsjwzh.widget.materialloadingprogressbar.CircleProgressBar", typeof(Lsjwzh.Widget.MaterialLoadingProgressBar.CircleProgressBar) },
            { "com.refractored.components.stickylistheaders.StickyListHeadersListView", typeof(com.refractored.components.stickylistheaders.StickyListHeadersListView) },
        };

        private readonly Context _context;

        private LayoutInflater(Context context)
        {
            _context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public static LayoutInflater FromContext(Context context) => From(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>The layout's views; attached to root, root is given back, else the layout's own root.</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var element = AppResources.Layout(resource).Root;
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new InvalidOperationException("InflateException: <merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                AddChildren(element, root);
                return root;
            }
            var view = Create(element);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            // With a root but attachToRoot false, the root is not used at all, whereas Android
            // builds the returned view's layout parameters from it.
            return view;
        }

        private View Create(XElement element)
        {
            var type = TypeOf(element);
            var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null)
                ?? throw Error(element, "class " + type.FullName + " has no (Context, IAttributeSet) constructor");
            View view;
            try
            {
                view = (View)ctor.Invoke(new object[] { _context, new AttributeSet(element) });
            }
            catch (TargetInvocationException e)
            {
                throw Error(element, e.InnerException.Message);
            }
            if (element.HasElements)
            {
                var group = view as ViewGroup ?? throw Error(element, element.Name.LocalName + " is no ViewGroup and cannot have children");
                AddChildren(element, group);
            }
            return view;
        }

        private void AddChildren(XElement element, ViewGroup parent)
        {
            foreach (var child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    // The tag is skipped here, whereas Android gives focus to the parent view it
                    // sits in.
                    case "requestFocus":
                        break;
                    case "include":
                        Include(child, parent);
                        break;
                    default:
                        parent.AddView(Create(child));
                        break;
                }
            }
        }

        /// <summary>&lt;include layout="@layout/x"/&gt;: that layout's root (its id and visibility replaced when the include gives them), or the children of its &lt;merge&gt;.</summary>
        private void Include(XElement include, ViewGroup parent)
        {
            var layout = (string)include.Attribute("layout") ?? throw Error(include, "<include /> needs a layout attribute");
            var root = AppResources.Layout(layout.Replace("@layout/", "")).Root;
            if (root.Name.LocalName == "merge")
            {
                AddChildren(root, parent);
                return;
            }
            var view = Create(root);
            // Only id and visibility are taken from the include tag; Android also applies the
            // tag's layout_ attributes, such as layout_width, to the included root.
            var attributes = new AttributeSet(include);
            if (attributes.Get("id") != null)
                view.Id = AttributeSet.IdOf(attributes.Get("id"));
            if (attributes.Get("visibility") != null)
                view.Visibility = AttributeSet.VisibilityOf(attributes.Get("visibility"));
            parent.AddView(view);
        }

        /// <summary>Plain widget names, the Java names of the library views, and the managed full names of C# views (any case).</summary>
        private static Type TypeOf(XElement element)
        {
            // Android also finds plain names in its own widget and view packages. Here a plain
            // name works only if it is listed in Known; any other name must equal a View type's
            // full C# name, ignoring case.
            var name = element.Name.LocalName;
            lock (Known)
            {
                if (Known.TryGetValue(name, out var known))
                    return known;
                var found = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase) && typeof(View).IsAssignableFrom(t));
                if (found == null)
                    throw Error(element, "Error inflating class " + name);
                Known[name] = found;
                return found;
            }
        }

        /// <summary>
        /// Inflation errors come back as InvalidOperationException with a message that begins
        /// "InflateException", not as the Android.Views.InflateException type that Xamarin throws.
        /// </summary>
        private static Exception Error(XElement element, string message)
        {
            var line = ((IXmlLineInfo)element).LineNumber;
            return new InvalidOperationException("InflateException: " + element.Document?.BaseUri + " line #" + line + ": " + message);
        }
    }

    /// <summary>The attributes of a layout element, the android: ones by their local name.</summary>
    internal class AttributeSet : Java.Lang.Object, IAttributeSet
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private readonly XElement _element;

        internal AttributeSet(XElement element)
        {
            _element = element;
        }

        internal string Get(string name) => (string)_element.Attribute(AndroidNs + name);

        /// <summary>"@+id/x" or "@id/x": the app's Resource.Id.x.</summary>
        internal static int IdOf(string value) => AppResources.Id("Id", value.Substring(value.IndexOf('/') + 1));

        /// <summary>"@drawable/x" (a file of Resources/drawable*), "@color/x" or "#RRGGBB".</summary>
        internal static Drawable DrawableOf(string value)
        {
            if (value.StartsWith("#"))
                return new ColorDrawable(Android.Graphics.Color.ParseColor(value.Length == 4 || value.Length == 5 ? Expand(value) : value));
            var name = value.Substring(value.IndexOf('/') + 1);
            if (value.StartsWith("@color/"))
                return new ColorDrawable(AppResources.ColorNamed(name));
            if (value.StartsWith("@drawable/"))
                return new Drawable(DrawableName(name));
            return new Drawable(value);
        }

        internal static string DrawableName(string name) => AppResources.DrawableFile(name);

        internal static ViewStates VisibilityOf(string value) => value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible;

        private static string Expand(string shortColor) => "#" + string.Concat(shortColor.Substring(1).Select(c => new string(c, 2)));
    }
}
