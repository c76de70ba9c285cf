// Stand-in for the game's AssetBundles manager (AssetBundles): a bundle is the folder
// Application.dataPath/GameResources/<bundle>/; server bundles come from the same place and nothing is downloaded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AssetBundles
{
    public static class AssetBundleManager
    {
        static readonly Dictionary<string, AssetBundle> Loaded = new Dictionary<string, AssetBundle>(StringComparer.OrdinalIgnoreCase);

        public static List<string> ServerBundles { get; set; } = new List<string>();
        public static string LocalBundleDirectory { get; private set; }
        public static string ServerBundleUrl { get; private set; }

        public static void SetLocalBundleDirectory(string relativeDir) => LocalBundleDirectory = relativeDir;
        public static void SetServerBundleUrl(string url) => ServerBundleUrl = url;

        /// <summary>Reads the manifest: here the bundle folders are the manifest, so it takes one frame.</summary>
        public static IEnumerator InitializeNew()
        {
            yield return null;
        }

        static string Folder(string bundleName) =>
            Directory.GetDirectories(Path.Combine(Application.dataPath, "GameResources"))
                .FirstOrDefault(d => string.Equals(Path.GetFileName(d), bundleName, StringComparison.OrdinalIgnoreCase));

        /// <summary>Every bundle is on the device, so a bundle is cached when its folder exists.</summary>
        public static bool IsBundleCached(string bundleName) => Folder(bundleName) != null;

        public static bool IsBundleLoaded(string bundleName) => Loaded.ContainsKey(bundleName);

        /// <summary>Loads a bundle over a frame, reporting progress 0 then 1; GetLoadedAssetBundle then answers it.</summary>
        public static IEnumerator LoadAssetBundle(string bundleName, Action<float> onProgress)
        {
            onProgress?.Invoke(0);
            yield return null;
            var folder = Folder(bundleName);
            if (folder != null && !Loaded.ContainsKey(bundleName)) Loaded[bundleName] = AssetBundle.LoadFromFile(folder);
            onProgress?.Invoke(1);
        }

        public static AssetBundle GetLoadedAssetBundle(string bundleName, out string error)
        {
            Loaded.TryGetValue(bundleName, out var bundle);
            error = bundle == null ? "Asset bundle " + bundleName + " is not loaded" + (Folder(bundleName) == null ? " (no such bundle)" : "") : null;
            return bundle;
        }

        public static void UnloadAssetBundle(string bundleName, bool unloadAllLoadedObjects)
        {
            if (Loaded.TryGetValue(bundleName, out var bundle)) bundle.Unload(unloadAllLoadedObjects);
            Loaded.Remove(bundleName);
        }

        static AssetBundle Bundle(string bundleName)
        {
            if (Loaded.TryGetValue(bundleName, out var bundle)) return bundle;
            var folder = Folder(bundleName);
            return folder == null ? null : AssetBundle.LoadFromFile(folder);
        }

        public static Object LoadAsset(string bundleName, string assetName, Type type) => Bundle(bundleName)?.LoadAsset(assetName, type);
        public static T LoadAsset<T>(string bundleName, string assetName) where T : Object => (T)LoadAsset(bundleName, assetName, typeof(T));
        public static T[] LoadSubAssets<T>(string bundleName, string assetName) where T : Object => Bundle(bundleName)?.LoadAssetWithSubAssets<T>(assetName);
        public static Object[] LoadAllAssets(string bundleName, Type type) => Bundle(bundleName)?.LoadAllAssets(type);
    }
}
