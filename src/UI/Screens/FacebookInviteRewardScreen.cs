/*
 * Confirms an invite reward: the first OK press fires the user-inventory refresh event and closes
 * the screen.
 */
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.BasicControls;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class FacebookInviteRewardScreen : EscapableScreen
    {
        public Button ButtonOk;

        private bool _clicked;

        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        private void Start()
        {
            ButtonOk.onClick.AddListener(OnButtonOkClicked);
        }

        private void OnButtonOkClicked()
        {
            // Guards against repeated presses, so the refresh event fires and the screen is
            // removed once per instance.
            if (_clicked) return;

            _clicked = true;
            ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
            ScreenStack.Instance.RemoveScreen(this);
        }
    }
}
