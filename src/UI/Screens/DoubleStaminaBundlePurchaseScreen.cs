/*
 * Shows a discounted bundle offer with the store price as the sale price and a computed,
 * struck-through "old" price, then passes the product to whoever listens when Buy is pressed.
 * Setup must be called with the product before the screen is useful, since both price labels and
 * the Product used by Buy come from it. Both buttons close the screen through the shared
 * ScreenStack.
 */
using System;
using Assets.SmartLocalization.Scripts.uGUI;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class DoubleStaminaBundlePurchaseScreen : EscapableScreen
    {
        /// <summary>
        /// Multiplier applied to the sale price to produce the displayed old price.
        /// </summary>
        private const float OriginalValue = 2F;
        public IMarketPlaceProduct Product;

        [SerializeField] private Button _buttonBuy;
        [SerializeField] private Button _buttonClose;
        [SerializeField] private LocalizedTmpText _oldPriceText;
        [SerializeField] private LocalizedTmpText _newPriceText;

        /// <summary>
        /// Raised with the current Product when Buy is pressed; if nothing is subscribed, Buy only
        /// closes the screen.
        /// </summary>
        public Action<IMarketPlaceProduct> BuyProductClicked;

        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        private void Awake()
        {
            _buttonBuy.onClick.AddListener(OnButtonBuyClicked);
            _buttonClose.onClick.AddListener(OnbuttonCloseClicked);
        }

        public void Setup(IMarketPlaceProduct product)
        {
            Product = product;

            _newPriceText.Parameters = new object[] {product.ProductPrice};
            _newPriceText.TextKey = "UI.Common.OnSalePrice";

            // The text before the first digit is kept as the currency prefix for the old price; a
            // result of -1 leaves the old-price label blank.
            var firstDigitIndex = MarketPlaceCommon.GetFirstDigitIndex(Product.ProductPrice);
            if (firstDigitIndex == -1)
            {
                _oldPriceText.Text.text = string.Empty;
            }
            else
            {
                var price = MarketPlaceCommon.GetPrice(product);
                // If GetPrice returns 4.99, the result is Floor(9.98) + 0.99 = 9.99, so the old
                // price always ends in .99.
                var displayPrice = Mathf.Floor(price * OriginalValue) + 0.99F;
                _oldPriceText.Parameters = new object[]
                {
                    $"{Product.ProductPrice.Substring(0, firstDigitIndex)}{displayPrice:F2}"
                };
                _oldPriceText.TextKey = "UI.Common.OldPrice";
            }
        }

        private void OnbuttonCloseClicked()
        {
            ScreenStack.Instance.RemoveScreen(this);
        }

        private void OnButtonBuyClicked()
        {
            // The listener gets the product before the screen is removed.
            BuyProductClicked?.Invoke(Product);
            ScreenStack.Instance.RemoveScreen(this);
        }
    }
}
