/*
 * When tapped, this step buys the small hero card pack for the player. It flags the shop panel to
 * show the back-to-inventory tutorial after the next purchase. It then finds, among the shop's
 * hero pack panels, the one whose product is a CardPackSmall hero pack and fires its buy button.
 */
using System.Linq;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using static SellaRo.Assets.Scripts.Common.PurchaseCommon;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;
using eBottomPanelType = SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen.SubPanelTypes;


namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialShopBuyHeroPack : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            OnlineShopPanel panel = MainScreen.Instance.GetSubPanel<OnlineShopPanel>((int)eBottomPanelType.Shop);
            panel.NextPurchaseShowBackToInventoryTutorial = true;
            var heroPackButtons = panel.GetComponentsInChildren<MarketPlaceHeroCardPackPanel>().ToList();
            var heroCardPackSmall = heroPackButtons.FirstOrDefault(hcp => hcp.Product is ProductHeroCardPack && (hcp.Product as ProductHeroCardPack).ProductType == ExchangeProductType.CardPackSmall);
            // FirstOrDefault gives null when no such pack is listed. The buy is then skipped, yet
            // the flag set above stays on for the next purchase.
            if (heroCardPackSmall != null)
            {
                heroCardPackSmall.ButtonBuy.onClick.Invoke();
            }
        }
    }
}
