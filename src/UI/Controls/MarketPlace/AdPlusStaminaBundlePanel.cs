/*
 * Shows the market place row for a bundle and removes that row on iPhone once the user owns both
 * ad removal and double stamina. Awake routes a tap anywhere on the row to the base class's buy
 * event. Setup shows the store price, plus an old price derived from it, through the localized
 * OldPrice text. Update checks ownership every frame.
 */
using Assets.Scripts.Client.Common.User;

using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    using global::Assets.SmartLocalization.Scripts.uGUI;

    using SellaRo.Assets.Scripts.Common;
    using SellaRo.Assets.Scripts.Client.InGamePurchase;

    using TMPro;

    using UnityEngine.UI;

    class AdPlusStaminaBundlePanel : MarketPlaceProductPanel
    {
        public Button WholeAreaButton;

        public TMP_Text PriceText;

        public LocalizedTmpText OriginalPriceText;

        /// <summary>
        /// Multiplier used to derive the old price that is displayed.
        /// </summary>
        private const float OriginalValue = 2.5f;
        private void Awake()
        {
            this.WholeAreaButton.onClick.AddListener(this.OnButtonBuyClicked);
        }

        private void OnButtonBuyClicked()
        {
            this.FireBuyButtonClickedEvent();
        }

        public override void Setup(IMarketPlaceProduct product)
        {
            this.Product = product;
            this.PriceText.text = this.Product.ProductPrice;
            var firstDigitIndex = MarketPlaceCommon.GetFirstDigitIndex(this.Product.ProductPrice);
            // If the price text contains no digit, the old price is hidden and no price value is
            // computed.
            if (firstDigitIndex == -1)
            {
                this.OriginalPriceText.gameObject.SetActive(false);
                return;
            }

            var priceValue = MarketPlaceCommon.GetPrice(product);
            // For example, a price value of 1.99 gives 1.99 × 2.5 = 4.975, which floors to 4, and
            // adding 0.99 gives 4.99.
            var originalPrice = Mathf.Floor(priceValue * OriginalValue) + 0.99f;
            this.OriginalPriceText.gameObject.SetActive(true);
            // The prefix is the price text before its first digit, so a price text of "$1.99"
            // yields "$4.99" as the parameter.
            this.OriginalPriceText.Parameters = new object[] { this.Product.ProductPrice.Substring(0, firstDigitIndex) + originalPrice.ToString("F2") };
            this.OriginalPriceText.TextKey = "UI.Common.OldPrice";
        }

        void Update()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer
                && ClientUserDataManager.Instance.UserData.AdRemoved
                && ClientUserDataManager.Instance.UserData.DoubleStamina)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
