/*
 * Finishing this introduction only chains to the BuyHeroPack step of the shop tutorial, passing
 * zero, without checking whether that step was viewed.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;


namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialShopIntroduction : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialShop_BuyHeroPack, 0.0f);
        }
    }
}
