/*
 * When tapped, this step switches the main screen to its Shop sub-panel. It then queues the shop
 * Introduction step, passing zero, so that step appears over the shop.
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
    public class TutorialShopGoToShop : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            MainScreen.Instance.FocusOnSubPanel((int)eBottomPanelType.Shop);
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialShop_Introduction, 0.0f);
        }
    }
}
