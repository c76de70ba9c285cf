/*
 * When tapped, this step fires the click listeners of the upgrade-tier button on the
 * HeroDetailsPopup found on the screen stack. It then queues the ConfirmTierUp step, passing 0.5.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Client.UI.Screens;
using Scripts.Client.UI.BasicControls;


namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialHeroTierUpClickUpgradeTierButton : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            HeroDetailsPopup screen = ScreenStack.Instance.GetScreen<HeroDetailsPopup>();
            // Invoking onClick runs the button's listeners directly, whether or not the button is
            // interactable.
            screen.UpgradeTierButton.onClick.Invoke();
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroTierUp_ConfirmTierUp, 0.5f);
        }
    }
}
