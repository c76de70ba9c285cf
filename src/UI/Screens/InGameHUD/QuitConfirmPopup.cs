/*
 * Asks the player to confirm leaving a battle; its opener sets the RetreatConfirmed and
 * PopupClosed callbacks. While shown, it hides the gameplay action progress queue and shows it
 * again after fade-out. No removes the popup. Retreat removes it, runs RetreatConfirmed and
 * reports a level-quit analytics event. PopupClosed is raised from OnDestroy, so it runs whichever
 * way the popup goes away.
 */
using System;
using SellaRo.Assets.Scripts.Client.GamePlay;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using Assets.Scripts.Client.Common.User;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD
{
    [ScreenLogic.AssetBundle("InGameHUD")]
    public class QuitConfirmPopup : BasicControls.EscapableScreen
    {
        public Button ButtonNo;
        public Button ButtonRetreat;

        public System.Action RetreatConfirmed;
        public System.Action PopupClosed;

        #region MonoBehavior Functions

        void Start()
        {
            ButtonNo.onClick.AddListener(
                () =>
                {
                    ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
                });

            ButtonRetreat.onClick.AddListener(OnButtonRetreatClicked);

            // Guarded so the popup still opens when there is no gameplay context; the same check
            // guards Show after fade-out.
            if (GamePlayContext.Instance != null)
            {
                GamePlayContext.Instance.ActionProgressQueue.Hide();
            }
        }

        void OnDestroy()
        {
            if (this.PopupClosed != null)
            {
                this.PopupClosed();
            }
        }

        #endregion

        protected override void OnAfterFadein()
        {
            // Escape only becomes allowed once the fade-in has finished.
            this.CanEscape = true;
        }

        private void OnButtonRetreatClicked()
        {
            // Disabling the button first keeps a repeated click from running the retreat callback
            // and analytics twice.
            ButtonRetreat.interactable = false;

            ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
            
            if (this.RetreatConfirmed != null)
            {
                this.RetreatConfirmed();
            }

            // This relies on enum order. Races from RandomStage1 upward report the fight's own
            // level order and always count as the active stage. Campaign races report the total
            // level order and whether the fight matches the user's current campaign race and
            // level.
            if (GamePlayContext.CurrentFightRace >= CampaignRace.RandomStage1)
            {
                AnalyticsEventHelper.LevelQuit(GamePlayContext.CurrentFightRace, GamePlayContext.CurrentFightLevelOrder, true);
            }
            else
            {
                bool isActiveStage = ClientUserDataManager.Instance.UserData.Campaign.Race == GamePlayContext.CurrentFightRace
                                     && ClientUserDataManager.Instance.UserData.Campaign.LevelOrder == GamePlayContext.CurrentFightLevelOrder;
                int totalLevelOrder = global::SellaRo.Assets.Scripts.Client.Common.GamePlayConfigManager.Instance.GetTotalLevelOrder(GamePlayContext.CurrentFightRace, GamePlayContext.CurrentFightLevelOrder);
                AnalyticsEventHelper.LevelQuit(GamePlayContext.CurrentFightRace, totalLevelOrder, isActiveStage);
            }
        }

        protected override void OnAfterFadeout()
        {
            if (GamePlayContext.Instance != null)
            {
                GamePlayContext.Instance.ActionProgressQueue.Show();
            }
        }
    }
}
