/*
 * Wires two buttons on Start, and both close the popup through ScreenStack. Only Rate changes user
 * data: it opens the Google Play store address held in MyRemoteSettings, then sets RatedUs.
 */
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    /// <summary>Asks the player to rate the game: Rate opens the store page and sets RatedUs; Later just closes.</summary>
    public class RateAppPopup : EscapableScreen
    {
        public Button ButtonRate;
        public Button ButtonLater;

        protected override void OnAfterFadein()
        {
            // Escape can close the popup only once its fade-in has finished.
            CanEscape = true;
        }

        private void Start()
        {
            ButtonRate.onClick.AddListener(() =>
            {
                Application.OpenURL(MyRemoteSettings.AppUrl_GooglePlayStore);
                ClientUserDataManager.Instance.UserData.RatedUs = true;
                ScreenStack.Instance.RemoveScreen(this);
            });
            ButtonLater.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));
        }
    }
}
