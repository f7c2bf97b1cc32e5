// Part of the Android stand-in: the app's resources by name: ids found by reflection over its generated Resource class, files under its Resources and Assets folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Runtime
{
    internal static class AppResources
    {
        private static readonly Dictionary<string, Dictionary<string, int>> Ids = new Dictionary<string, Dictionary<string, int>>();
        private static readonly Dictionary<string, XDocument> Layouts = new Dictionary<string, XDocument>();
        private static Dictionary<string, string> _colors;
        private static int _nextId = 0x7f0f0000;

        /// <summary>Name to value of one kind (Id, Layout, Color, Drawable...) of the app's Resource class.</summary>
        private static Dictionary<string, int> Kind(string kind)
        {
            lock (Ids)
            {
                if (!Ids.TryGetValue(kind, out var map))
                {
                    map = new Dictionary<string, int>();
                    var resource = Host.AppAssembly?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
                    var nested = resource?.GetNestedType(kind);
                    if (nested != null)
                    {
                        foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                            map[field.Name] = (int)field.GetValue(null);
                    }
                    Ids[kind] = map;
                }
                return map;
            }
        }

        internal static string Name(string kind, int id)
        {
            var map = Kind(kind);
            lock (Ids)
                return map.FirstOrDefault(p => p.Value == id).Key;
        }

        /// <summary>The value of a name; an id the Resource class lacks gets a number of its own.</summary>
        internal static int Id(string kind, string name)
        {
            var map = Kind(kind);
            lock (Ids)
            {
                if (!map.TryGetValue(name, out var id))
                {
                    // Android's Resources.getIdentifier gives 0 for an unknown name. Here, an
                    // unknown Id name gets the next number counting up from 0x7f0f0000, and any
                    // other kind throws.
                    if (kind != "Id")
                        throw new InvalidOperationException("Resources$NotFoundException: no " + kind.ToLowerInvariant() + " resource named " + name);
                    map[name] = id = _nextId++;
                }
                return id;
            }
        }

        private static string Folder(string name) => Path.Combine(Host.AppFolder, name);

        internal static XDocument Layout(int id)
        {
            var name = Name("Layout", id) ?? throw new InvalidOperationException("Resources$NotFoundException: layout resource 0x" + id.ToString("x"));
            return Layout(name);
        }

        internal static XDocument Layout(string name)
        {
            lock (Layouts)
            {
                if (!Layouts.TryGetValue(name, out var document))
                {
                    // Only Resources/layout is read, so qualified folders such as layout-land,
                    // which Android picks by configuration, are never used.
                    var path = Path.Combine(Folder("Resources"), "layout", name + ".axml");
                    if (!File.Exists(path))
                        throw new InvalidOperationException("Resources$NotFoundException: no layout file " + path);
                    Layouts[name] = document = XDocument.Load(path, LoadOptions.SetLineInfo);
                }
                return document;
            }
        }

        /// <summary>The colour of a Resource.Color id, from the color elements of Resources/values/*.xml.</summary>
        internal static Android.Graphics.Color Color(int id)
        {
            var name = Name("Color", id) ?? throw new InvalidOperationException("Resources$NotFoundException: colour resource 0x" + id.ToString("x"));
            return ColorNamed(name);
        }

        internal static Android.Graphics.Color ColorNamed(string name)
        {
            lock (Layouts)
            {
                if (_colors == null)
                {
                    _colors = new Dictionary<string, string>();
                    var values = Path.Combine(Folder("Resources"), "values");
                    // Only Resources/values is read, so values-night and other qualified folders
                    // are ignored.
                    if (Directory.Exists(values))
                    {
                        foreach (var file in Directory.GetFiles(values, "*.xml"))
                            foreach (var color in XDocument.Load(file).Root.Elements("color"))
                                _colors[(string)color.Attribute("name")] = color.Value.Trim();
                    }
                }
            }
            if (!_colors.TryGetValue(name, out var text))
                throw new InvalidOperationException("Resources$NotFoundException: no colour named " + name + " in Resources/values");
            return text.StartsWith("@color/") ? ColorNamed(text.Substring(7)) : Android.Graphics.Color.ParseColor(text);
        }

        /// <summary>The name of a Resource.Drawable id, or a drawable name, whose file is in Resources/drawable*.</summary>
        internal static string Drawable(int id)
        {
            var name = Name("Drawable", id) ?? throw new InvalidOperationException("Resources$NotFoundException: drawable resource 0x" + id.ToString("x"));
            return DrawableFile(name);
        }

        internal static string DrawableFile(string name)
        {
            var resources = Folder("Resources");
            var found = Directory.Exists(resources) && Directory.GetDirectories(resources, "drawable*")
                .Any(d => Directory.GetFiles(d).Any(f => Path.GetFileName(f).StartsWith(name + ".", StringComparison.Ordinal)));
            if (!found)
                throw new InvalidOperationException("Resources$NotFoundException: no drawable file " + name + " in Resources/drawable");
            return name;
        }

        internal static string AssetPath(string fileName)
        {
            var path = Path.Combine(Folder("Assets"), fileName);
            if (!File.Exists(path))
                throw new FileNotFoundException("asset not found: " + fileName, path);
            return path;
        }
    }
}
