/*
 * On devices IPhoneXUtility reports as iPhone X, sets the sibling CanvasScaler's match value to 0
 * at Awake, so the canvas scales by screen width alone.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI
{
    [RequireComponent(typeof(CanvasScaler))]
    class FixCanvasSizeOnIPhoneX : MonoBehaviour
    {
        void Awake()
        {
            var canvasScaler = GetComponent<CanvasScaler>();
            if (canvasScaler != null && SellaRo.Assets.Scripts.Client.Common.IPhoneXUtility.IsIPhoneX())
            {
                canvasScaler.matchWidthOrHeight = 0;
            }
        }
    }
}
