/*
 * Shows an animated waiting message while an online fight is being set up. Start begins a
 * repeating pending action that advances a dot counter every half second. Update redraws the label
 * each frame from the current prefix and dot count, and SetConnectionConstructed swaps the prefix.
 * The pending action is stopped once the screen has faded out.
 */
using System.Collections;
using System.Text;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    internal class OnlineFightWaitingScreen : ScreenLogic
    {
        public Text LoadingTextBox;

        private const int MaxDotCount = 5;
        private const string WaitingOpponentText = "Looking for an opponent ";
        private const string LoadingText = "Connection Constructed. Loading ";

        private string _text;
        private int _dotCount;
        private PendingAction _updatingText;

        void Start()
        {
            _text = WaitingOpponentText;
            _updatingText = PendingAction.CreateNew("Updating text", UpdateText);
        }

        void Update()
        {
            LoadingTextBox.text = _text + GetDotText(_dotCount);
        }

        private static string GetDotText(int dotCount)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < dotCount; i++)
            {
                sb.Append(".");
            }
            return sb.ToString();
        }

        private IEnumerator UpdateText()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                // The modulo keeps the count in 0 to 4. From 4 it becomes (4+1)%5 = 0, so at most
                // four dots are shown before the cycle restarts.
                _dotCount = (_dotCount + 1) % MaxDotCount;
            }
        }

        public void SetConnectionConstructed()
        {
            _text = LoadingText;
        }

        protected override void OnAfterFadeout()
        {
            _updatingText.Stop(false);
            _updatingText = null;
        }
    }
}
