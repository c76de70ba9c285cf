/*
 * When the player taps this step, it opens the daily campaign entry on the main screen's campaign
 * sub-panel, just as a tap on it would. It then queues the TutorialDailyRift_TapEnter step,
 * passing 0.5.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using eBottomPanelType = SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen.SubPanelTypes;


namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialDailyRiftTapOnDailyRift : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            MainScreen ms = MainScreen.Instance;
            CampaignPanel campaignPanel = ms.GetSubPanel<CampaignPanel>((int) eBottomPanelType.Campaign);
            // This plays the tap the step asked for, so the daily entry is already open when the
            // next step is queued.
            campaignPanel.OnDailyCampaignEntryClicked();

            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialDailyRift_TapEnter, 0.5f);
        }
    }
}
