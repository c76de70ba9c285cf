using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
    /// <summary>A spinner shown over the screens while its pending action runs.</summary>
    public class LoadingCircle : MonoBehaviour
    {
        private PendingAction _action;

        public static LoadingCircle Create(string assetBundleName, string prefabPath, PendingAction action, GameObject parent = null)
        {
            var obj = ResourceManager.InstantiatePrefab(assetBundleName, prefabPath, parent != null ? parent : ScreenStack.Instance.gameObject, false);
            var circle = obj.GetOrAddComponent<LoadingCircle>();
            circle._action = action;
            return circle;
        }

        private void Update()
        {
            // A finished action destroys itself, so it then compares equal to null.
            if (_action == null)
            {
                Destroy(gameObject);
            }
        }
    }
}
