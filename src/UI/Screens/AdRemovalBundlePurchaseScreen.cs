/*
 * Sale popup for one marketplace product. Setup shows the store price as the sale price and, when
 * a digit position is found in it, an old price derived from it. Buy passes the product to
 * BuyProductClicked and closes the screen, close only closes it, and escape is enabled once
 * fade-in ends.
 */
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using Assets.SmartLocalization.Scripts.uGUI;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.BasicControls;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class AdRemovalBundlePurchaseScreen : EscapableScreen
    {
        private const float OriginalValue = 2f;

        public IMarketPlaceProduct Product;

        [SerializeField]
        private Button _buttonBuy;

        [SerializeField]
        private Button _buttonClose;

        [SerializeField]
        private LocalizedTmpText _oldPriceText;

        [SerializeField]
        private LocalizedTmpText _newPriceText;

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

            _newPriceText.Parameters = new object[] { product.ProductPrice };
            _newPriceText.TextKey = "UI.Common.OnSalePrice";

            var firstDigitIndex = Assets.Scripts.Client.UI.Controls.MarketPlace.MarketPlaceCommon.GetFirstDigitIndex(Product.ProductPrice);
            // A result of -1 means no digit position was found, and the old price text is then
            // emptied.
            if (firstDigitIndex == -1)
            {
                _oldPriceText.Text.text = string.Empty;
            }
            else
            {
                var price = Assets.Scripts.Client.UI.Controls.MarketPlace.MarketPlaceCommon.GetPrice(product);
                // The numeric price doubled, floored, plus 0.99: if GetPrice yields 4.99, 9.98
                // floors to 9 and shows 9.99.
                var oldPrice = Mathf.Floor(price * OriginalValue) + 0.99f;
                // The text before firstDigitIndex, such as a currency sign, is kept as a prefix:
                // "€4.99" gives "€9.99".
                _oldPriceText.Parameters = new object[] { Product.ProductPrice.Substring(0, firstDigitIndex) + oldPrice.ToString("F2") };
                _oldPriceText.TextKey = "UI.Common.OldPrice";
            }
        }

        private void OnbuttonCloseClicked()
        {
            ScreenStack.Instance.RemoveScreen(this);
        }

        private void OnButtonBuyClicked()
        {
            // Escape is turned off before the callback, so it remains off while this screen is
            // being removed.
            CanEscape = false;

            BuyProductClicked?.Invoke(Product);

            ScreenStack.Instance.RemoveScreen(this);
        }
    }
}
