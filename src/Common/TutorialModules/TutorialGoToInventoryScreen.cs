/*
 * When tapped, this step brings the main screen to its inventory sub-panel. It then queues the
 * first step of the hero-card allocation tutorial, passing zero.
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
    public class TutorialGoToInventoryScreen : TutorialOneScreen
    {

        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            MainScreen ms = MainScreen.Instance;
            // Unlike the formation and level-up inventory steps, this one queues its next step
            // without first asking whether it was already viewed.
            ms.FocusOnSubPanel((int)eBottomPanelType.Inventory);
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialAllocateHeroCardStep1, 0.0f);
        }

    }
}
