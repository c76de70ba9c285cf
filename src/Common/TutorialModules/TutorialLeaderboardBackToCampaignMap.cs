/*
 * When tapped, this step returns the main screen to its campaign sub-panel. It then queues the
 * StartNextFight step of the leaderboard tutorial, passing 0.5, if the manager has no record of
 * that step being viewed.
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
    class TutorialLeaderboardBackToCampaignMap : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            MainScreen ms = MainScreen.Instance;
            ms.FocusOnSubPanel((int)eBottomPanelType.Campaign);
            // The viewed check stops a repeat of this step from showing StartNextFight twice,
            // while the panel switch still happens.
            if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialLeaderboard_StartNextFight))
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialLeaderboard_StartNextFight, 0.5f);
            }
        }
    }
}
