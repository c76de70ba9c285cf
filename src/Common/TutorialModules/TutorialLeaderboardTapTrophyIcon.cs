/*
 * When tapped, this step fires the rewards button of the SocialPanel found in the main screen's
 * Social sub-panel. Unless it was already viewed, it then queues the LeaderboardRewards step,
 * passing 1.
 */
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.Common;
using eBottomPanelType = SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen.SubPanelTypes;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialLeaderboardTapTrophyIcon : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            SocialPanel panel = MainScreen.Instance.GetSubPanel<SocialPanel>((int)eBottomPanelType.Social);
            panel.ButtonRewards.onClick.Invoke();
            if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialLeaderboard_LeaderboardRewards))
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialLeaderboard_LeaderboardRewards, 1f);
            }


        }
    }
}
