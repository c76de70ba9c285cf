/*
 * Displays one timed hero-card special offer and buys it through the server. Setup fills in the
 * portrait, title, quantity and price, or shows a disabled placeholder when it is given null.
 * Update then enables the buy button only between AvailableFrom and ExpireOn, and shows a
 * countdown until the start. A tap checks the local balance and sends a UseSpecialOfferMessage
 * behind a loading circle. On success, the panel records the spend and pushes a purchase success
 * screen that applies the returned balances. As that screen closes, the panel stores the refreshed
 * offers and raises UserSpecialOffersRefreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Assets.SmartLocalization.Scripts.uGUI;

using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Screens;

using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.Screens;

using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Scripts.Client.GamePlay.Hero;

using Common.Assets.Scripts.Common;

using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.HttpMessages;


using TMPro;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    public class HeroCardSpecialOfferPanel : MonoBehaviour
    {
        public Button ButtonBuy;

        public LocalizedTmpText OfferTitle;

        public TMP_Text OfferContentsText;

        public Image HeroCardPortrait;

        public TMP_Text DiamondPrice;

        /// <summary>
        /// Receives the server's refreshed offer list when the success screen closes. It is invoked
        /// only if a handler is attached.
        /// </summary>
        public Action<List<UserSpecialOfferData>> UserSpecialOffersRefreshed;

        private UserSpecialOfferData _userSpecialOfferData;

        private void Awake()
        {
            this.ButtonBuy.onClick.AddListener(this.OnButtonBuyClicked);
        }

        /// <summary>
        /// Reads the stored offer directly, so it throws if Setup was never called or was given
        /// null.
        /// </summary>
        public bool OfferExpired => _userSpecialOfferData.ExpireOn < DateTime.UtcNow;

        public void Setup(UserSpecialOfferData specialOffer)
        {
            _userSpecialOfferData = specialOffer;
            // A null offer shows a not-available title, a clear portrait, a diamond price line
            // with the literal 3, and a disabled button. Update skips null offers, so this state
            // persists.
            if (specialOffer == null)
            {
                this.OfferTitle.TextKey = "UI.Common.NotAvailable";
                this.OfferContentsText.text = string.Empty;
                this.HeroCardPortrait.color = Color.clear;
                this.DiamondPrice.text = string.Format(
                    "{0} {1}",
                    InlineSpritesHelper.SetSizeAndVerticalOffset(
                        InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Diamond),
                        size: 150,
                        offsetY: -0.15f),
                    3);
                this.ButtonBuy.interactable = false;
                return;
            }

            // RewardTypeExtra selects the hero occupation. Only the part of its portrait path
            // after the last '/' is used as the asset name, so "a/b/c" becomes "c".
            var heroCardPrototype = HeroFactory.Instance.GetHeroOccupation(specialOffer.RewardTypeExtra);
            var portraitSpriteStr = heroCardPrototype.PortriatSpritePath.Split('/').Last();
            var portraitSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", portraitSpriteStr);
            // If that sprite does not load, the random-hero texture from UICommon is used instead.
            this.HeroCardPortrait.sprite = portraitSprite ??
                ResourceManager.LoadAsset<Sprite>("UICommon",
                "Textures/RandomHero");
            this.OfferTitle.TextKey = heroCardPrototype.ClientDisplayName;
            // A RewardQuantity of 3 shows as "x3".
            this.OfferContentsText.text = string.Format("x{0}", specialOffer.RewardQuantity);

            // Any price type other than Diamond is Gold, the other balance that the purchase reply
            // carries.
            var priceType = specialOffer.RequiredPriceType == UserSpecialOfferData.PriceType.Diamond
                ? InlineSpritesHelper.SpriteTag.Diamond
                : InlineSpritesHelper.SpriteTag.Gold;
            this.DiamondPrice.text = string.Format(
                "{0} {1}",
                InlineSpritesHelper.SetSizeAndVerticalOffset(
                    InlineSpritesHelper.GetSpriteTag(priceType),
                    size: 150,
                    offsetY: -0.15f),
                specialOffer.Price);
            // Update recomputes this every frame from the offer's time window.
            this.ButtonBuy.interactable = true;
        }
        private void OnButtonBuyClicked()
        {
            // The null placeholder never sends a request.
            if (_userSpecialOfferData == null)
            {
                return;
            }

            // Compares the price against the balance of the offer's price type.
            var inventory = ClientUserDataManager.Instance.UserData.InventoryData;
            // A price equal to the balance passes this check; only a strictly greater price is
            // refused.
            if (_userSpecialOfferData.Price > (_userSpecialOfferData.RequiredPriceType == UserSpecialOfferData.PriceType.Diamond ? inventory.Diamond : inventory.Gold))
            {
                ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.NotEnoughDiamond");
                return;
            }

            var useSpecialOfferMessage = new UseSpecialOfferMessage(new UseSpecialOfferMessage.RequestData()
            {
                UserId = ClientUserDataManager.Instance.UserData.UserId,
                OfferId = _userSpecialOfferData.Id
            });

            // The reply goes to OnSpecialOfferUsed and failures go to OnNetworkError. The returned
            // pending message is passed to LoadingCircle.Create, which ties the loading circle to
            // this request.
            var pendingBuyingOfferHttpMessage = HttpMessageManager.SendHttpMessage<UseSpecialOfferMessage.RequestData, UseSpecialOfferMessage.ResponseData>(
                useSpecialOfferMessage,
                this.OnSpecialOfferUsed,
                this.OnNetworkError);
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingBuyingOfferHttpMessage);
        }

        /// <summary>
        /// The currency event records the offer's price in its currency.
        /// </summary>
        private void OnSpecialOfferUsed(UseSpecialOfferMessage.ResponseData response)
        {
            // The price is negated to record a spend, so a price of 30 is logged as -30.
            AnalyticsEventHelper.CurrencyEvent(GlobalCommon.SourceAndSinks.Sink_Shop_RandomHeroCard,
                _userSpecialOfferData.RequiredPriceType == UserSpecialOfferData.PriceType.Diamond ? GlobalCommon.CurrencyType.Diamond : GlobalCommon.CurrencyType.Gold,
                -_userSpecialOfferData.Price);
            // The coroutine runs on ScreenStack's own object rather than on this panel's.
            ScreenStack.Instance.StartCoroutine(
                ScreenStack.Instance.PushScreenNew<PurchaseSuccessScreen>(
                "Screens/PurchaseSuccessScreen/Screen",
                screen =>
                {
                    screen.Rewards = response.Rewards;
                    screen.ShowTutorialBackToInventoryScreen = false;
                    screen.RewardSource = GlobalCommon.SourceAndSinks.Source_PurchaseWithDiamonds;
                    // Balances are overwritten with the server's values rather than adjusted
                    // locally, and inventory listeners are notified only after both have been set.
                    ClientUserDataManager.Instance.UserData.InventoryData.Gold = response.UserGold;
                    ClientUserDataManager.Instance.UserData.InventoryData.Diamond = response.UserDiamond;
                    ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
                },
                preCloseFunc: screen =>
                {
                    // The stored offer list is replaced only as the success screen closes, and
                    // subscribers then receive the same list.
                    ClientUserDataManager.Instance.UserData.UserSpecialOffers = response.RefreshedSpecialOfferData;
                    if (this.UserSpecialOffersRefreshed != null)
                    {
                        this.UserSpecialOffersRefreshed(response.RefreshedSpecialOfferData);
                    }
                }));
        }

        /// <summary>
        /// Both error arguments are ignored, and a generic network error popup is shown.
        /// </summary>
        private void OnNetworkError(string error, string errorDetails)
        {
            ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.NetworkError");
        }

        private void Update()
        {
            if (_userSpecialOfferData == null)
            {
                return;
            }

            // Buying is allowed from AvailableFrom up to, but not including, ExpireOn. Both times
            // are compared against the same UTC reading.
            var now = DateTime.UtcNow;
            var offerHasBegun = _userSpecialOfferData.AvailableFrom <= now;
            var offerExpired = _userSpecialOfferData.ExpireOn <= now;
            this.ButtonBuy.interactable = offerHasBegun && !offerExpired;

            if (offerHasBegun)
            {
                // Once the offer has begun, this shows the offer's price and currency as Setup does,
                // replacing the countdown.
                DiamondPrice.text = string.Format(
                    "{0} {1}",
                    InlineSpritesHelper.SetSizeAndVerticalOffset(
                        InlineSpritesHelper.GetSpriteTag(_userSpecialOfferData.RequiredPriceType == UserSpecialOfferData.PriceType.Diamond
                            ? InlineSpritesHelper.SpriteTag.Diamond
                            : InlineSpritesHelper.SpriteTag.Gold),
                        size: 150,
                        offsetY: -0.15f),
                    _userSpecialOfferData.Price);
            }
            else
            {
                // This span is positive here, since AvailableFrom is later than now in this
                // branch.
                var countDownForOffer = _userSpecialOfferData.AvailableFrom - now;
                // Total hours are shown, so a wait of 1 day 2 h 5 min shows "26:05:00".
                DiamondPrice.text = $"{(int)countDownForOffer.TotalHours:D2}:{countDownForOffer.Minutes:D2}:{countDownForOffer.Seconds:D2}";
            }
        }
    }
}
