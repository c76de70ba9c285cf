/*
 * When tapped, this step confirms the level-up by firing the HeroLevelUpPopup's level-up button.
 * Instead of queuing a step itself, it sets a static flag on HeroLevelUpFinishScreen.
 */
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.UI.BasicControls;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    internal class TutorialHeroLevelUpConfirmLevelUp : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
             HeroLevelUpPopup screen = ScreenStack.Instance.GetScreen<HeroLevelUpPopup>();
            screen.ButtonLevelUp.onClick.Invoke();

            HeroLevelUpFinishScreen.ShowTutorialAfterClose = true;
        }

    }
}
