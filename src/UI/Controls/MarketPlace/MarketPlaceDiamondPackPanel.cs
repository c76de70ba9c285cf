/*
 * Fills a diamond-pack tile from a product: the name, the price string as given, the contents, the
 * icon, and an optional bonus line.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.UI;
using Assets.SmartLocalization.Scripts.uGUI;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using TMPro;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    public class MarketPlaceDiamondPackPanel : MarketPlaceProductPanel
    {
        public Text ContentsText;
        public GameObject BonusContentsParent;
        public LocalizedTmpText BonusContentsText;
        public TMP_Text Price;
        public Image ProductIcon;
        public Text ProductNameUnityText;

        public override void Setup(IMarketPlaceProduct product)
        {
            Product = product;
            ProductNameUnityText.text = Product.ProductName;
            Price.text = Product.ProductPrice;
            ContentsText.text = product.ProductContents;
            // Unlike the other pack panels, this one sets the bonus text as a localization key on
            // a LocalizedTmpText, so BonusContents must name a key. An empty value hides the bonus
            // row.
            if (string.IsNullOrEmpty(product.BonusContents))
            {
                BonusContentsParent.gameObject.SetActive(false);
            }
            else
            {
                BonusContentsParent.gameObject.SetActive(true);
                BonusContentsText.TextKey = product.BonusContents;
            }
            // Icons load from the Menu bundle, under the MarketPlaceProducts folder, by the
            // product's IconName.
            ProductIcon.sprite = ResourceManager.LoadAsset<Sprite>("Menu", @"Common/Textures/MarketPlaceProducts/" + product.IconName);
        }
    }
}
