/*
 * When tapped, this step closes the HeroDetailsPopup by firing its close button's click listeners.
 * It then queues the BackToCampaignArea step of the hero level-up tutorial, passing 0.1.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Client.UI.Screens;


namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialHeroLevelUpClosePopup : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            // Assumes the level-up flow has left a HeroDetailsPopup on the screen stack when this
            // step ends.
            HeroDetailsPopup screen = ScreenStack.Instance.GetScreen<HeroDetailsPopup>();
            screen.ButtonClose.onClick.Invoke();
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroLevelUp_BackToCampaignArea, 0.1f);
        }
    }
}
