/*
 * Pending actions that load asset bundles and assets. The caller sets the properties right after
 * creating the action, because Run yields a frame before DoThings starts. The caller can then wait
 * on Coroutine and read Success and the error text. Names equal to ResourceManager.ResourcesFolder
 * are read from Resources instead of a bundle.
 */
using System;
using System.Collections;
using AssetBundles;
using Scripts.Client.Common;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    /// <summary>Loads an asset bundle, reporting its progress.</summary>
    public class LoadAssetBundle : PendingAction
    {
        public string AssetBundleName { get; set; }
        public Action<float> ProgressUpdated { get; set; }
        public bool Success { get; private set; }
        public string ErrorMsg { get; private set; }

        protected override IEnumerator DoThings()
        {
            // Waits until the bundle manager has finished the load, passing progress updates to
            // ProgressUpdated.
            yield return AssetBundleManager.LoadAssetBundle(AssetBundleName, ProgressUpdated);
            string error;
            // Success is judged afterwards by whether the bundle can be found loaded; the manager
            // supplies the error text.
            Success = AssetBundleManager.GetLoadedAssetBundle(AssetBundleName, out error) != null;
            ErrorMsg = error;
        }
    }

    /// <summary>Loads one asset from a bundle, or from Resources when the bundle is the Resources folder.</summary>
    public class LoadAssetAsync : PendingAction
    {
        public string AssetBundleName { get; set; }
        public string AssetName { get; set; }
        public Type AssetType { get; set; }
        public Object LoadedAsset { get; private set; }
        public bool Success { get; private set; }
        public string Error { get; private set; }

        protected override IEnumerator DoThings()
        {
            // This comparison is case-sensitive, unlike the one in LoadAllAssetsAsync.
            if (AssetBundleName == ResourceManager.ResourcesFolder)
            {
                var request = Resources.LoadAsync(AssetName, AssetType);
                yield return request;
                LoadedAsset = request.asset;
            }
            else
            {
                // Yields one frame so the action stays asynchronous, then loads the asset
                // synchronously from the bundle.
                yield return null;
                LoadedAsset = AssetBundleManager.LoadAsset(AssetBundleName, AssetName, AssetType);
            }

            Success = LoadedAsset != null;
            Error = Success ? null : string.Format("Failed to load {0} from {1}", AssetName, AssetBundleName);
        }
    }

    /// <summary>Loads every asset of a type from a bundle, or from a Resources folder.</summary>
    public class LoadAllAssetsAsync : PendingAction
    {
        public string AssetBundleName { get; set; }
        public string RelativePath { get; set; }
        public Type AssetType { get; set; }
        public Object[] LoadedAssets { get; private set; }
        public bool Success { get; private set; }
        public string Error { get; private set; }

        protected override IEnumerator DoThings()
        {
            yield return null;
            // RelativePath is used only for Resources; from a bundle, every asset of AssetType in
            // the whole bundle is loaded.
            LoadedAssets = string.Equals(AssetBundleName, ResourceManager.ResourcesFolder, StringComparison.OrdinalIgnoreCase)
                ? Resources.LoadAll(RelativePath, AssetType)
                : AssetBundleManager.LoadAllAssets(AssetBundleName, AssetType);
            // Only a null result counts as failure, so an empty array still reports Success.
            Success = LoadedAssets != null;
            Error = Success ? null : "Failed to load the assets of " + AssetBundleName;
        }
    }
}
