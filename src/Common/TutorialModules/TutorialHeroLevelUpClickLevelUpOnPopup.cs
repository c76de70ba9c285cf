/*
 * When tapped, this step finds the HeroDetailsPopup on the screen stack and fires its level-up
 * button's click listeners as a real tap would. It then queues the ConfirmLevelUp step, passing
 * 0.5.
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
    class TutorialHeroLevelUpClickLevelUpOnPopup : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            // Relies on a HeroDetailsPopup already being on the screen stack at the moment the
            // player finishes this step.
            HeroDetailsPopup screen = ScreenStack.Instance.GetScreen<HeroDetailsPopup>();
            screen.LevelUpButton.onClick.Invoke();
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroLevelUp_ConfirmLevelUp, 0.5f);
        }
    }
}
