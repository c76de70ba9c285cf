/*
 * When tapped, this step closes the LeaderboardRewardsScreen if one is on the screen stack. Unless
 * it was already viewed, it then queues the BackToCampaignMap step of the leaderboard tutorial,
 * passing 0.3.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;
using Scripts.Client.UI.BasicControls;


namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialLeaderboardCloseRewardsPopup : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            LeaderboardRewardsScreen screen = ScreenStack.Instance.GetScreen<LeaderboardRewardsScreen>();
            // When GetScreen returns null, the close is skipped but the next step below is still
            // queued.
            if (screen != null)
            {
                screen.ButtonClose.onClick.Invoke();
            }

            if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialLeaderboard_BackToCampaignMap))
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialLeaderboard_BackToCampaignMap, 0.3f);
            }
        }
    }
}
