/*
 * When tapped, this step switches the main screen to its Social sub-panel. It then queues the
 * leaderboard Introduction step, passing 1, if the manager has no record of it being viewed.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;
using eBottomPanelType = SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen.SubPanelTypes;


namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialLeaderboardGotoLeaderboard : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            MainScreen ms = MainScreen.Instance;
            // The leaderboard is reached through the Social sub-panel, and a later step clicks
            // that panel's rewards button.
            ms.FocusOnSubPanel((int)eBottomPanelType.Social);
            if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialLeaderboard_Introduction))
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialLeaderboard_Introduction, 1f);
            }
        }
    }
}
