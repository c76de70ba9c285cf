/*
 * Finishing this introduction only chains to the TapTrophyIcon step, passing 0.3, and skips that
 * step when the manager reports it already viewed. No UI is driven here.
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
    class TutorialLeaderboardIntroduction : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();

            if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialLeaderboard_TapTrophyIcon))
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialLeaderboard_TapTrophyIcon, 0.3f);
            }
        }
    }
}
