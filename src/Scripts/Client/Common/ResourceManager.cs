/*
 * Loads game assets either from Unity's Resources folder or from asset bundles through
 * AssetBundleManager. Results go into a static cache keyed by lower-cased bundle name, the
 * requested type's hash and the full lower-cased asset path. Initialize creates the persistent
 * host object and, once remote settings arrive or a timeout passes, configures the bundle manager.
 * The synchronous loaders fill the cache directly, while the asynchronous ones return
 * PendingActions whose callbacks write it and use a pending-name set so that overlapping requests
 * share one load. Instantiate helpers sit on these loaders and place the new object under a
 * parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AssetBundles;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Scripts.Client.Common
{
    public class ResourceManager : MonoBehaviour
    {
        /// <summary>
        /// Upper bound, in seconds of summed frame time, that DoInitialize waits for
        /// MyRemoteSettings before configuring bundles anyway.
        /// </summary>
        private const float MaxWaitForRemoteSettingsUpdated = 2.5f;
        public const string AssetBundlePathPrefix  = "assets/gameresources/";
        public const string ResourcesFolder        = "assets/resources";

        /// <summary>
        /// another dictionary when there are more than one asset with the same name, but different types.
        /// get key by typeof(T).GetHashCode()
        /// </summary>
        private static readonly Dictionary<string, Dictionary<int, Dictionary<string, object>>> LoadedAssetsMap;

        /// <summary>
        /// check this map before loading an asset to avoid duplicate loading. 
        /// </summary>
        private static readonly HashSet<string> PendingLoadAssetNames;

        /// <summary>
        /// Runs once, on first use of ResourceManager, so both caches exist before any load. It
        /// also assigns a list holding ConfigFiles to AssetBundleManager.ServerBundles.
        /// </summary>
        static ResourceManager()
        {
            LoadedAssetsMap = new Dictionary<string, Dictionary<int, Dictionary<string, object>>>();
            PendingLoadAssetNames = new HashSet<string>();

            AssetBundleManager.ServerBundles = new List<string>()
            {
                "ConfigFiles"
            };
        }

        #region initialization and assetbundle functions
        public static Coroutine Initialize()
        {
            // Matches by object name, so any scene object named ResourceManager also triggers
            // this. A second Initialize call always throws, because the first host object keeps
            // that name across scene loads.
            if (GameObject.Find("ResourceManager") != null)
                throw new Exception("There should be only one resource manager object!");

            var rm = new GameObject("ResourceManager").AddComponent<ResourceManager>();
            DontDestroyOnLoad(rm.gameObject);

            return rm.StartCoroutine(DoInitialize(rm));
        }

        private static IEnumerator DoInitialize(ResourceManager resourceManager)
        {
            var wait = 0f;
            // Stops after 2.5 s of frame time or as soon as the settings report they are updated.
            // On timeout, AssetBundlesUrl is read in whatever state it has.
            while (wait < MaxWaitForRemoteSettingsUpdated && !MyRemoteSettings.Updated)
            {
                wait += Time.deltaTime;
                yield return null;
            }

            AssetBundleManager.SetLocalBundleDirectory("/AssetBundles/");
            AssetBundleManager.SetServerBundleUrl(MyRemoteSettings.AssetBundlesUrl);
            // Runs on the host object, so the Coroutine returned by Initialize ends only after the
            // bundle manager finishes initialising.
            yield return resourceManager.StartCoroutine(AssetBundleManager.InitializeNew());
        }

        /// <summary>
        /// Wraps a LoadAssetBundle action. onSuccess runs only when the load succeeds, failures are
        /// only logged, and onProgressUpdated is handed to the action unchanged.
        /// </summary>
        public static PendingAction LoadAssetBundle(string assetBundleName, Action onSuccess, Action<float> onProgressUpdated = null)
        {
            var loadAssetBundle = PendingAction.CreateNew<LoadAssetBundle>("load asset bundle " + assetBundleName, action =>
            {
                var a = action as LoadAssetBundle;
                if (a.Success)
                {
                    if (onSuccess != null)
                        onSuccess();
                }
                else
                {
                    Debug.LogError(a.ErrorMsg);
                }
            });

            loadAssetBundle.AssetBundleName = assetBundleName;
            loadAssetBundle.ProgressUpdated = onProgressUpdated;

            return loadAssetBundle;
        }

        /// <summary>
        /// 如果引用了该bundle中的某个asset，则无法卸载
        /// 如果unloadAllLoadedObjects为真，则该bundle中的asset镜像都将被卸载
        /// NGUI UIAtlas是一种反例，使用UIAtlas的Sprite仍可正常使用
        /// 另一种方式是调用Resources.UnloadUnusedAssets，该方法卸载的必须是已经Resources.LoadAssetAsync或Resources.LoadSubAssetsAsync异步加载过的asset，并且没有被引用的。
        /// Application.LoadLevel会自动调用Resources.UnloadUnusedAssets
        /// </summary>
        /// <param name="assetBundleName"></param>
        /// <param name="unloadAllLoadedObjects"></param>
        public static void UnloadAssetBundle(string assetBundleName, bool unloadAllLoadedObjects)
        {
            // Cached entries are dropped only when the bundle's loaded objects are unloaded as
            // well. With false, the cache keeps them and later loads from this bundle return them
            // straight from the map. The key is lower-cased to match how the loaders store it.
            if (unloadAllLoadedObjects && LoadedAssetsMap.ContainsKey(assetBundleName.ToLower()))
                LoadedAssetsMap.Remove(assetBundleName.ToLower());

            AssetBundleManager.UnloadAssetBundle(assetBundleName, unloadAllLoadedObjects);
        }
        #endregion

        #region Resources load asset functions, these functions are just for loading from cached resource
        public static PendingAction LoadAssetAsync<T>(string assetBundleName, string assetRelativePath, Action<T> onSuccess) where T : Object
        {
            // Lower-cased so that keys match whatever casing the caller uses, and so that the name
            // compares equal to the lower-case ResourcesFolder constant below.
            assetBundleName = assetBundleName.ToLower();

            // Throws for any type other than Sprite, Texture, Texture2D, Object, GameObject and
            // TextAsset, before the cache is touched.
            var typeExtName = FindAssetTypeExtName(typeof (T));
            // Each requested type gets its own slot, so one prefab asked for once as Object and
            // once as GameObject is loaded and cached twice.
            var typeHash = typeof(T).GetHashCode();
            Dictionary<string, object> assetMap;    // the <assetName, asset> map
            // Gets or creates the inner map for this bundle and type, so the lookups below never
            // miss a level.
            if (!LoadedAssetsMap.ContainsKey(assetBundleName))
            {
                LoadedAssetsMap[assetBundleName] = new Dictionary<int, Dictionary<string, object>> {{typeHash, new Dictionary<string, object>()}};
                assetMap = LoadedAssetsMap[assetBundleName][typeHash];
            }
            else if (!LoadedAssetsMap[assetBundleName].ContainsKey(typeHash))
            {
                LoadedAssetsMap[assetBundleName][typeHash] = new Dictionary<string, object>();
                assetMap = LoadedAssetsMap[assetBundleName][typeHash];
            }
            else
            {
                assetMap = LoadedAssetsMap[assetBundleName][typeHash];
            }

            // For example, LoadAssetAsync<Sprite>("Menu", "Icons/Gold") gives bundle menu and full
            // name assets/gameresources/menu/icons/gold.png.
            var fullAssetName = GetFullAssetName(assetBundleName, assetRelativePath, typeExtName);

            // A cached null, left by a failed load, takes this path too: onSuccess is not called
            // and the load is never retried.
            if (assetMap.ContainsKey(fullAssetName))
                return PendingAction.CreateEmpty(action => { if (onSuccess != null && assetMap[fullAssetName] != null) onSuccess(assetMap[fullAssetName] as T); });

            // A second request for a name already loading waits until the first load writes the
            // cache, instead of starting a duplicate load. Like the first load, it calls onSuccess
            // only when the asset was loaded.
            if (PendingLoadAssetNames.Contains(fullAssetName))
                return PendingAction.CreateNewWithGenericArg("waiting", WaitForPendingLoadAsset, action => { if (onSuccess != null && assetMap[fullAssetName] != null) onSuccess(assetMap[fullAssetName] as T); }, fullAssetName);

            // Marked pending before the action is created, so any request made before the load
            // ends waits instead of loading again; the callback removes the mark.
            PendingLoadAssetNames.Add(fullAssetName);
            var loadAsset = PendingAction.CreateNew<LoadAssetAsync>("load asset async", action =>
            {
                var a = action as LoadAssetAsync;
                PendingLoadAssetNames.Remove(fullAssetName);
                // The result is cached even when the load failed. Any waiters then finish, and
                // later requests get the stored result instead of retrying. It replaces the entry
                // that a synchronous LoadAsset may have cached in the meantime.
                assetMap[fullAssetName] = a.LoadedAsset;

                if (a.Success)
                {
                    if (onSuccess != null)
                        onSuccess(a.LoadedAsset as T);
                }
                else
                {
                    Debug.LogError(a.Error);
                }
            });
            loadAsset.AssetBundleName = assetBundleName.ToLower();
            // Resources loads take the path without folder prefix or extension, lower-cased, so
            // "UI/Bg" becomes ui/bg. Bundle loads take the full name.
            loadAsset.AssetName = assetBundleName == ResourcesFolder ? assetRelativePath.ToLower() : fullAssetName;
            loadAsset.AssetType = typeof (T);

            return loadAsset;
        }

        /// <summary>
        /// Synchronous counterpart of LoadAssetAsync that shares its cache. It does not check the
        /// pending set, so it can load an asset that an async request is still loading.
        /// </summary>
        public static T LoadAsset<T>(string assetBundleName, string assetRelativePath) where T: Object
        {
            assetBundleName = assetBundleName.ToLower();

            var typeExtName = FindAssetTypeExtName(typeof (T));
            var typeHash = typeof(T).GetHashCode();
            Dictionary<string, object> assetMap = null;
            if (!LoadedAssetsMap.ContainsKey(assetBundleName))
            {
                LoadedAssetsMap[assetBundleName] = new Dictionary<int, Dictionary<string, object>> {{typeHash, new Dictionary<string, object>()}};
                assetMap = LoadedAssetsMap[assetBundleName][typeHash];
            }
            else if (!LoadedAssetsMap[assetBundleName].ContainsKey(typeHash))
            {
                LoadedAssetsMap[assetBundleName][typeHash] = new Dictionary<string, object>();
                assetMap = LoadedAssetsMap[assetBundleName][typeHash];
            }
            else
            {
                assetMap = LoadedAssetsMap[assetBundleName][typeHash];
            }

            var fullAssetName = GetFullAssetName(assetBundleName, assetRelativePath, typeExtName);
            if (assetMap.ContainsKey(fullAssetName))
                return assetMap[fullAssetName] as T;

            // A null from either loader is stored like any result and returned on later calls
            // without retrying.
            if (assetBundleName == ResourcesFolder)
            {
                var asset = Resources.Load<T>(assetRelativePath);
                assetMap.Add(fullAssetName, asset);
                return asset;
            }
            else
            {
                var asset = AssetBundleManager.LoadAsset<T>(assetBundleName, fullAssetName);
                assetMap.Add(fullAssetName, asset);
                return asset;
            }
        }

        /// <summary>
        /// The array of sub-assets is cached under the main asset's name, in the type slot of T[],
        /// apart from a single asset of type T loaded from the same path.
        /// </summary>
        public static T[] LoadSubAssets<T>(string assetBundleName, string mainAssetRelativePath) where T : Object
        {
            assetBundleName = assetBundleName.ToLower();

            var typeExtName = FindAssetTypeExtName(typeof (T));
            var typeHash = typeof(T[]).GetHashCode();
            Dictionary<string, object> assetMap = null;
            if (!LoadedAssetsMap.ContainsKey(assetBundleName))
            {
                LoadedAssetsMap[assetBundleName] = new Dictionary<int, Dictionary<string, object>> {{typeHash, new Dictionary<string, object>()}};
                assetMap = LoadedAssetsMap[assetBundleName][typeHash];
            }
            else if (!LoadedAssetsMap[assetBundleName].ContainsKey(typeHash))
            {
                LoadedAssetsMap[assetBundleName][typeHash] = new Dictionary<string, object>();
                assetMap = LoadedAssetsMap[assetBundleName][typeHash];
            }
            else
            {
                assetMap = LoadedAssetsMap[assetBundleName][typeHash];
            }

            var fullAssetName = GetFullAssetName(assetBundleName, mainAssetRelativePath, typeExtName);
            if (assetMap.ContainsKey(fullAssetName))
                return assetMap[fullAssetName] as T[];

            if (assetBundleName == ResourcesFolder)
            {
                // Resources.LoadAll returns every T at that path: the sub-assets for a single file
                // or the contents of a folder. An empty array is cached like any other result.
                var subAssets = Resources.LoadAll<T>(mainAssetRelativePath);
                assetMap.Add(fullAssetName, subAssets);
                return subAssets;
            }
            else
            {
                var subAssets = AssetBundleManager.LoadSubAssets<T>(assetBundleName, fullAssetName);
                assetMap.Add(fullAssetName, subAssets);
                return subAssets;
            }
        }

        /// <summary>
        /// Neither cached nor de-duplicated, so each call loads again. The bundle name is passed
        /// through unchanged rather than lower-cased, and onSuccess gets the results cast to T only
        /// on success.
        /// </summary>
        public static PendingAction LoadAllAssetsAsync<T>(string assetBundleName, string relativePath, Action<T[]> onSuccess) where T : Object
        {
            var loadAction = PendingAction.CreateNew<LoadAllAssetsAsync>(string.Empty, action =>
            {
                var a = action as LoadAllAssetsAsync;
                if (a.Success)
                {
                    if (onSuccess != null)
                        onSuccess(a.LoadedAssets.Cast<T>().ToArray());
                }
                else
                {
                    Debug.LogError(a.Error);
                }
            });
            loadAction.AssetBundleName = assetBundleName;
            loadAction.RelativePath = relativePath;
            loadAction.AssetType = typeof (T);

            return loadAction;
        }
        #endregion

        #region some helper functions for the callers to conveniently instantiate a prefab.

        public static GameObject InstantiatePrefab(string assetBundleName, string prefabRelativePath, GameObject parent, Vector3 localPos, Quaternion localRot)
        {
            // Loaded as Object so the .prefab extension is used. An asset that is not a GameObject
            // makes the cast below throw.
            var prefab = LoadAsset<Object>(assetBundleName, prefabRelativePath);

            var obj = (GameObject)Instantiate(prefab);
            // With worldPositionStays false, the prefab keeps its local transform, which the next
            // lines then overwrite. With no parent, local values are world values.
            if (parent != null)
                obj.transform.SetParent(parent.transform, false);
            obj.transform.localPosition = localPos;
            obj.transform.localRotation = localRot;

            return obj;
        }

        public static GameObject InstantiatePrefab(string assetBundleName, string prefabRelativePath, GameObject parent, bool keepLocalPosAndRot)
        {
            var prefab = LoadAsset<Object>(assetBundleName, prefabRelativePath);

            var obj = (GameObject)Instantiate(prefab);
            if (parent != null)
                obj.transform.SetParent(parent.transform, false);

            // true keeps the prefab's own local position and rotation under the new parent; false
            // resets them to the origin and identity.
            if (!keepLocalPosAndRot)
            {
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
            }

            return obj;
        }

        /// <summary>
        /// Placement runs only after LoadAssetAsync delivers a non-null asset, so onSuccess is not
        /// called for a failed or cached-failed load. Rotation is always reset to identity.
        /// </summary>
        public static PendingAction InstantiatePrefabAsync(string assetBundleName, string prefabRelativePath, GameObject parent, Vector3 localPos, Action<GameObject> onSuccess)
        {
            return LoadAssetAsync<Object>(assetBundleName, prefabRelativePath, asset =>
            {
                var obj = (GameObject) Instantiate(asset);
                if (parent != null)
                    obj.transform.SetParent(parent.transform, false);
                obj.transform.localPosition = localPos;
                obj.transform.localRotation = Quaternion.identity;

                if (onSuccess != null)
                    onSuccess(obj);
            });
        }

        public static GameObject InstantiateRectTransformPrefab(string assetBundleName, string prefabRelativePath, GameObject parent, Vector2 anchoredPosition)
        {
            var prefab = LoadAsset<Object>(assetBundleName, prefabRelativePath);

            var obj = (GameObject)Instantiate(prefab);
            if (parent != null)
                obj.transform.SetParent(parent.transform, false);
            // anchoredPosition is measured from the RectTransform's anchors, so the same value
            // lands in different places for different anchor settings.
            obj.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
            obj.transform.localRotation = Quaternion.identity;

            return obj;
        }

        public static PendingAction InstantiateRectTransformPrefabAsync(string assetBundleName, string prefabRelativePath, GameObject parent, Vector2 anchoredPosition, Action<GameObject> onSuccess)
        {
            return LoadAssetAsync<Object>(assetBundleName, prefabRelativePath, asset =>
            {
                var obj = (GameObject)Instantiate(asset);
                // A prefab without a RectTransform is destroyed and the exception is thrown inside
                // the load callback, so onSuccess is not called.
                if (obj.GetComponent<RectTransform>() == null)
                {
                    Destroy(obj);
                    throw new UnityException(string.Format("{0} is not a rect transform prefab!", prefabRelativePath));
                }

                if (parent != null)
                    obj.transform.SetParent(parent.transform, false);
                obj.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;

                if (onSuccess != null)
                    onSuccess(obj);
            });
        }

        #endregion

        public static void CleanUp()
        {
            // Asks Unity to free assets that have no remaining references; the caches above are
            // not cleared here.
            Resources.UnloadUnusedAssets();
        }

        #region private functions

        private static string FindAssetTypeExtName(Type type)
        {
            // Sprite, Texture and Texture2D all share .png, so a sprite and a texture from the
            // same path get the same full name but sit in different type slots.
            if (type == typeof (Sprite) || type == typeof (Texture) || type == typeof (Texture2D))
                return ".png";
            if (type == typeof (Object) || type == typeof (GameObject))
                return ".prefab";
            if (type == typeof(TextAsset))
                return ".bytes";
            throw new Exception("Unknown asset type " + type.Name);
        }

        /// <summary>
        /// Polls once per frame with no timeout. It ends when the first load has finished and
        /// stored its result, which it does on failure too, even if the bundle was unloaded meanwhile.
        /// </summary>
        static IEnumerator WaitForPendingLoadAsset(string fullAssetName)
        {
            while (PendingLoadAssetNames.Contains(fullAssetName))
                yield return null;
        }

        /// <summary>
        /// Lower-cases the whole result so keys match case-insensitively. For example,
        /// ("assets/resources", "UI/Bg", ".png") gives assets/resources/ui/bg.png, and ("menu",
        /// "Hero", ".prefab") gives assets/gameresources/menu/hero.prefab.
        /// </summary>
        public static string GetFullAssetName(string assetBundleName, string assetRelativePath, string typeExtName)
        {
            // The player must refer to an asset in a resource folder via its path relative to any resource folder with its extension, case insensitive. 
            if (string.Equals(assetBundleName, ResourcesFolder, StringComparison.OrdinalIgnoreCase))
                return (ResourcesFolder + "/" + assetRelativePath + typeExtName).ToLower();

            return (AssetBundlePathPrefix + assetBundleName + "/" + assetRelativePath + typeExtName).ToLower();
        }

        /// <summary>
        /// log the keys which is the assets currently loaded
        /// </summary>
        public static void Log()
        {
            Debug.Log("ResourceManager Log Start");
            foreach (var bundleEntry in LoadedAssetsMap)
            {
                // Each line shows a bundle key and the number of type slots under it, not the
                // number of individual assets.
                var log = string.Format("hash {0} loaded asset count: {1}", bundleEntry.Key, bundleEntry.Value.Count);
                Debug.Log(log);
            }
            Debug.Log("ResourceManager Log Finish");
        }

        #endregion

        /// <summary>The bundles that callers name through constants.</summary>
        public static class ResourceGroups
        {
            public const string Menu = "Menu";
        }
    }


}
