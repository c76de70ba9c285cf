/*
 * Finishing this step only chains to the CloseRewardsPopup step of the leaderboard tutorial,
 * passing 0.3. It skips that step when the manager reports it already viewed, and it drives no UI
 * itself.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;


namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialLeaderboardLeaderboardRewards : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialLeaderboard_CloseRewardsPopup))
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialLeaderboard_CloseRewardsPopup, 0.3f);
            }
        }
    }
}
