/*
 * When tapped, this step switches the main screen to its campaign sub-panel and then queues the
 * StartCampaignFight tutorial with zero. The player is therefore on the campaign map before that
 * step appears.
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
    class TutorialGoToCampaignScreen : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();

            MainScreen.Instance.FocusOnSubPanel((int)eBottomPanelType.Campaign);
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialStartCampaignFight, 0.0f);
        }
    }
}
