/*
 * Victory popup for online mode. On start it sets the message, hides the close button, fades out
 * the current music and fades in the victory track. After the popup fades out, it raises the base
 * close event and then loads the title scene through the loading scene.
 */
using System.Collections.Generic;
using Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.UI.BasicControls;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    internal class OnlineModeWonPopup : Popup
    {
        private void Start()
        {
            ContentTextBox.text = "Congratulations! You won!";
            ButtonClose.gameObject.SetActive(false);
            MusicTrackPlayer.Instance.FadeoutAll(1);
            MusicTrackPlayer.Instance.FadeinMusic(MusicTrackPlayer.MusicGroup.GamePlay, "Victory1");

            ButtonClose.onClick.AddListener(
                () =>
                {
                    ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
                });
        }

        /// <summary>
        /// The title scene loads through the loading scene, which unloads the GamePlay and
        /// InGameHUD bundles and waits for the Menu bundle.
        /// </summary>
        protected override void OnAfterFadeout()
        {
            // Runs first so Close subscribers are notified before the scene transition starts.
            base.OnAfterFadeout();
            string newSceneName = "TitleScene";
            string loadingSceneName = "LoadingScene";
            List<string> unloadAssetBundleNames = new List<string>()
            {
                "GamePlay",
                "InGameHUD"
            };
            LevelTransition.LoadLevel(newSceneName, loadingSceneName, unloadAssetBundleNames, new List<string>() { "Menu" });
        }
    }
}
