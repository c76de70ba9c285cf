/*
 * Shows one countdown number and, on Start, queues a pending sound action with the "Clock" clip.
 * Its owner sets the displayed value and colour through SetValue and SetColor.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD
{
    public class CountDownMessage : MonoBehaviour
    {
        public Text TimeText;

        private void Start()
        {
            PlaySFX playSFX = PendingAction.CreateNew<PlaySFX>("Clock Count Down");
            playSFX.ClipName = "Clock";
        }

        public void SetValue(int value)
        {
            TimeText.text = value.ToString();
        }

        public void SetColor(Color color)
        {
            TimeText.color = color;
        }
    }
}
