/*
 * Popup with a single OK button that removes it from the screen stack; escape becomes available
 * once its fade-in ends.
 */
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class AllLevelsFinishedPopup : BasicControls.EscapableScreen
    {
        public Button ButtonOk;

        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        void Start()
        {
            ButtonOk.onClick.AddListener(() =>
            {
                global::Scripts.Client.UI.BasicControls.ScreenStack.Instance.RemoveScreen(this);
            });
        }
    }
}
