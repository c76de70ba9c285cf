/*
 * Fills a gold-pack tile, priced in diamonds, from a product and redraws its name and contents
 * when the language changes. Setup must run before any language change, since the handler reads
 * the stored product again. Enabling the panel subscribes it to LanguageManager, and disabling it
 * unsubscribes.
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
    public class MarketPlaceGoldPackPanel : MarketPlaceProductPanel
    {
        public LocalizedTmpText ContentsText;
        public GameObject BonusContentsParent;
        public TMP_Text BonusContentsText;
        public TMP_Text DiamondPrice;
        public Image ProductIcon;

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
            // The price text is the diamond sprite tag followed by the price string, the same
            // layout the other diamond-priced panels use.
            DiamondPrice.text = string.Format("{0} {1}",
                InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Diamond), 150, -0.15f), product.ProductPrice);
            ContentsText.Text.text = product.ProductContents;
            // Empty or null bonus text hides the whole bonus row rather than leaving it blank.
            if (string.IsNullOrEmpty(product.BonusContents))
            {
                BonusContentsParent.gameObject.SetActive(false);
            }
            else
            {
                BonusContentsParent.gameObject.SetActive(true);
                BonusContentsText.text = product.BonusContents;
            }
            ProductIcon.sprite = ResourceManager.LoadAsset<Sprite>("Menu", @"Common/Textures/MarketPlaceProducts/" + product.IconName);
        }

        /// <summary>
        /// Only the name and contents are rewritten; the bonus and price text keep what Setup set.
        /// </summary>
        void OnLanguageChanged(LanguageManager thislanguagemanager)
        {      
            ProductName.text = Product.ProductName;   
            ContentsText.Text.text = Product.ProductContents;
        }
    }
}
