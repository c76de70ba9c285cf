/*
 * Shows the defeat popup, whose info panel stays hidden for MinWaitSeconds after Start and then
 * appears. Both buttons leave the battle: each sets which main-screen sub panel opens at startup,
 * index 0 or the shop, and then calls BackToMenu. BackToMenu starts loading the title scene
 * through the loading scene, unloading the gameplay and HUD scenes, and then uploads the last
 * game's stats for the current user.
 */
using System.Collections;
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Client.GamePlay;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.UI.BasicControls;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD
{
    [ScreenLogic.AssetBundle("InGameHUD")]
    public class DefeatPopup : ScreenLogic
    {
        private const float MinWaitSeconds = 1.5f;

        public GameObject InfoPanel;
        public Button ButtonOk;
        public Button ButtonGoToShop;

        private void ButtonOkClicked()
        {
            // Each button disables both buttons before leaving, so a second click cannot start
            // another transition.
            ButtonOk.interactable = false;
            ButtonGoToShop.interactable = false;
            Screens.MainScreen.StartupPanelIndex = 0;
            BackToMenu();
        }

        private void ButtonGoToShopClicked()
        {
            ButtonOk.interactable = false;
            ButtonGoToShop.interactable = false;
            Screens.MainScreen.StartupPanelIndex = (int)Screens.MainScreen.SubPanelTypes.Shop;
            BackToMenu();
        }

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine. The listeners are added before the wait,
        /// and only the panel's visibility is delayed.
        /// </summary>
        private IEnumerator Start()
        {
            InfoPanel.gameObject.SetActive(false);
            ButtonOk.onClick.AddListener(ButtonOkClicked);
            ButtonGoToShop.onClick.AddListener(ButtonGoToShopClicked);
            yield return new WaitForSeconds(MinWaitSeconds);
            InfoPanel.gameObject.SetActive(true);
        }

        private void BackToMenu()
        {
            SideBars.ShouldShow = true;

            const string newScene = "TitleScene";
            const string loadingScene = "LoadingScene";
            var shouldUnload = new List<string>() {"GamePlay", "InGameHUD"};
            var shouldCompleted = new List<string>() {"Menu"};
            LevelTransition.LoadLevel(newScene, loadingScene, shouldUnload, shouldCompleted);


            // The stats upload is built after the scene load has been started, from the user data
            // and LastGameStats held at that moment.
            UserData userData = ClientUserDataManager.Instance.UserData;
            UploadUserGamePlayStatsMessage message = new UploadUserGamePlayStatsMessage(new UploadUserGamePlayStatsMessage.RequestData()
            {
                UserId = userData.UserId,
                LastGameStats = PlayerStatsManager.Instance.LastGameStats
            });
            HttpMessageManager.SendHttpMessage(message);
        }
    }
}
