/*
 * When tapped, this step returns the main screen to its campaign sub-panel. It then queues the
 * StartNextFight step of the hero level-up tutorial, passing 0.1 rather than zero.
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
    class TutorialHeroLevelUpBackToCampaignArea : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            var ms = MainScreen.Instance;
            ms.FocusOnSubPanel((int)eBottomPanelType.Campaign);
            // The next step is queued every time, whether or not the manager reports it as viewed.
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroLevelUp_StartNextFight, 0.1f);
        }
    }
}
