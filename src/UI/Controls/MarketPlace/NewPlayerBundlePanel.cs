/*
 * Shows the new-player bundle with its price, an old price derived from that price, and a
 * countdown to the end of the offer, and removes itself once the offer no longer applies. Setup
 * works out the old price. Update runs every frame and destroys the panel when the player owns the
 * HW2GO robot hero, or when the time since account creation exceeds NewPlayerBundleValidDuration.
 * Both the whole-area button and the inherited buy button raise the same BuyClicked event.
 */
using System;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Assets.SmartLocalization.Scripts.uGUI;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    public class NewPlayerBundlePanel : MarketPlaceProductPanel
    {
        public Button WholeAreaButton;
        public TMP_Text PriceText;
        public LocalizedTmpText OriginalPriceText;
        public LocalizedTmpText CountdownText;
        /// <summary>
        /// Multiplier from the real price to the old price that is displayed.
        /// </summary>
        private const float OriginalValue = 2.5f;
        private bool _expired;

        void Awake()
        {
            WholeAreaButton.onClick.AddListener(OnButtonBuyClicked);
        }

        void OnButtonBuyClicked()
        {
            FireBuyButtonClickedEvent();
        }

        public override void Setup(IMarketPlaceProduct product)
        {
            Product = product;
            PriceText.text = Product.ProductPrice;
            // A result of -1 means the price has no digit or dot, so no old price is shown.
            int priceNumPos = MarketPlaceCommon.GetFirstDigitIndex(Product.ProductPrice);
            if (priceNumPos == -1)
            {
                OriginalPriceText.gameObject.SetActive(false);
            }
            else
            {
                var priceNum = MarketPlaceCommon.GetPrice(product);
                // For "$4.99": the position is 1 and the value 4.99. Then 4.99 * 2.5 = 12.475,
                // floored to 12, plus 0.99 gives 12.99, shown as "$12.99" after the "$" prefix.
                var originalPrice = Mathf.Floor(priceNum*OriginalValue) + 0.99f;
                OriginalPriceText.gameObject.SetActive(true);
                OriginalPriceText.Parameters =  new object[] { Product.ProductPrice.Substring(0, priceNumPos) + originalPrice.ToString("F2") };
                OriginalPriceText.TextKey = @"UI.Common.OldPrice";
            }
        }

        private bool OwnHW2GO()
        {
            return ClientUserDataManager.Instance.UserData.InventoryHeroes.Any(ih => ih.OccupationName == @"Player Hero HW2GO Robot");
        }

        void Update()
        {
            // Ownership is checked before expiry, so owning the hero removes the panel even while
            // the offer is still running.
            if (OwnHW2GO())
            {
                Destroy(this.gameObject);
                return;
            }

            if (_expired)
            {
                return;
            }

            // If CreatedTime is later than now, the elapsed time is clamped to zero, so the
            // countdown never exceeds the full duration.
            var timeElapsed = DateTime.UtcNow - ClientUserDataManager.Instance.UserData.CreatedTime;
            if (timeElapsed < TimeSpan.Zero)
            {
                timeElapsed = TimeSpan.Zero;
            }
            var timeLeft = GlobalCommon.NewPlayerBundleValidDuration - timeElapsed;
            if (timeLeft <= TimeSpan.Zero)
            {
                CountdownText.gameObject.SetActive(false);
                ButtonBuy.interactable = false;
                _expired = true;
                Destroy(this.gameObject);
                return;
            }
            else
            {
                CountdownText.gameObject.SetActive(true);
                // Hours are total hours and do not wrap at 24; for example, 26 h 5 min 3 s gives
                // "26:05:03".
                var timeLeftStr = string.Format(@"{0}:{1:00}:{2:00}", (int)timeLeft.TotalHours, timeLeft.Minutes, timeLeft.Seconds);
                CountdownText.Parameters = new object[] {timeLeftStr};
                CountdownText.TextKey = @"UI.NewPlayerBundlePurchaseScreen.OfferEndsIn";
            }
        }
    }
}
