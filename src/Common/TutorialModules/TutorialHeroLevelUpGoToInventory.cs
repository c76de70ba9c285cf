/*
 * When tapped, this step moves the main screen to its inventory sub-panel. It then queues the
 * ClickOnCard step of the hero level-up tutorial with zero, unless the manager reports that step
 * as already viewed.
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
    public class TutorialHeroLevelUpGoToInventory : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            MainScreen ms = MainScreen.Instance;
            ms.FocusOnSubPanel((int)eBottomPanelType.Inventory);

            // The viewed check keeps a repeat run of this step from showing ClickOnCard again,
            // while the switch to inventory still happens.
            if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialHeroLevelUp_ClickOnCard))
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroLevelUp_ClickOnCard, 0.0f);
            }
        }
    }
}
