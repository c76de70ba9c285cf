/*
 * Fills an element-shard pack tile from a product and keeps its name and contents text in step
 * with language changes. Setup stores the product, writes a diamond sprite tag before the price,
 * fills in the contents, shows the bonus row only when there is bonus text, and loads the icon.
 * OnLanguageChanged then rewrites the name and contents from the stored product.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.UI;
using SellaRo.Assets.Scripts.Client.UI.Common;
using Assets.SmartLocalization.Scripts.uGUI;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using Scripts.Client.Common;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    public class MarketPlaceElementShardPackPanel : MarketPlaceProductPanel
    {
        public LocalizedTmpText ContentsText;
        public GameObject BonusContentsParent;
        public TMP_Text BonusContentsText;
        public TMP_Text DiamondPrice;
        public Image ProductIcon;

        /// <summary>
        /// Paired with OnDisable, so that an inactive or destroyed panel stops receiving language
        /// events.
        /// </summary>
        void OnEnable()
        {
            LanguageManager.Instance.OnChangeLanguage += OnLanguageChanged;
        }

        void OnDisable()
        {
            LanguageManager.Instance.OnChangeLanguage -= OnLanguageChanged;
        }

        public override void Setup(IMarketPlaceProduct product)
        {
            Product = product;
            ProductName.text = Product.ProductName;
            // The price is shown as an inline diamond sprite tag, sized and offset through
            // InlineSpritesHelper, followed by a space and the product's price string.
            DiamondPrice.text = string.Format("{0} {1}",
                InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Diamond), 150, -0.15f), product.ProductPrice);
            ContentsText.Text.text = product.ProductContents;
            if (string.IsNullOrEmpty(product.BonusContents))
            {
                BonusContentsParent.gameObject.SetActive(false);
            }
            else
            {
                BonusContentsParent.gameObject.SetActive(true);
                BonusContentsText.text = product.BonusContents;
            }

            ProductIcon.sprite = ResourceManager.LoadAsset<Sprite>("Menu",
                @"Common/Textures/MarketPlaceProducts/" + product.IconName);
        }

        /// <summary>
        /// Reads Product, so it relies on Setup having run before the language changes. The bonus
        /// and price text are not refreshed here.
        /// </summary>
        void OnLanguageChanged(LanguageManager thislanguagemanager)
        {      
            ProductName.text = Product.ProductName;   
            ContentsText.Text.text = Product.ProductContents;
        }
    }
}
