/*
 * Shows the victory popup, reports the finished campaign fight to the server and then hands off to
 * the fight end screen. Start sends the report with four callbacks. On success the response is
 * stored and a coroutine starts that waits for both a minimum delay and the fade-in flag. A
 * server-side failure or a network error shows a popup that returns to the title scene, while a
 * timeout offers a retry that resends the same report. The fade-in override and the waiting
 * coroutine share _canContinue.
 */
using Assets.Scripts.Client.Audio;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.UI.Screens.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Client.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD
{
    [ScreenLogic.AssetBundle("InGameHUD")]
    public class VictoryPopup : ScreenLogic
    {
        /// <summary>
        /// Minimum delay counted from when the success response arrives, not from when the popup
        /// opened.
        /// </summary>
        private const float MinWaitSeconds = 1.5f;

        /// <summary>
        /// Set once fade-in ends; WaitAndGoToFightEndScreen polls it every frame, so the next
        /// screen is pushed only after fade-in has completed.
        /// </summary>
        private bool _canContinue = false;
        private ReportCampaignFightEndMessage.ResponseData _responseData;

        /// <summary>
        /// Sent with the report, so the values these hold at send time, including on a retry after
        /// a timeout, are what the server receives.
        /// </summary>
        public static bool AllHeroAlive { get; set; }
        public static bool AllHero50PlusPercentHpLeft { get; set; }

        private void Start()
        {
            MainScreen.StartupPanelIndex = 0;

            ReportCampaignFightEnd();

            MusicTrackPlayer.Instance.FadeoutAll(1f);
            MusicTrackPlayer.Instance.FadeinMusic(MusicTrackPlayer.MusicGroup.GamePlay, "Victory1", 1f);

        }

        protected override void OnAfterFadein()
        {
            _canContinue = true;
        }

        private void ReportCampaignFightEnd()
        {
            OnlineUserDataAdapter.ReportCampaignFightEnd(GamePlayContext.CurrentFightId, 
                GamePlayContext.CurrentFightRace, 
                GamePlayContext.CurrentFightLevelOrder, 
                AllHeroAlive, 
                AllHero50PlusPercentHpLeft,
                OnReportFightEndSuccess,
                OnReportFightEndFailed,
                (error, errorDetails) => StartCoroutine(OnNetworkError(error, errorDetails)),
                () => StartCoroutine(OnNetworkTimeout()));
        }

        private IEnumerator OnNetworkError(string error, string errorDetails)
        {
            InGameDebugManager.Instance.Append("Report campaign fight end error: " + error);
            InGameDebugManager.Instance.Append("Error details: " + errorDetails);

            yield return ScreenStack.Instance.PopupNoCloseButton(error, "UI.Common.OK", delegate
            {
                LevelTransition.LoadLevel("TitleScene", "LoadingScene", 
                    new List<string>() {"GamePlay", "InGameHUD"}, new List<string>() {"Menu"}, bCrossFadeWaitingTime: true);
            });
        }

        private IEnumerator OnNetworkTimeout()
        {
            InGameDebugManager.Instance.Append("Time out error on reporting campaign fight end.");

            yield return ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.NetworkError", "UI.Common.Retry", delegate
            {
                // Retry resends the whole report with the current fight context and the current
                // hero flags.
                ReportCampaignFightEnd();
            });
        }
        
        protected void OnReportFightEndSuccess(ReportCampaignFightEndMessage.ResponseData responseData)
        {
            _responseData = responseData;

            StartCoroutine(WaitAndGoToFightEndScreen());
        }

        private void OnReportFightEndFailed(ReportCampaignFightEndMessage.ResponseData responseData)
        {
            ScreenStack.Instance.PopupNoCloseButton(responseData.ErrorMessage, "UI.Common.OK", delegate
            {
                LevelTransition.LoadLevel("TitleScene", "LoadingScene", 
                    new List<string>() {"GamePlay", "InGameHUD"}, new List<string>() {"Menu"}, bCrossFadeWaitingTime: true);
            });
        }

        IEnumerator WaitAndGoToFightEndScreen()
        {
            // Example: a response at 0.4 s with fade-in done at 0.8 s gives a push at 1.9 s; if
            // fade-in had not finished by then, the loop below keeps waiting frame by frame.
            yield return new WaitForSeconds(MinWaitSeconds);

            while (!_canContinue)
                yield return null;

            // Started on ScreenStack.Instance rather than on this popup, so the push coroutine
            // does not depend on the popup, which is removed shortly after.
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<CampaignFightEndScreen>("CampaignFightEndScreen/Screen", delegate(CampaignFightEndScreen screen)
            {
                screen.FightEndResponse = _responseData;
                SideBars.ShouldShow = true;
            }));

            // Short pause before removing this popup so the new screen has begun pushing first.
            yield return new WaitForSeconds(0.1f);

            ScreenStack.Instance.RemoveScreen(this);
        }
    }
}
