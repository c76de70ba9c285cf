// Stand-in for the Unity engine (UnityEngine): Resources, AssetBundle and the asset files behind them. Assets are the
// plain files under Application.dataPath (names match case-insensitively, any extension): a TextAsset reads its file,
// a GameObject is a blank placeholder named after its path, a Sprite, Texture or AudioClip is a blank object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Application
    {
        static Application()
        {
            if (dataPath == "Assets") dataPath = FindDataPath();
        }

        /// <summary>The repo's src/Assets, found upward from the working folder or the program's folder.</summary>
        static string FindDataPath()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (Directory.Exists(Path.Combine(dir.FullName, "src", "Assets"))) return Path.Combine(dir.FullName, "src", "Assets");
            return "Assets";
        }
    }

    public static partial class Placeholders
    {
        static Placeholders()
        {
            LayoutsPath = Path.Combine(Application.dataPath, "PlaceholderLayouts.txt");
        }
    }

    public partial class AudioClip : Object
    {
        public float length { get; set; }
    }

    public partial class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static partial class Resources
    {
        static string Folder => Path.Combine(Application.dataPath, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type) => AssetFiles.Load(Folder, path, type);
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type) => AssetFiles.LoadAll(Path.Combine(Folder, path), type).ToArray();
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { asset = Load(path, type) };
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    /// <summary>A bundle is a folder; its assets are named by their path from Unity's project root ("assets/...").</summary>
    public partial class AssetBundle : Object
    {
        string _folder;

        public static AssetBundle LoadFromFile(string path) =>
            Directory.Exists(path) ? new AssetBundle { _folder = path, name = Path.GetFileName(path).ToLowerInvariant() } : null;

        static string Root => Path.GetDirectoryName(Path.GetFullPath(Application.dataPath));

        public Object LoadAsset(string name, Type type) => AssetFiles.Load(Root, name, type);

        /// <summary>The sub-assets are named by the lines of the asset's file (e.g. the sprites of a sheet).</summary>
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            var file = AssetFiles.Find(Root, name);
            return file == null ? new T[0] : File.ReadAllLines(file).Where(l => l.Trim() != "").Select(l => (T)AssetFiles.Blank(typeof(T), l.Trim())).ToArray();
        }

        public Object[] LoadAllAssets(Type type) => AssetFiles.LoadAll(_folder, type).ToArray();
        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }

    static class AssetFiles
    {
        static readonly Dictionary<Type, string[]> Extensions = new Dictionary<Type, string[]>
        {
            { typeof(AudioClip), new[] { ".wav", ".ogg", ".mp3" } },
            { typeof(Sprite), new[] { ".png", ".jpg" } },
            { typeof(Texture), new[] { ".png", ".jpg" } },
            { typeof(Texture2D), new[] { ".png", ".jpg" } },
            { typeof(TextAsset), new[] { ".bytes", ".txt", ".json" } },
            { typeof(GameObject), new[] { ".prefab" } },
        };

        /// <summary>The file for a path under root, matched case-insensitively, with any extension.</summary>
        internal static string Find(string root, string path)
        {
            var parts = path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var dir = root;
            for (int i = 0; i < parts.Length - 1 && dir != null; i++)
                dir = Directory.Exists(dir) ? Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) : null;
            if (dir == null || !Directory.Exists(dir) || parts.Length == 0) return null;
            var last = parts[parts.Length - 1];
            return Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), last, StringComparison.OrdinalIgnoreCase))
                ?? Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileNameWithoutExtension(last), StringComparison.OrdinalIgnoreCase));
        }

        internal static Object Load(string root, string path, Type type)
        {
            if (type == typeof(TextAsset))
            {
                var file = Find(root, path);
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            return Blank(type, type == typeof(Object) || type == typeof(GameObject) ? PrefabName(path) : Path.GetFileNameWithoutExtension(path));
        }

        /// <summary>A prefab is named after its path, dotted so that it stays one name in a hierarchy path:
        /// "assets/gameresources/menu/screens/x/screen.prefab" gives "menu.screens.x.screen".</summary>
        static string PrefabName(string path)
        {
            foreach (var prefix in new[] { "assets/gameresources/", "assets/resources/" })
                if (path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) path = path.Substring(prefix.Length);
            return Path.ChangeExtension(path, null).Replace('/', '.');
        }

        internal static IEnumerable<Object> LoadAll(string folder, Type type)
        {
            if (!Directory.Exists(folder)) return Enumerable.Empty<Object>();
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f)
                .Where(f => !Extensions.TryGetValue(type, out var ext) || ext.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .Select(f => type == typeof(TextAsset) ? new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) } : Blank(type, Path.GetFileNameWithoutExtension(f)));
        }

        /// <summary>A prefab is a placeholder kept out of the scene; other assets are blank objects.</summary>
        internal static Object Blank(Type type, string name)
        {
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                var go = Placeholders.Create(name);
                EngineLoop.roots.Remove(go);
                return go;
            }
            var o = type == typeof(Texture2D) ? new Texture2D(0, 0) : (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
    }
}
