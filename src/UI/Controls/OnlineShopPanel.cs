/*
 * Runs the in-game shop panel with four tabs: bundles, hero card packs, resources and diamond
 * packs. Real-money products come from UnityPurchaser once it has initialized. Diamond-priced
 * items are sent to the server as HTTP exchange requests. Each tab handler clears both layout
 * parents, reshapes the grid and instantiates prefab panels. Each panel's BuyClicked starts either
 * a PendingAction real-money purchase or a diamond exchange. The static _purchaseInProgress and
 * _products are shared by all instances, and Update refreshes the free-gift button once per
 * second.
 */
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using static SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using ExchangeProductType = SellaRo.Assets.Scripts.Common.PurchaseCommon.ExchangeProductType;
using SellaRo.Assets.Scripts.Common.User;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common.HttpMessages;
using Common.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Application = UnityEngine.Application;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>
    /// Tab toggles decide which product list is built, and _currentPage stops a repeated "on" event
    /// from rebuilding the page that is already showing.
    /// </summary>
    public class OnlineShopPanel : MainScreen.SubPanel
    {
        /// <summary>
        /// Read once, by the next successful diamond exchange, and reset to false inside that
        /// success screen's setup callback, so only one purchase shows the tutorial.
        /// </summary>
        [HideInInspector]
        public bool NextPurchaseShowBackToInventoryTutorial = false;

        /// <summary>
        /// NotInitialized is the starting value and matches no tab, so the first toggle turned on
        /// always builds its page.
        /// </summary>
        private enum ShopPage { NotInitialized, Bundles, HeroCardPacks, Resources, DiamondPacks }

        /// <summary>
        /// Shown while the purchaser initializes and during the Tapjoy inventory refresh. It is
        /// hidden by init success, init failure, network error, timeout and the refresh response.
        /// </summary>
        public GameObject LocalLoadingCircle;
        public ScrollRectEx TheScrollRect;
        /// <summary>
        /// Hosts the hero pack, resource and diamond pack pages; TheScrollRect.content is pointed
        /// here for those tabs.
        /// </summary>
        public GameObject ProductsGridLayoutParent;
        /// <summary>
        /// Hosts the bundles page only; ShowBundles points the scroll rect here instead of at the
        /// grid.
        /// </summary>
        public GameObject ProductsVerticalLayoutParent;
        public Button ButtonWatchAds;
        public global::Assets.SmartLocalization.Scripts.uGUI.LocalizedTmpText ButtonWatchAdsText;
        public Toggle DiamondPackToggle;
        public Toggle ResourcesToggle;
        public Toggle HeroCardPackToggle;
        public Toggle BundlesToggle;
        public ToggleGroup group;
        public GameObject BundlesOutOfStockPanel;
        public GameObject BundleNoticeIcon;

        /// <summary>
        /// Cached so a later refresh calls Setup on the existing panel instead of instantiating a
        /// second one; set to null when the panel is destroyed for lack of offers.
        /// </summary>
        private HeroCardSpecialOffersPanel _heroCardSpecialOffersPanel;
        private RareResourceSpecialOfferPanel _rareResourceSpecialOfferPanel;

        /// <summary>
        /// Set true when a real-money purchase or diamond exchange starts. DoBuyRealMoneyProduct's
        /// coroutine waits on it. The purchase success and failure handlers and OnNetworkError
        /// clear it.
        /// </summary>
        private static bool _purchaseInProgress = false;
        /// <summary>
        /// Starts as an empty array so Products and the tab builders see zero items, not null,
        /// before the purchaser has loaded its catalogue.
        /// </summary>
        private static Product[] _products = new Product[0];
        /// <summary>
        /// Seconds accumulated since the last countdown refresh in Update.
        /// </summary>
        private float _timeInterval = 0;
        /// <summary>
        /// Base grid cell width, captured in Awake. Three-column pages use it as is, and one-column
        /// pages use three times it. For example, a cellSize.x of 200 gives 600-wide single cells.
        /// </summary>
        private float _columnWidth;

        /// <summary>
        /// Set when Tapjoy content is actually shown; dismissal triggers an inventory refresh only
        /// while this is true, then clears it.
        /// </summary>
        private bool _tapjoyContentShow = false;

        /// <summary>
        /// Records the product type of the most recent diamond exchange request.
        /// </summary>
        private ExchangeProductType _productType;

        /// <summary>
        /// PlayerPrefs key: a missing value or 0 means the bundles tab was never opened, so the
        /// notice icon is shown.
        /// </summary>
        private const string BundleProductsViewedString = "BundleProductsViewed";

        /// <summary>
        /// A static constructor runs once per type, so these two handlers attach once however many
        /// panels are created. They are never detached, and they touch only static state and the
        /// global screen stack.
        /// </summary>
        static OnlineShopPanel()
        {
            UnityPurchaser.PurchaseFailedHandler += OnPurchaseFailed;
            UnityPurchaser.PurchaseSuccessHandler += OnPurchaseSuccess;
        }

        /// <summary>
        /// Read-only access to the store catalogue loaded in PurchaserInitialized.
        /// </summary>
        public static Product[] Products
        {
            get { return _products; }
        }

        #region Unity methods

        /// <summary>
        /// Awake runs before Start and before any tab handler, so the original cell width is
        /// captured before ShowHeroPacks or ShowBundles widen the cells.
        /// </summary>
        private void Awake()
        {
            _columnWidth = ProductsGridLayoutParent.GetComponent<GridLayoutGroup>().cellSize.x;
        }

        void Start()
        {
            var fiveHeroesTalesUserData = ClientUserDataManager.Instance.UserData;
            
            var userSpecialOffers = fiveHeroesTalesUserData.UserSpecialOffers;
            
            // The bundles notice icon stays visible until ShowBundles stores 1 under this key.
            BundleNoticeIcon.SetActive(PlayerPrefs.GetInt(BundleProductsViewedString, 0) == 0);
            
            // Toggle handlers receive both on and off events; each Show method ignores the off
            // case.
            ButtonWatchAds.onClick.AddListener(OnButtonWatchAdsClicked);
            DiamondPackToggle.onValueChanged.AddListener(ShowDiamondPacks);
            ResourcesToggle.onValueChanged.AddListener(ShowResources);
            HeroCardPackToggle.onValueChanged.AddListener(ShowHeroPacks);
            BundlesToggle.onValueChanged.AddListener(ShowBundles);
            // Instance methods are attached to static purchaser events here and must be detached
            // in OnDestroy, or the events would keep calling into a destroyed panel.
            UnityPurchaser.InitializeFailedHandler += PurchaserInitializeFailed;
            UnityPurchaser.InitializedHandler += PurchaserInitialized;
            UnityPurchaser.NetworkErrorHandler += OnNetworkError;
            UnityPurchaser.LogHandler += Log;
            // The user id is assigned before Initialize so the purchaser has it from the first
            // request.
            UnityPurchaser.UserId = ClientUserDataManager.Instance.UserData.UserId;

            // With no purchaser yet, Initialize starts setup and the result arrives through
            // InitializedHandler or InitializeFailedHandler. An existing instance is treated as
            // ready, so the handler is called directly and the spinner hidden.
            if (UnityPurchaser.Instance == null)
            {
                UnityPurchaser.Initialize();
            }
            else
            {
                PurchaserInitialized(UnityPurchaser.Instance);
                LocalLoadingCircle.SetActive(false);
            }

            // Sets the free-gift button state at once rather than waiting up to a second for the
            // first Update tick.
            SetNextFreeGiftCountDownText(ClientUserDataManager.Instance.UserData);
        }

        /// <summary>
        /// Detaches only the four instance handlers; the static success and failure handlers stay
        /// attached for the life of the type.
        /// </summary>
        private void OnDestroy()
        {
            UnityPurchaser.InitializeFailedHandler -= PurchaserInitializeFailed;
            UnityPurchaser.InitializedHandler -= PurchaserInitialized;
            UnityPurchaser.NetworkErrorHandler -= OnNetworkError;
            UnityPurchaser.LogHandler -= Log;
        }

        #endregion

        #region Unity purchase methods

        /// <summary>
        /// Clears the in-progress flag so the waiting purchase coroutine ends. It then shows the
        /// localized failure text with the raw error appended and hands onErrorFlowFinished to the
        /// popup.
        /// </summary>
        private static void OnPurchaseFailed(Product product, string error, Action onErrorFlowFinished)
        {
            _purchaseInProgress = false;
            Debug.LogWarning(string.Format("Purchase {0} failed! {1}", product.metadata.localizedDescription, error));
            ScreenStack.Instance.PopupNoCloseButton(LanguageManager.Instance.GetTextValue("ErrorMessage.PurchaseFailed") + " " + error, "UI.Common.OK", onErrorFlowFinished);
        }

        /// <summary>
        /// Clears the in-progress flag first, so the purchase coroutine finishes even when nothing
        /// was granted.
        /// </summary>
        private static void OnPurchaseSuccess(Product product, List<ClientRewardBase> purchasedItems, Action itemsCollected)
        {
            _purchaseInProgress = false;
            // With rewards, a purchase event carrying price, currency and title is sent to
            // AppsFlyer, and the success screen is pushed with the itemsCollected callback.
            if (purchasedItems.Count > 0)
            {
                AppsFlyer.trackRichEvent ("af_purchase", new Dictionary<string, string>() {
                    { "af_revenue", product.metadata.localizedPrice.ToString() }, 
                    { "af_currency", product.metadata.isoCurrencyCode }, 
                    { "af_content_type", product.metadata.localizedTitle }  
                        });
                ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<PurchaseSuccessScreen>("Screens/PurchaseSuccessScreen/Screen", screen =>
                {
                    // Tells the success screen not to refresh this panel's product panels after a
                    // real-money purchase.
                    screen.RefreshOnlineShopPanelProductPanels = false;
                    screen.Rewards = purchasedItems;
                    screen.RewardsCollected = itemsCollected;
                    screen.RewardSource = GlobalCommon.SourceAndSinks.Source_IAP;
                }));
            }
            else
            {
                // With an empty reward list the callback is still invoked, when present, so the
                // caller's collection flow completes.
                Debug.LogWarning("Purchase success but got nothing.");
                if (itemsCollected != null) itemsCollected();
            }
        }

        /// <summary>
        /// Only hides the spinner. _products keeps its previous contents, initially empty, so the
        /// bundles tab shows its out-of-stock panel and the diamond tab shows only the Tapjoy
        /// panel.
        /// </summary>
        private void PurchaserInitializeFailed(InitializationFailureReason reason)
        {
            LocalLoadingCircle.SetActive(false);
            Debug.LogWarning("Unity purchaser initialize failed! " + reason);
        }

        /// <summary>
        /// Loads the catalogue, then opens the hero card tab as the default page.
        /// </summary>
        private void PurchaserInitialized(UnityPurchaser purchaser)
        {
            LocalLoadingCircle.SetActive(false);
            _products = purchaser.GetAllProducts();

            // Setting isOn raises onValueChanged only when the value changes. If the toggle was
            // already on, no event fires and the next call builds the page. If the event did fire,
            // the next call returns at the _currentPage check.
            HeroCardPackToggle.isOn = true;
            
            ShowHeroPacks(true);
        }



        /// <summary>
        /// The flag is set before the PendingAction is created, so the coroutine's wait loop sees
        /// it as true. Callers pass the returned action to LoadingCircle.Create.
        /// </summary>
        public static PendingAction BuyRealMoneyProduct(Product product)
        {
            _purchaseInProgress = true;
            return PendingAction.CreateNewWithGenericArg("Buying product", DoBuyRealMoneyProduct, null, product);
        }

        /// <summary>
        /// Asks the purchaser to buy by definition id, then yields one frame at a time until a
        /// success, failure or network-error handler clears _purchaseInProgress.
        /// </summary>
        private static IEnumerator DoBuyRealMoneyProduct(Product product)
        {
            UnityPurchaser.Instance.PurchaseProduct(product.definition.id);

            while (_purchaseInProgress) yield return null;
        }

        #endregion

        /// <summary>
        /// Fails when the type has no price entry or its price exceeds the user's diamonds, showing
        /// a not-enough-diamond popup. For example, price 50 with 30 diamonds fails, while 50
        /// diamonds passes because the comparison is strict.
        /// </summary>
        private bool ValidateExchangeDiamondRequest(IDiamondExchangeProduct productGoldPack)
        {
            if (!PurchaseCommon.ExchangeProductPriceMap.ContainsKey(productGoldPack.ProductType) ||
                PurchaseCommon.ExchangeProductPriceMap[productGoldPack.ProductType] >
                ClientUserDataManager.Instance.UserData.InventoryData.Diamond)
            {
                ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.NotEnoughDiamond", "UI.Common.OK");
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Marks a purchase in progress and sends the exchange request for the current user. The
        /// returned PendingAction leads to OnExchangeDiamondSuccess or OnNetworkError.
        /// </summary>
        public PendingAction ExchangeDiamondForProduct(ExchangeProductType productType)
        {
            _purchaseInProgress = true;

            var userData = ClientUserDataManager.Instance.UserData;
            var exchangeDiamondForProductMessage = new ExchangeDiamondForProductMessage(new ExchangeDiamondForProductMessage.RequestData
            {
                UserId = userData.UserId,
                ProductType = productType,
            });

            _productType = productType;

            return HttpMessageManager.SendHttpMessage(
                exchangeDiamondForProductMessage,
                OnExchangeDiamondSuccess,
                OnNetworkError);
        }
        
        /// <summary>
        /// Shows the single server-granted reward. The tutorial flag is copied into the screen and
        /// then reset in the same callback, so it applies to this one purchase.
        /// </summary>
        private void OnExchangeDiamondSuccess(ExchangeDiamondForProductMessage.ResponseData response)
        {
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<PurchaseSuccessScreen>(
                "Screens/PurchaseSuccessScreen/Screen", screen =>
                {
                    screen.Rewards = new List<ClientRewardBase>{response.Reward};
                    screen.ShowTutorialBackToInventoryScreen = NextPurchaseShowBackToInventoryTutorial;
                    screen.RewardSource = GlobalCommon.SourceAndSinks.Source_PurchaseWithDiamonds;
                    NextPurchaseShowBackToInventoryTutorial = false;
                }));
        }

        /// <summary>
        /// Shared error path for purchaser network errors, failed exchanges and failed inventory
        /// refreshes. It hides the spinner and releases any waiting purchase coroutine. The popup
        /// appears only while the panel has focus, but the error is always logged.
        /// </summary>
        private void OnNetworkError(string error, string errorDetails)
        {
            LocalLoadingCircle.SetActive(false);
            _purchaseInProgress = false;

            if (InFocus)
            {
                ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.NetworkError", "UI.Common.OK");
            }

            Debug.LogError(error + " " + errorDetails);
        }

        /// <summary>
        /// Mirrors purchaser log lines to both the Unity console and the in-game debug overlay.
        /// </summary>
        private void Log(string message)
        {
            Debug.Log(message);
            InGameDebugManager.Instance.Append(message);
        }

        /// <summary>
        /// Opens the ad confirmation as a classic popup; the button can only be pressed while
        /// SetNextFreeGiftCountDownText reports a zero countdown.
        /// </summary>
        private void OnButtonWatchAdsClicked()
        {
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<WatchAdsConfirmScreen>(
                "Screens/WatchAdsConfirmScreen/Screen", null, ScreenFade.FadeinTypes.ClassicPopup, true, false));
        }

        public override void GettingFocus()
        {

        }

        public override void LostFocus()
        {

        }

        /// <summary>
        /// Page currently built. Each Show method sets it before filling content, and
        /// OnUserSpecialOffersRefreshed branches on it.
        /// </summary>
        private ShopPage _currentPage = ShopPage.NotInitialized;
        private void ShowDiamondPacks(bool isOn)
        {
            // Off events and a repeated on for the current page do nothing, so a page is never
            // rebuilt over itself.
            if (!isOn || _currentPage == ShopPage.DiamondPacks) return;
            
            BundlesOutOfStockPanel.SetActive(false);
            
            _currentPage = ShopPage.DiamondPacks;

            TheScrollRect.content = ProductsGridLayoutParent.GetComponent<RectTransform>();
            
            // Both parents are cleared because the previous page may have filled either one.
            ProductsVerticalLayoutParent.gameObject.DestroyAllChildren();
            ProductsGridLayoutParent.gameObject.DestroyAllChildren();
            var layoutGroup = ProductsGridLayoutParent.GetComponent<GridLayoutGroup>();
            // Three columns at the base width captured in Awake.
            layoutGroup.constraintCount = 3;
            layoutGroup.cellSize = new Vector2(_columnWidth, layoutGroup.cellSize.y);

            // The Tapjoy offer wall panel is added before the catalogue check, so it appears even
            // when no store products loaded.
            var panelObject = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/MainScreen/Controls/Shop/TapjoyOfferWallPanel",
                ProductsGridLayoutParent, Vector2.zero);
            var panel = panelObject.GetComponent<TapjoyOfferWallPanel>();
            panel.ContentShowHandler = OnTapjoyContentShow;
            panel.ContentDismissedHandler = OnTapjoyContentDismissed;
            
            // With an empty or missing catalogue the page ends after the Tapjoy panel.
            if (_products == null || _products.Length == 0) return;
            
            // Diamond packs are the store products whose id contains "diamond", added in catalogue
            // order.
            foreach (var product in _products.Where(p => p.definition.id.Contains("diamond")))
            {
                var productPanelObject = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/MainScreen/Controls/Shop/DiamondPackPanel",
                    ProductsGridLayoutParent, Vector2.zero);
                var productPanelScript = productPanelObject.GetComponent<MarketPlaceDiamondPackPanel>();
                productPanelScript.Setup(new ProductDiamondPack(product));
                
                // The panel hands back its product object, which is cast back to
                // ProductDiamondPack to reach the store Product for the real-money purchase.
                productPanelScript.BuyClicked += p =>
                                                     {
                                                         var productDiamondPack = p as ProductDiamondPack;
                                                         var pendingAction = BuyRealMoneyProduct(productDiamondPack.Product);
                                                         LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
                                                     };
            }
        }

        private void OnTapjoyContentShow()
        {
            _tapjoyContentShow = true;
            InGameDebugManager.Instance.Append("Tapjoy content show.");
        }
        
        /// <summary>
        /// Refreshes inventory only if content was shown since the last dismissal. Clearing the
        /// flag stops a second dismissal from sending another request.
        /// </summary>
        private void OnTapjoyContentDismissed()
        {
            InGameDebugManager.Instance.Append("Tapjoy content dismissed.");
            
            if (_tapjoyContentShow)
            {
                _tapjoyContentShow = false;

                var msg = new RefreshUserInventoryMessage(new RefreshUserInventoryMessage.RequestData
                    {
                        UserId = ClientUserDataManager.Instance.UserData.UserId
                    });

                // A 15-second timeout goes to OnNetworkTimeout, which only hides the spinner;
                // failures go to OnNetworkError.
                HttpMessageManager.SendHttpMessage(msg, OnUserInventoryRefreshed, OnNetworkError, 
                    15f, OnNetworkTimeout);

                LocalLoadingCircle.SetActive(true);
            }
        }
        
        private void OnNetworkTimeout()
        {
            LocalLoadingCircle.SetActive(false);
        }
        
        /// <summary>
        /// Compares the server's diamond count with the local one and presents any increase as an
        /// offer-wall reward. For example, local 100 and server 130 gives a 30-diamond reward. An
        /// equal or lower server count shows nothing.
        /// </summary>
        private void OnUserInventoryRefreshed(RefreshUserInventoryMessage.ResponseData response)
        {
            LocalLoadingCircle.SetActive(false);

            var inventoryDiamondNum = ClientUserDataManager.Instance.UserData.InventoryData.Diamond;
            if (response.Diamond > inventoryDiamondNum)
            {
                var diamondGot = response.Diamond - inventoryDiamondNum;
                ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<PurchaseSuccessScreen>(
                    "Screens/PurchaseSuccessScreen/Screen", screen =>
                    {
                        screen.Rewards = new List<ClientRewardBase>{new ClientRewardDiamond { Quantity = diamondGot }};
                        screen.ShowTutorialBackToInventoryScreen = false;
                        screen.RewardSource = GlobalCommon.SourceAndSinks.Source_TapjoyOfferWall;
                    }));
            }
        }

        /// <summary>
        /// Builds the resources page: special offer, stamina refill, gold packs, then element shard
        /// packs, all in a three-column grid and priced in diamonds.
        /// </summary>
        private void ShowResources(bool isOn)
        {
            if (!isOn || _currentPage == ShopPage.Resources) return;
            
            BundlesOutOfStockPanel.SetActive(false);
            
            // Set before the special-offer call below, because OnUserSpecialOffersRefreshed picks
            // its branch from _currentPage.
            _currentPage = ShopPage.Resources;
            
            TheScrollRect.content = ProductsGridLayoutParent.GetComponent<RectTransform>();
            
            ProductsVerticalLayoutParent.gameObject.DestroyAllChildren();
            ProductsGridLayoutParent.gameObject.DestroyAllChildren();
            var layoutGroup = ProductsGridLayoutParent.GetComponent<GridLayoutGroup>();
            layoutGroup.constraintCount = 3;
            layoutGroup.cellSize = new Vector2(_columnWidth, layoutGroup.cellSize.y);
            
            // Runs before the other panels are added, so an element shard or mythril offer panel,
            // when one exists, is the first cell of the page.
            OnUserSpecialOffersRefreshed(ClientUserDataManager.Instance.UserData.UserSpecialOffers);

            var productObject = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/MainScreen/Controls/Shop/StaminaRefillPanel",
                ProductsGridLayoutParent, Vector2.zero);
            var staminaRefillProductPanel = productObject.GetComponent<MarketPlaceStaminaRefill>();
            staminaRefillProductPanel.Setup(new ProductStaminaRefill());
            // Each buy click checks the diamond balance locally first; only a passing check sends
            // the exchange request and shows the loading circle.
            staminaRefillProductPanel.BuyClicked +=
                p => { if (ValidateExchangeDiamondRequest(p as IDiamondExchangeProduct))
                           {
                               var pendingAction = ExchangeDiamondForProduct((p as IDiamondExchangeProduct).ProductType);
                               LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
                           } };

            // Every ExchangeProductType whose name contains "GoldPack" gets a panel, in ascending
            // order of the enum's underlying values.
            foreach (var productType in Enum.GetValues(typeof(ExchangeProductType)).Cast<ExchangeProductType>())
            {
                if (!productType.ToString().Contains("GoldPack")) continue;
                var productPanelObjectGold = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/MainScreen/Controls/Shop/GoldPackPanel",
                    ProductsGridLayoutParent, Vector2.zero);
                var goldPackPanel = productPanelObjectGold.GetComponent<MarketPlaceGoldPackPanel>();
                goldPackPanel.Setup(new ProductGoldPack(productType));
                goldPackPanel.BuyClicked +=
                    p => { if (ValidateExchangeDiamondRequest(p as IDiamondExchangeProduct))
                               {
                                   var pendingAction =
                                       ExchangeDiamondForProduct((p as IDiamondExchangeProduct).ProductType);
                                   LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
                               }
                    };
            }

            // The same pattern for names containing "ElementShard", so these panels follow all
            // gold packs.
            foreach (var productType in Enum.GetValues(typeof(ExchangeProductType)).Cast<ExchangeProductType>())
            {
                if (!productType.ToString().Contains("ElementShard")) continue;
                var productPanelObjectElementShardPack = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/MainScreen/Controls/Shop/ElementShardPackPanel",
                    ProductsGridLayoutParent, Vector2.zero);
                var elementPanel = productPanelObjectElementShardPack.GetComponent<MarketPlaceElementShardPackPanel>();
                elementPanel.Setup(new ProductElementShardPack(productType));
                elementPanel.BuyClicked +=
                    p => { if (ValidateExchangeDiamondRequest(p as IDiamondExchangeProduct))
                               {
                                   var pendingAction =
                                       ExchangeDiamondForProduct((p as IDiamondExchangeProduct).ProductType);
                                   LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
                               }
                    };
            }
        }

        /// <summary>
        /// Builds the hero card page as one wide column. It is public and is also called from
        /// PurchaserInitialized as the default tab.
        /// </summary>
        public void ShowHeroPacks(bool isOn)
        {
            if (!isOn || _currentPage == ShopPage.HeroCardPacks) return;

            BundlesOutOfStockPanel.SetActive(false);
            
            _currentPage = ShopPage.HeroCardPacks;

            TheScrollRect.content = ProductsGridLayoutParent.GetComponent<RectTransform>();
            
            ProductsVerticalLayoutParent.gameObject.DestroyAllChildren();
            ProductsGridLayoutParent.gameObject.DestroyAllChildren();
            var layoutGroup = ProductsGridLayoutParent.GetComponent<GridLayoutGroup>();
            layoutGroup.constraintCount = 1;
            // Three times the base width makes one cell span the width of three columns.
            layoutGroup.cellSize = new Vector2(3f*_columnWidth, layoutGroup.cellSize.y);
            
            // Special offers appear once the campaign is past Area0 level 6 or at Area1 or later.
            // For example, Area0 level 6 shows none, Area0 level 7 shows them, and Area1 at any
            // level shows them.
            if (ClientUserDataManager.Instance.UserData.Campaign.Race >= global::Common.Assets.Scripts.Common.GlobalCommon.CampaignRace.Area1 ||
                ClientUserDataManager.Instance.UserData.Campaign.Race == global::Common.Assets.Scripts.Common.GlobalCommon.CampaignRace.Area0 &&
                ClientUserDataManager.Instance.UserData.Campaign.LevelOrder > 6)
            {
                OnUserSpecialOffersRefreshed(ClientUserDataManager.Instance.UserData.UserSpecialOffers);
            }
            
            // Every ExchangeProductType whose name contains "CardPack" gets a hero pack panel.
            foreach (var productType in Enum.GetValues(typeof(ExchangeProductType)).Cast<ExchangeProductType>())
            {
                if (!productType.ToString().Contains("CardPack")) continue;
                
                var productPanelObjectPack = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/MainScreen/Controls/Shop/HeroCardPack",
                    ProductsGridLayoutParent, Vector2.zero);
                var heroPackPanel = productPanelObjectPack.GetComponent<MarketPlaceHeroCardPackPanel>();
                bool showGuaranteeHeroIcon = false;
                // Decides the guarantee icon per pack size. For example, at Area0 level 4 Small
                // shows no icon and Medium does. In Area1 only Large, Super and Ultra show it.
                switch (productType)
                {
                    case ExchangeProductType.CardPackSmall:
                        showGuaranteeHeroIcon = ClientUserDataManager.Instance.UserData.Campaign.Race == GlobalCommon.CampaignRace.Area0 &&
                                                ClientUserDataManager.Instance.UserData.Campaign.LevelOrder <= 3;
                        break;


                    case ExchangeProductType.CardPackMedium:
                        showGuaranteeHeroIcon = ClientUserDataManager.Instance.UserData.Campaign.Race == GlobalCommon.CampaignRace.Area0 &&
                                                ClientUserDataManager.Instance.UserData.Campaign.LevelOrder <= 6;
                        break;

                    case ExchangeProductType.CardPackLarge:
                    case ExchangeProductType.CardPackSuper:
                    case ExchangeProductType.CardPackUltra:
                        showGuaranteeHeroIcon = ClientUserDataManager.Instance.UserData.Campaign.Race ==
                                                GlobalCommon.CampaignRace.Area1;
                        break;

                    default:
                        // Any other enum name containing "CardPack" throws here and stops the page
                        // part-built, so such a type needs its own case.
                        throw new ArgumentOutOfRangeException();
                }
                heroPackPanel.Setup(new ProductHeroCardPack(productType, showGuaranteeHeroIcon));
                heroPackPanel.BuyClicked +=
                    p => { if (ValidateExchangeDiamondRequest(p as IDiamondExchangeProduct))
                               {
                                   var pendingAction =
                                       ExchangeDiamondForProduct((p as IDiamondExchangeProduct).ProductType);
                                   LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
                               }
                    };
            }
        }

        /// <summary>
        /// Builds the bundles page in the vertical parent, showing each store bundle only while the
        /// user can still benefit from it.
        /// </summary>
        private void ShowBundles(bool isOn)
        {
            // The viewed flag and notice icon are updated on every on event, before the
            // repeat-page check, so the icon hides even when the page is not rebuilt.
            if (isOn)
            {
                PlayerPrefs.SetInt(BundleProductsViewedString, 1);
                PlayerPrefs.Save();
                
                BundleNoticeIcon.SetActive(false);
            }
            
            if (!isOn || _currentPage == ShopPage.Bundles) return;
            
            _currentPage = ShopPage.Bundles;

            TheScrollRect.content = ProductsVerticalLayoutParent.GetComponent<RectTransform>();
            
            ProductsGridLayoutParent.gameObject.DestroyAllChildren();
            ProductsVerticalLayoutParent.gameObject.DestroyAllChildren();
            // The grid is reset to one wide column even though this page fills the vertical
            // parent.
            var layoutGroup = ProductsGridLayoutParent.GetComponent<GridLayoutGroup>();
            layoutGroup.constraintCount = 1;
            layoutGroup.cellSize = new Vector2(3f*_columnWidth, layoutGroup.cellSize.y);
            

            // With no catalogue at all the out-of-stock panel is shown and nothing else is built.
            if (_products == null || _products.Length == 0)
            {
                BundlesOutOfStockPanel.SetActive(true);
                return;
            }

            // The new-player bundle needs a store product whose id contains "newplayerbundle", an
            // account younger than NewPlayerBundleValidDuration, and no inventory hero with that
            // occupation name.
            var productNewPlayerBundleInMarket = _products.FirstOrDefault(p => p.definition.id.Contains("newplayerbundle"));
            var isNewPlayerBundleValid =
                DateTime.UtcNow - ClientUserDataManager.Instance.UserData.CreatedTime <
                GlobalCommon.NewPlayerBundleValidDuration;
            var hasHW2GORobot =
                ClientUserDataManager.Instance.UserData.InventoryHeroes.Any(
                    ih => ih.OccupationName == "Player Hero HW2GO Robot");

            if (productNewPlayerBundleInMarket != null && isNewPlayerBundleValid && !hasHW2GORobot)
            {
                var productNewPlayerBundleObject = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/MainScreen/Controls/Shop/NewPlayerBundlePanel",
                    ProductsVerticalLayoutParent, Vector2.zero);
            
                var productNewPlayerBundlePanel = productNewPlayerBundleObject.GetComponent<NewPlayerBundlePanel>();
                productNewPlayerBundlePanel.Setup(new ProductNewPlayerBundle(productNewPlayerBundleInMarket));
                productNewPlayerBundlePanel.BuyClicked += p =>
                                                          {
                                                              // A buy click only opens a confirmation screen; the
                                                              // real-money purchase starts when that screen's
                                                              // BuyProductClicked fires.
                                                              ScreenStack.Instance.StartCoroutine(
                                                                  ScreenStack.Instance.PushScreenNew<NewPlayerBundlePurchaseScreen>(
                                                                      "Screens/NewPlayerBundlePurchaseScreen/Screen",
                                                                      screen =>
                                                                      {
                                                                          screen.Setup(p);
                                                                          screen.BuyProductClicked = product =>
                                                                          {
                                                                              var pendingAction =
                                                                                  BuyRealMoneyProduct(
                                                                                      (product as ProductNewPlayerBundle)
                                                                                      .Product);
                                                                              LoadingCircle.Create(
                                                                                  "Menu",
                                                                                  "Common/Controls/LoadingCircle",
                                                                                  pendingAction);
                                                                          };
                                                                      },
                                                                      ScreenFade.FadeinTypes.ClassicPopup, true));
                                                          };
            }

            var isAdRemoved = ClientUserDataManager.Instance.UserData.AdRemoved;
            var isDoubleStamina = ClientUserDataManager.Instance.UserData.DoubleStamina;
            // True only on the iPhone player. Elsewhere the ownership checks below never hide a
            // bundle, so every bundle present in the catalogue is listed.
            var platformIsMobile = Application.platform == RuntimePlatform.IPhonePlayer;

            var productAdPlusStaminaBundleInMarket = _products.FirstOrDefault(p => p.definition.id.Contains("adplusstaminabundle"));
            if (productAdPlusStaminaBundleInMarket != null)
            {
                // Hidden only when ads are removed, double stamina is owned and the platform is
                // iPhone, all three together.
                if (!isAdRemoved || !isDoubleStamina || !platformIsMobile)
                {
                    var productAdPlusStaminaBundleObject = ResourceManager.InstantiateRectTransformPrefab("Menu",
                        "Screens/MainScreen/Controls/Shop/AdPlusStaminaBundlePanel",
                        ProductsVerticalLayoutParent, Vector2.zero);

                    var productAdPlusStaminaBundlePanel =
                        productAdPlusStaminaBundleObject.GetComponent<AdPlusStaminaBundlePanel>();
                    productAdPlusStaminaBundlePanel.Setup(
                        new ProductAdPlusStaminaBundle(productAdPlusStaminaBundleInMarket));
                    productAdPlusStaminaBundlePanel.BuyClicked += p =>
                                                                  {
                                                                      ScreenStack.Instance.StartCoroutine(
                                                                          ScreenStack.Instance
                                                                              .PushScreenNew<AdPlusStaminaBundlePurchaseScreen>(
                                                                                  "Screens/AdPlusStaminaBundlePurchaseScreen/Screen",
                                                                                  screen =>
                                                                                  {
                                                                                      screen.Setup(p);
                                                                                      screen.BuyProductClicked =
                                                                                          product =>
                                                                                          {
                                                                                              var pendingAction =
                                                                                                  BuyRealMoneyProduct(
                                                                                                      (product as
                                                                                                          ProductAdPlusStaminaBundle)
                                                                                                      .Product);
                                                                                              LoadingCircle.Create(
                                                                                                  "Menu",
                                                                                                  "Common/Controls/LoadingCircle",
                                                                                                  pendingAction);
                                                                                          };
                                                                                  },
                                                                                  ScreenFade.FadeinTypes.ClassicPopup,
                                                                                  true));
                                                                  };
                }
            }

            var productAdRemovalBundleInMarket = _products.FirstOrDefault(p => p.definition.id.Contains("adremovalbundle"));
            if (productAdRemovalBundleInMarket != null)
            {
                // Hidden only on iPhone when ads are already removed.
                if (!isAdRemoved || !platformIsMobile)
                {
                    var productAdRemovalBundleObject = ResourceManager.InstantiateRectTransformPrefab("Menu",
                        "Screens/MainScreen/Controls/Shop/AdRemovalBundlePanel",
                        ProductsVerticalLayoutParent, Vector2.zero);

                    var productAdRemovalBundlePanel =
                        productAdRemovalBundleObject.GetComponent<AdRemovalBundlePanel>();
                    productAdRemovalBundlePanel.Setup(
                        new ProductAdRemovalBundle(productAdRemovalBundleInMarket));
                    productAdRemovalBundlePanel.BuyClicked += p =>
                                                              {
                                                                  ScreenStack.Instance.StartCoroutine(
                                                                      ScreenStack.Instance
                                                                          .PushScreenNew<AdRemovalBundlePurchaseScreen>(
                                                                              "Screens/AdRemovalBundlePurchaseScreen/Screen",
                                                                              screen =>
                                                                              {
                                                                                  screen.Setup(p);
                                                                                  screen.BuyProductClicked =
                                                                                      product =>
                                                                                      {
                                                                                          var pendingAction =
                                                                                              BuyRealMoneyProduct(
                                                                                                  (product as
                                                                                                      ProductAdRemovalBundle)
                                                                                                  .Product);
                                                                                          LoadingCircle.Create(
                                                                                              "Menu",
                                                                                              "Common/Controls/LoadingCircle",
                                                                                              pendingAction);
                                                                                      };
                                                                              },
                                                                              ScreenFade.FadeinTypes.ClassicPopup,
                                                                              true));
                                                              };
                }
            }

            var productDoubleStaminaBundleInMarket = _products.FirstOrDefault(p => p.definition.id.Contains("doublestaminabundle"));
            if (productDoubleStaminaBundleInMarket != null)
            {
                // Hidden only on iPhone when double stamina is already owned.
                if (!isDoubleStamina || !platformIsMobile)
                {
                    var productDoubleStaminaBundleObject = ResourceManager.InstantiateRectTransformPrefab("Menu",
                        "Screens/MainScreen/Controls/Shop/DoubleStaminaBundlePanel",
                        ProductsVerticalLayoutParent, Vector2.zero);

                    var productDoubleStaminaBundlePanel =
                        productDoubleStaminaBundleObject.GetComponent<DoubleStaminaBundlePanel>();
                    productDoubleStaminaBundlePanel.Setup(
                        new ProductDoubleStaminaBundle(productDoubleStaminaBundleInMarket));
                    productDoubleStaminaBundlePanel.BuyClicked += p =>
                                                                  {
                                                                      ScreenStack.Instance.StartCoroutine(
                                                                          ScreenStack.Instance
                                                                              .PushScreenNew<DoubleStaminaBundlePurchaseScreen>(
                                                                                  "Screens/DoubleStaminaBundlePurchaseScreen/Screen",
                                                                                  screen =>
                                                                                  {
                                                                                      screen.Setup(p);
                                                                                      screen.BuyProductClicked =
                                                                                          product =>
                                                                                          {
                                                                                              var pendingAction =
                                                                                                  BuyRealMoneyProduct(
                                                                                                      (product as
                                                                                                          ProductDoubleStaminaBundle)
                                                                                                      .Product);
                                                                                              LoadingCircle.Create(
                                                                                                  "Menu",
                                                                                                  "Common/Controls/LoadingCircle",
                                                                                                  pendingAction);
                                                                                          };
                                                                                  },
                                                                                  ScreenFade.FadeinTypes.ClassicPopup,
                                                                                  true));
                                                                  };
                }
            }
            
            // Out of stock shows only on iPhone with both ad removal and double stamina owned, and
            // the new-player bundle expired or its hero owned. For example, on iPhone with both
            // owned and an account inside the valid window without that hero, the panel stays
            // hidden.
            if (platformIsMobile && isDoubleStamina && isAdRemoved)
            {
                if (!isNewPlayerBundleValid || hasHW2GORobot)
                {
                    BundlesOutOfStockPanel.SetActive(true);
                }
                else
                {
                    BundlesOutOfStockPanel.SetActive(false);
                }
            }
            else
            {
                BundlesOutOfStockPanel.SetActive(false);
            }
        }

        /// <summary>
        /// Also passed to the offer panels as their refresh callback, so they can call back with a
        /// new offer list. It acts only on the resources and hero card pages and ignores every
        /// other page.
        /// </summary>
        private void OnUserSpecialOffersRefreshed(List<UserSpecialOfferData> refreshedUserSpecialOffers)
        {
            if (_currentPage == ShopPage.Resources)
            {
                // Only the first offer of an element shard or mythril reward type is shown on the
                // resources page.
                var userSpecialOffer = refreshedUserSpecialOffers.FirstOrDefault(uso => uso.RewardType ==
                            ClientRewardBase.RewardType.ElementShardGold ||
                            uso.RewardType == ClientRewardBase.RewardType.ElementShardWood ||
                            uso.RewardType == ClientRewardBase.RewardType.ElementShardWater ||
                            uso.RewardType == ClientRewardBase.RewardType.ElementShardFire ||
                            uso.RewardType == ClientRewardBase.RewardType.ElementShardEarth ||
                            uso.RewardType == ClientRewardBase.RewardType.Mythril);

                // Reuses the cached panel when present, creates one when an offer exists, and
                // destroys the cached panel when no matching offer remains.
                if (userSpecialOffer != null)
                {
                    if (_rareResourceSpecialOfferPanel != null)
                    {
                        _rareResourceSpecialOfferPanel.Setup(userSpecialOffer, OnUserSpecialOffersRefreshed);
                    }
                    else
                    {
                        var offerPanelObject = ResourceManager.InstantiateRectTransformPrefab("Menu",
                            "Screens/MainScreen/Controls/Shop/RareResourceSpecialOfferPanel",
                            ProductsGridLayoutParent, Vector2.zero);

                        _rareResourceSpecialOfferPanel = offerPanelObject.GetComponent<RareResourceSpecialOfferPanel>();
                        _rareResourceSpecialOfferPanel.Setup(userSpecialOffer, OnUserSpecialOffersRefreshed);
                    }
                }
                else
                {
                    if (_rareResourceSpecialOfferPanel != null)
                    {
                        Destroy(_rareResourceSpecialOfferPanel.gameObject);
                        _rareResourceSpecialOfferPanel = null;
                    }
                }
            }
            else if (_currentPage == ShopPage.HeroCardPacks)
            {
                // All hero card offers are shown together, ordered by RewardTypeExtra ascending.
                var heroSpecialOffers = refreshedUserSpecialOffers.Where(uso => uso.RewardType ==
                    ClientRewardBase.RewardType.HeroCard).OrderBy(uso => uso.RewardTypeExtra).ToList();

                if (heroSpecialOffers.Count > 0)
                {
                    if (_heroCardSpecialOffersPanel != null)
                    {
                        _heroCardSpecialOffersPanel.Setup(heroSpecialOffers, OnUserSpecialOffersRefreshed);
                    }
                    else
                    {
                        var offerPanelObject = ResourceManager.InstantiateRectTransformPrefab("Menu",
                            "Screens/MainScreen/Controls/Shop/HeroCardSpecialOffersPanel", ProductsGridLayoutParent,
                            Vector2.zero);

                        _heroCardSpecialOffersPanel =
                            offerPanelObject.GetComponent<HeroCardSpecialOffersPanel>();
                        _heroCardSpecialOffersPanel.Setup(heroSpecialOffers, OnUserSpecialOffersRefreshed);
                    }
                }
                else
                {
                    if (_heroCardSpecialOffersPanel != null)
                    {
                        Destroy(_heroCardSpecialOffersPanel.gameObject);
                        _heroCardSpecialOffersPanel = null;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the free-gift countdown about once per second. Leftover time is dropped at
        /// reset: frames of 0.4, 0.4 and 0.3 reach 1.1, trigger a refresh and restart from 0, not
        /// 0.1.
        /// </summary>
        void Update()
        {
            _timeInterval += Time.deltaTime;

            if (_timeInterval >= 1)
            {
                _timeInterval = 0;
                SetNextFreeGiftCountDownText(ClientUserDataManager.Instance.UserData);
            }
        }

        /// <summary>
        /// A zero countdown enables the button with the ready text and adds one PulseThis component
        /// only if none exists. Otherwise the button is disabled, shows the remaining time and
        /// loses its pulse.
        /// </summary>
        private void SetNextFreeGiftCountDownText(UserData userData)
        {
            if (userData.FreeGiftCountDown == TimeSpan.Zero)
            {
                ButtonWatchAds.interactable = true;
                ButtonWatchAdsText.TextKey = "UI.MainScreen.OnlineShopPanel.FreeItems1";
                var pulseThis = ButtonWatchAds.gameObject.GetComponent<PulseThis>();
                if (pulseThis == null)
                {
                    pulseThis = ButtonWatchAds.gameObject.AddComponent<PulseThis>();
                    pulseThis.Setup(1.2f, 1.2f, 1f, iTween.EaseType.linear, 0.5f);
                }
            }
            else
            {
                ButtonWatchAds.interactable = false;
                // Formats as HH:MM:SS from Hours, Minutes and Seconds only, so 1 hour 5 minutes 9
                // seconds shows 01:05:09, and days are not shown.
                ButtonWatchAdsText.Parameters = new object[] {string.Format("{0:D2}:{1:D2}:{2:D2}", userData.FreeGiftCountDown.Hours, userData.FreeGiftCountDown.Minutes,  userData.FreeGiftCountDown.Seconds)};
                ButtonWatchAdsText.TextKey = "UI.MainScreen.OnlineShopPanel.FreeItems2";
                var pulseThis = ButtonWatchAds.gameObject.GetComponent<PulseThis>();
                if (pulseThis != null) Destroy(pulseThis);
            }
        }
    }
}
