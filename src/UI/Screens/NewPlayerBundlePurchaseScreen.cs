/*
 * Shows the time-limited new player bundle offer. Setup, called by whoever pushes the screen,
 * stores the product and fills in the sale price and a higher old price computed from it. Update
 * recomputes the time left from the account's creation time every frame and closes the screen once
 * the offer window has passed. The buy button hands the product to BuyProductClicked and closes
 * the screen, so the caller makes the purchase. The info button opens a hero details pop-up for a
 * fixed robot hero.
 */
using System;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using Assets.SmartLocalization.Scripts.uGUI;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using UnityEngine;
using UnityEngine.UI;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.UI.BasicControls;
using MarketPlaceCommon = SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace.MarketPlaceCommon;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class NewPlayerBundlePurchaseScreen : EscapableScreen
    {
        /// <summary>
        /// Multiplier Setup uses to derive the displayed old price from the sale price.
        /// </summary>
        private const float OriginalValue = 2.5f;

        public IMarketPlaceProduct Product;

        [SerializeField]
        private Button _buttonBuy;
        [SerializeField]
        private Button _buttonClose;
        [SerializeField]
        private LocalizedTmpText _oldPriceText;
        [SerializeField]
        private LocalizedTmpText _newPriceText;
        [SerializeField]
        private LocalizedTmpText _countdownText;
        [SerializeField]
        private Button _buttonInfo;

        /// <summary>
        /// Set once the offer runs out, so Update stops recomputing and removes the screen only
        /// once.
        /// </summary>
        private bool _expired;

        public Action<IMarketPlaceProduct> BuyProductClicked;

        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        private void Awake()
        {
            _buttonBuy.onClick.AddListener(OnButtonBuyClicked);
            _buttonClose.onClick.AddListener(OnbuttonCloseClicked);
            _buttonInfo.onClick.AddListener(OnButtonInfoClicked);
        }

        private void Update()
        {
            if (_expired)
            {
                return;
            }

            // Time since the account was created. If CreatedTime is later than the current UTC
            // time the result is negative and is clamped to zero, so the remaining time never
            // exceeds NewPlayerBundleValidDuration.
            var timeDifference = DateTime.UtcNow - ClientUserDataManager.Instance.UserData.CreatedTime;
            if (timeDifference < TimeSpan.Zero)
            {
                timeDifference = TimeSpan.Zero;
            }
            var remainingTime = GlobalCommon.NewPlayerBundleValidDuration - timeDifference;
            if (remainingTime <= TimeSpan.Zero)
            {
                _countdownText.TextKey = "UI.Common.EmptyString";
                _buttonBuy.interactable = false;
                _expired = true;
                ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
            }
            else
            {
                // Uses total hours, so 26 h 5 min 3 s remaining shows as 26:05:03, with minutes
                // and seconds zero-padded.
                string countDownTime = $"{(int)remainingTime.TotalHours}:{remainingTime.Minutes:00}:{remainingTime.Seconds:00}";
                _countdownText.Parameters = new object[]
                {
                countDownTime
                };
                _countdownText.TextKey = "UI.NewPlayerBundlePurchaseScreen.OfferEndsIn";
            }
        }

        public void Setup(IMarketPlaceProduct product)
        {
            Product = product;
            _newPriceText.Parameters = new object[] {product.ProductPrice};
            _newPriceText.TextKey = "UI.Common.OnSalePrice";
            // When the index is -1 the old price is blanked. Otherwise the text of ProductPrice
            // before that index, such as a currency symbol, is kept as the old price's prefix.
            int firstDigitIndex = MarketPlaceCommon.GetFirstDigitIndex(Product.ProductPrice);
            if (firstDigitIndex == -1)
            {
                _oldPriceText.TextKey = "UI.Common.EmptyString";
            }
            else
            {
                float price = MarketPlaceCommon.GetPrice(product);
                // Scales the sale price by 2.5, drops the fraction and adds 0.99. For example,
                // 4.99 gives 12.475, which is floored to 12 and shown as 12.99.
                float oldPrice = Mathf.Floor(price * OriginalValue) + 0.99f;
                _oldPriceText.Parameters = new object[]
                {
                    Product.ProductPrice.Substring(0, firstDigitIndex) + oldPrice.ToString("F2")
                };
                _oldPriceText.TextKey = "UI.Common.OldPrice";
            }
        }

        private void OnbuttonCloseClicked()
        {
            ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
        }

        /// <summary>
        /// The callback, if set, runs before the screen is removed, and the screen closes even when
        /// no callback was assigned.
        /// </summary>
        private void OnButtonBuyClicked()
        {
            if (BuyProductClicked != null)
            {
                BuyProductClicked.Invoke(Product);
            }
            ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
        }

        private void OnButtonInfoClicked()
        {
            StartCoroutine(ScreenStack.Instance.PushScreenNew<HeroDetailsPopup>("HeroDetailsPopup/Screen",
                popup =>
                {
                    // The pop-up shows a fixed level 1 Common robot hero with four abilities at
                    // level 1, marked undiscovered but with its overlay hidden.
                    popup.HeroData = new HeroData
                    {
                        OccupationName = "Player Hero HW2GO Robot",
                        HeroLevel = 1,
                        Tier = HeroTier.Common,
                        AbilityLevels = new System.Collections.Generic.List<int> {1, 1, 1, 1}
                    };
                    popup.Undiscovered = true;
                    popup.HideUndiscoveredOverlay = true;
                }));
        }
    }
}
