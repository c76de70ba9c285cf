/*
 * Drives MainScreen's shop panel the way a player would, through page toggles and button taps. It
 * then checks the tiles, popups and currency labels, as well as both the client UserData and the
 * server's copy of the user. After each UI action the helpers pump the engine with EngineLoop.Run
 * so panels can rebuild, and WaitFor picks up screens that opened. Store purchases go through
 * UnityPurchasing, whose static PurchasesPaid flag decides whether a payment succeeds. The tests
 * cover diamond exchanges, store packs and bundles, special offers, the free gift, the offer wall
 * and the new-player bundle.
 */
using System;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The shop, used as a player uses it, against the game server stand-in.</summary>
    [Collection("Engine")]
    public class ShopTests : GameTest
    {
        /// <summary>
        /// Set by OpenShop; tests read the diamond and gold labels from it after a purchase.
        /// </summary>
        MainScreen _main;

        /// <summary>A fresh process: no login has finished yet (the offer wall manager waits for one).</summary>
        public ShopTests()
        {
            // LoginFinished is a static property with a non-public setter, so reflection resets it
            // to false. Without this, a login finished in an earlier test would carry over into
            // the next one.
            typeof(OnlineUserDataAdapter).GetProperty(nameof(OnlineUserDataAdapter.LoginFinished)).GetSetMethod(true).Invoke(null, new object[] {false});
        }

        public override void Dispose()
        {
            // PurchasesPaid is static, so a test that sets it to true would otherwise let the next
            // test's store purchases succeed.
            UnityPurchasing.PurchasesPaid = false;
            base.Dispose();
        }

        /// <summary>
        /// Single assumes the server holds exactly one user, the one created by the launch.
        /// </summary>
        UserData ServerUser => _server.Users.Values.Single();
        static UserData ClientUser => ClientUserDataManager.Instance.UserData;

        OnlineShopPanel OpenShop()
        {
            // Turning on the Shop navigation toggle shows the shop sub-panel, and half a second of
            // engine time lets it build its first page of tiles.
            _main = LaunchToMainScreen();
            _main.NavigationButtons[(int) MainScreen.SubPanelTypes.Shop].isOn = true;
            EngineLoop.Run(0.5f);
            return _main.GetSubPanel<OnlineShopPanel>(MainScreen.SubPanelTypes.Shop);
        }

        /// <summary>
        /// Without includeInactive, Unity's GetComponentsInChildren skips inactive objects, so
        /// tiles of hidden pages are not counted.
        /// </summary>
        static T[] Tiles<T>(OnlineShopPanel shop) where T : Component => shop.GetComponentsInChildren<T>();

        static void ShowPage(Toggle toggle)
        {
            // The 0.2 seconds give the panel time to fill the newly selected page before the test
            // inspects its tiles.
            toggle.isOn = true;
            EngineLoop.Run(0.2f);
        }

        static void Tap(Button button)
        {
            button.onClick.Invoke();
            EngineLoop.Run(0.2f);
        }

        void GiveDiamonds(int diamonds)
        {
            // Both copies are set so that the client's balance check and the server's exchange see
            // the same amount. The refresh event then makes the currency labels redraw.
            ServerUser.InventoryData.Diamond = ClientUser.InventoryData.Diamond = diamonds;
            ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
        }

        /// <summary>Collects what PurchaseSuccessScreen shows and answers its item texts.</summary>
        static string[] Collect()
        {
            // The item texts are read before Collect is tapped. The following second of engine
            // time lets the screen close and the labels update before the caller checks them.
            var screen = WaitFor<PurchaseSuccessScreen>();
            var items = screen.GetComponentsInChildren<DailyBonusItem>().Select(i => i.Quantity.text).ToArray();
            screen.ButtonCollect.onClick.Invoke();
            EngineLoop.Run(1);
            return items;
        }

        static string PopupText() => WaitFor<Popup>().ContentTextBox.text;

        [Fact]
        public void EachPageFillsWithItsTilesWhenItsToggleTurnsOnAndViewingTheBundlesClearsTheirBadge()
        {
            // After opening, the hero card page is the one shown, with five pack tiles and one
            // special-offers tile, and the bundle badge is still visible.
            var shop = OpenShop();
            Assert.True(shop.BundleNoticeIcon.activeSelf);
            Assert.Equal(5, Tiles<MarketPlaceHeroCardPackPanel>(shop).Length);
            Assert.Single(Tiles<HeroCardSpecialOffersPanel>(shop));

            // Switching pages turns the hero card toggle off and removes its tiles from the active
            // hierarchy, then shows the four kinds of resource tiles.
            ShowPage(shop.ResourcesToggle);
            Assert.False(shop.HeroCardPackToggle.isOn);
            Assert.Empty(Tiles<MarketPlaceHeroCardPackPanel>(shop));
            Assert.Equal(4, Tiles<MarketPlaceGoldPackPanel>(shop).Length);
            Assert.Equal(3, Tiles<MarketPlaceElementShardPackPanel>(shop).Length);
            Assert.Single(Tiles<MarketPlaceStaminaRefill>(shop));
            Assert.Single(Tiles<RareResourceSpecialOfferPanel>(shop));

            ShowPage(shop.DiamondPackToggle);
            Assert.Equal(4, Tiles<MarketPlaceDiamondPackPanel>(shop).Length);
            Assert.Single(Tiles<TapjoyOfferWallPanel>(shop));

            // Viewing the bundle page hides the badge and stores 1 under BundleProductsViewed. The
            // default of 0 in the read would make the check fail if the key were never written.
            ShowPage(shop.BundlesToggle);
            Assert.Single(Tiles<NewPlayerBundlePanel>(shop));
            Assert.Single(Tiles<AdPlusStaminaBundlePanel>(shop));
            Assert.Single(Tiles<AdRemovalBundlePanel>(shop));
            Assert.Single(Tiles<DoubleStaminaBundlePanel>(shop));
            Assert.False(shop.BundleNoticeIcon.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("BundleProductsViewed", 0));
        }

        [Fact]
        public void TilesShowNamesStorePricesContentsBonusesAndTheBundlesOldPrices()
        {
            var shop = OpenShop();
            // The first hero pack has its bonus area hidden, while the second shows a "10% More"
            // bonus.
            var small = Tiles<MarketPlaceHeroCardPackPanel>(shop)[0];
            Assert.Equal("Small Hero Pack", small.ProductName.text);
            Assert.False(small.BonusContentsParent.activeSelf);
            Assert.Equal("10% More", Tiles<MarketPlaceHeroCardPackPanel>(shop)[1].BonusContentsText.text);

            ShowPage(shop.DiamondPackToggle);
            var packs = Tiles<MarketPlaceDiamondPackPanel>(shop);
            Assert.Equal("Handful of Diamonds", packs[0].ProductNameUnityText.text);
            // The price label shows the store's price string for the product, not a value from the
            // exchange maps.
            Assert.Equal("$0.99", packs[0].Price.text);
            Assert.Equal("100 Diamonds", packs[0].ContentsText.text);
            Assert.False(packs[0].BonusContentsParent.activeSelf);
            Assert.Equal("Most Popular", packs[2].BonusContentsText.Text.text);

            ShowPage(shop.BundlesToggle);
            var bundle = Tiles<AdPlusStaminaBundlePanel>(shop).Single();
            Assert.Equal("$3.99", bundle.PriceText.text);
            // A bundle shows both its store price and an older price behind "Was".
            Assert.Equal("Was $9.99", bundle.OriginalPriceText.Text.text);
        }

        [Fact]
        public void BuyingWithDiamondsChecksTheBalanceThenTheServerExchangesAndTheLabelsShowTheNewBalances()
        {
            var shop = OpenShop();
            ShowPage(shop.ResourcesToggle);
            var gold = Tiles<MarketPlaceGoldPackPanel>(shop)[0];
            // With the starting balance the buy is refused on the client side with a popup, which
            // has to be closed before the next tap.
            Tap(gold.ButtonBuy);
            Assert.Equal("Not enough diamonds.", PopupText());
            Tap(WaitFor<Popup>().ButtonClose);

            GiveDiamonds(25);
            Tap(gold.ButtonBuy);
            // The success screen lists the quantity from ExchangeProductContentMap. The diamond
            // label and the server both drop from 25 by the price in ExchangeProductPriceMap, and
            // the gold label matches the server's gold.
            Assert.Equal(new[] {"x " + PurchaseCommon.ExchangeProductContentMap[PurchaseCommon.ExchangeProductType.GoldPackSmall]}, Collect());
            var price = PurchaseCommon.ExchangeProductPriceMap[PurchaseCommon.ExchangeProductType.GoldPackSmall];
            Assert.Equal((25 - price).ToString(), _main.DiamondCount.text);
            Assert.Equal(ServerUser.InventoryData.Gold.ToString(), _main.GoldCount.text);
            Assert.Equal(25 - price, ServerUser.InventoryData.Diamond);
        }

        [Fact]
        public void ALockedHeroPackShowsTheCampaignLevelThatUnlocksIt()
        {
            var shop = OpenShop();
            var ultra = Tiles<MarketPlaceHeroCardPackPanel>(shop).Last();
            Assert.True(ultra.Lock.gameObject.activeSelf);
            Tap(ultra.Lock);
            Assert.Equal("Unlocks after you finish campaign level 1-11.", PopupText());
        }

        [Fact]
        public void AStorePurchaseFailsUnpaidAndGrantsNothingAndWhenPaidTheServerGrantsIt()
        {
            var shop = OpenShop();
            ShowPage(shop.DiamondPackToggle);
            var pack = Tiles<MarketPlaceDiamondPackPanel>(shop)[0];
            // With PurchasesPaid still false the store declines the payment, the popup shows the
            // failure reason, and the server's diamonds stay at 0.
            Tap(pack.ButtonBuy);
            Assert.Equal("The purchase failed. PaymentDeclined", PopupText());
            Tap(WaitFor<Popup>().ButtonClose);
            Assert.Equal(0, ServerUser.InventoryData.Diamond);

            // Once payments succeed, the first pack grants 100 diamonds, which shows in the
            // success screen, the label and the server.
            UnityPurchasing.PurchasesPaid = true;
            Tap(pack.ButtonBuy);
            Assert.Equal(new[] {"x 100"}, Collect());
            Assert.Equal("100", _main.DiamondCount.text);
            Assert.Equal(100, ServerUser.InventoryData.Diamond);

            ShowPage(shop.BundlesToggle);
            // The ad removal bundle is bought through its own purchase screen, whose buy button is
            // found by its GameObject name "_buttonBuy". Both client and server then record
            // AdRemoved.
            Tap(Tiles<AdRemovalBundlePanel>(shop).Single().WholeAreaButton);
            Tap(WaitFor<AdRemovalBundlePurchaseScreen>().GetComponentsInChildren<Button>().First(b => b.name == "_buttonBuy"));
            EngineLoop.Run(1);
            Assert.True(ClientUser.AdRemoved);
            Assert.True(ServerUser.AdRemoved);
        }

        [Fact]
        public void SpecialOffersCountDownAreBoughtWithTheirCurrencyAndAreRefreshedWhenOneExpires()
        {
            var shop = OpenShop();
            var heroOffers = Tiles<HeroCardSpecialOfferPanel>(shop);
            // Moving the first client offer two hours into the future makes it unavailable. After
            // one Step its buy button is disabled and its price label shows a countdown starting
            // at 01:59.
            ClientUser.UserSpecialOffers[0].AvailableFrom = DateTime.UtcNow.AddHours(2);
            EngineLoop.Step();
            Assert.StartsWith("01:59:", heroOffers.Single(o => !o.ButtonBuy.interactable).DiamondPrice.text);

            var expired = ServerUser.UserSpecialOffers[1];
            // The offer is expired on both copies one second in the past. After a second of engine
            // time the client no longer lists it, so the expiry makes the client refresh its
            // offers.
            expired.ExpireOn = ClientUser.UserSpecialOffers.Single(o => o.Id == expired.Id).ExpireOn = DateTime.UtcNow.AddSeconds(-1);
            EngineLoop.Run(1);
            Assert.DoesNotContain(ClientUser.UserSpecialOffers, o => o.Id == expired.Id);

            ShowPage(shop.ResourcesToggle);
            // Only the server copy of the remaining resource offer is switched to gold.
            // GiveDiamonds sets the diamonds to exactly the offer's price. The diamond label still
            // shows that price afterwards, so the server charged gold, and the matching gold and
            // mythril show the client took the server's inventory.
            var offer = ServerUser.UserSpecialOffers.Single(o => o.RewardType != SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardBase.RewardType.HeroCard);
            offer.RequiredPriceType = UserSpecialOfferData.PriceType.Gold;
            GiveDiamonds(offer.Price);
            Tap(Tiles<RareResourceSpecialOfferPanel>(shop).Single().ButtonBuy);
            Assert.Equal(new[] {"x " + offer.RewardQuantity}, Collect());
            Assert.Equal(offer.Price.ToString(), _main.DiamondCount.text);
            Assert.Equal(ServerUser.InventoryData.Gold.ToString(), _main.GoldCount.text);
            Assert.Equal(ServerUser.InventoryData.Mythril, ClientUser.InventoryData.Mythril);
        }

        [Fact]
        public void GoldPricedSpecialOffersShowTheirPriceInGoldAndAreBoughtWithGold()
        {
            var shop = OpenShop();
            // Both copies get a gold price of 100, so the client's label and the server's charge
            // agree.
            foreach (var offer in ServerUser.UserSpecialOffers.Concat(ClientUser.UserSpecialOffers))
            {
                offer.RequiredPriceType = UserSpecialOfferData.PriceType.Gold;
                offer.Price = 100;
            }
            var gold = ClientUser.InventoryData.Gold;
            // TextMeshPro rich text: a gold sprite, enlarged and shifted down, followed by the
            // amount.
            const string price = "<size=150%><voffset=-0.15em><sprite name=\"Gold\"></voffset></size> 100";
            EngineLoop.Step();
            var heroOffer = Tiles<HeroCardSpecialOfferPanel>(shop)[0];
            Assert.Equal(price, heroOffer.DiamondPrice.text);
            Tap(heroOffer.ButtonBuy);
            Collect();

            ShowPage(shop.ResourcesToggle);
            var rareOffer = Tiles<RareResourceSpecialOfferPanel>(shop).Single();
            Assert.Equal(price, rareOffer.DiamondPrice.text);
            Tap(rareOffer.ButtonBuy);
            Collect();
            // Two offers at 100 gold each leave the gold label 200 below the balance read before
            // buying.
            Assert.Equal((gold - 200).ToString(), _main.GoldCount.text);
        }

        [Fact]
        public void OnACommaDecimalDeviceTheBundlesOldPriceIsReadFromTheStoresDotDecimalPrice()
        {
            var shop = OpenShop();
            var culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma as its decimal separator. The culture is swapped only while the
            // bundle page fills, and the finally block restores it even if that throws, so later
            // tests keep their culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                ShowPage(shop.BundlesToggle);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // The expected old price uses the de-DE comma, where the earlier test under the
            // default culture shows "Was $9.99".
            Assert.Equal("Was $9,99", Tiles<AdPlusStaminaBundlePanel>(shop).Single().OriginalPriceText.Text.text);
        }

        [Fact]
        public void TheFreeGiftIsAWatchedAdThenTheButtonCountsDown()
        {
            var shop = OpenShop();
            // The gift button starts enabled. Watching the ad after confirming grants 10 diamonds,
            // and then the button is disabled and its text counts down from 03:59.
            Assert.True(shop.ButtonWatchAds.interactable);
            Tap(shop.ButtonWatchAds);
            Tap(WaitFor<WatchAdsConfirmScreen>().ButtonYes);
            Assert.Equal(new[] {"x 10"}, Collect());
            Assert.Equal("10", _main.DiamondCount.text);

            Assert.False(shop.ButtonWatchAds.interactable);
            Assert.StartsWith("Free gift in 03:59:", shop.ButtonWatchAdsText.Text.text);
        }

        [Fact]
        public void AFreeGiftTheServerRefusesShowsItsErrorInAPopup()
        {
            var shop = OpenShop();
            Tap(shop.ButtonWatchAds);
            Tap(WaitFor<WatchAdsConfirmScreen>().ButtonYes);
            Collect();
            // Zeroing only the client's countdown re-enables the button, but the server still
            // refuses, and its error text is shown in the popup.
            ClientUser.FreeGiftCountDown = TimeSpan.Zero;
            EngineLoop.Run(1);
            Tap(shop.ButtonWatchAds);
            Tap(WaitFor<WatchAdsConfirmScreen>().ButtonYes);
            Assert.Equal("The free gift is not ready", PopupText());
        }

        [Fact]
        public void DismissingTheOfferWallRefreshesTheInventoryAndShowsTheNewDiamonds()
        {
            var shop = OpenShop();
            ShowPage(shop.DiamondPackToggle);
            // The server's diamonds change without the client being told. Tapping the wall's only
            // button and then dismissing it makes the client refresh and show the 30 diamonds in a
            // success screen. The wall reports content ready afterwards.
            ServerUser.InventoryData.Diamond = 30;
            var wall = Tiles<TapjoyOfferWallPanel>(shop).Single();
            Tap(wall.GetComponentsInChildren<Button>().Single());
            Assert.Equal(new[] {"x 30"}, Collect());
            Assert.Equal("30", _main.DiamondCount.text);
            Assert.True(TapjoyOfferWallManager.Instance.IsContentReady);
        }

        [Fact]
        public void TheNewPlayerBundleCountsDownFromTheUsersCreationAndGoesWhenItExpiresOrTheRobotIsOwned()
        {
            _main = LaunchToMainScreen();
            // With the user created 70 hours ago, both the main screen entry and its purchase
            // screen show a countdown starting at 1:59.
            ClientUser.CreatedTime = DateTime.UtcNow.AddHours(-70);
            EngineLoop.Step();
            var entry = Find<NewPlayerBundleEntry>();
            Assert.StartsWith("1:59:", entry.GetComponentsInChildren<TMPro.TMP_Text>().Single().text);
            Tap(entry.GetComponentsInChildren<Button>().Single());
            var screen = WaitFor<NewPlayerBundlePurchaseScreen>();
            Assert.Contains(screen.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text.StartsWith("Offer ends in 1:59:"));

            // Owning a hero with this OccupationName removes the bundle entry from the main
            // screen.
            ClientUser.InventoryHeroes.Add(new UserHeroData {OccupationName = "Player Hero HW2GO Robot"});
            EngineLoop.Run(0.2f);
            Assert.Null(Find<NewPlayerBundleEntry>());

            // Moving the creation time back to 72 hours ends the offer, and the open purchase
            // screen closes.
            ClientUser.CreatedTime = DateTime.UtcNow.AddHours(-72);
            EngineLoop.Run(0.2f);
            Assert.Null(Find<NewPlayerBundlePurchaseScreen>());
        }
    }
}
