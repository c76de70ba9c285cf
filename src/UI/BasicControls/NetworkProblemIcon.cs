using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
    /// <summary>An icon over the screens telling that the network failed; it goes away by itself.</summary>
    public class NetworkProblemIcon : MonoBehaviour
    {
        public const float DisplaySeconds = 2f;

        public static NetworkProblemIcon Create(string assetBundleName, string prefabPath)
        {
            var obj = ResourceManager.InstantiatePrefab(assetBundleName, prefabPath, ScreenStack.Instance.gameObject, false);
            Destroy(obj, DisplaySeconds);
            return obj.GetOrAddComponent<NetworkProblemIcon>();
        }
    }
}
