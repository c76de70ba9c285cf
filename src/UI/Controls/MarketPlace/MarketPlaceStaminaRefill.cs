/*
 * Fills a stamina-refill tile with its name, a diamond-tagged price and an icon, and rewrites the
 * name when the language changes. This tile has no contents or bonus rows.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.UI;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using Scripts.Client.Common;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    public class MarketPlaceStaminaRefill : MarketPlaceProductPanel
    {
        public TMP_Text DiamondPrice;
        public Image ProductIcon;

        /// <summary>
        /// Must be balanced by OnDisable; otherwise LanguageManager would keep calling back into a
        /// disabled tile.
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
            DiamondPrice.text = string.Format("{0} {1}",
                InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Diamond), 150, -0.15f), product.ProductPrice);
            ProductIcon.sprite = ResourceManager.LoadAsset<Sprite>("Menu", @"Common/Textures/MarketPlaceProducts/" + product.IconName);
        }

        /// <summary>
        /// Uses the Product set in Setup, so a language change before Setup would dereference null.
        /// </summary>
        void OnLanguageChanged(LanguageManager thislanguagemanager)
        {      
            ProductName.text = Product.ProductName;            
        }
    }
}
