using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Common
{
    /// <summary>A tooltip shown over the screens; at most one is open.</summary>
    public class ToolTipPopup : MonoBehaviour
    {
        private static ToolTipPopup _shown;

        private void Awake()
        {
            _shown = this;
        }

        /// <summary>Closes the open tooltip, if any.</summary>
        public static void ForceQuit()
        {
            if (_shown != null)
            {
                Destroy(_shown.gameObject);
            }
        }
    }
}
