using System;
using System.Collections.Generic;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using UnityEngine.Purchasing;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    /// <summary>
    /// The game's side of Unity IAP. Initialize configures the store with the game's products;
    /// Instance is set once the store has answered. Purchases and restores report through the
    /// static events.
    /// </summary>
    public class UnityPurchaser : IStoreListener
    {
        private const string ProductIdPrefix = "com.example.game.";

        private static readonly Dictionary<string, ProductType> ProductTypes = new Dictionary<string, ProductType>
        {
            {"diamondpack1", ProductType.Consumable},
            {"diamondpack2", ProductType.Consumable},
            {"diamondpack3", ProductType.Consumable},
            {"diamondpack4", ProductType.Consumable},
            {"newplayerbundle", ProductType.NonConsumable},
            {"adremovalbundle", ProductType.NonConsumable},
            {"adplusstaminabundle", ProductType.NonConsumable},
            {"doublestaminabundle", ProductType.NonConsumable},
        };

        public static UnityPurchaser Instance { get; private set; }
        public static int UserId { get; set; }

        public static event Action<UnityPurchaser> InitializedHandler;
        public static event Action<InitializationFailureReason> InitializeFailedHandler;
        /// <summary>The product, the reason, and an action to call once the failure has been shown.</summary>
        public static event Action<Product, string, Action> PurchaseFailedHandler;
        /// <summary>The product, what it gives, and an action to call once the rewards are collected.</summary>
        public static event Action<Product, List<ClientRewardBase>, Action> PurchaseSuccessHandler;
        public static event Action<string, string> NetworkErrorHandler;
        public static event Action<string> LogHandler;

        private IStoreController _controller;
        private IExtensionProvider _extensions;

        public bool Initialized
        {
            get { return _controller != null; }
        }

        public static void Initialize()
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var product in ProductTypes)
            {
                builder.AddProduct(ProductIdPrefix + product.Key, product.Value);
            }
            UnityPurchasing.Initialize(new UnityPurchaser(), builder);
        }

        public Product[] GetAllProducts()
        {
            return _controller.products.all;
        }

        public void PurchaseProduct(string productId)
        {
            LogHandler?.Invoke("User " + UserId + " buys " + productId);
            _controller.InitiatePurchase(productId);
        }

        public void RestorePurchase(Action<bool> onFinished)
        {
            _extensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(onFinished);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _controller = controller;
            _extensions = extensions;
            Instance = this;
            InitializedHandler?.Invoke(this);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            InitializeFailedHandler?.Invoke(error);
        }

        /// <summary>
        /// The server checks the receipt and grants the product; the purchase stays pending until
        /// its rewards are collected. A refused receipt reports a failure; a network error reports
        /// a network error.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            var product = e.purchasedProduct;
            LogHandler?.Invoke("Purchased " + product.definition.id);
            var message = new ValidateInAppPurchaseMessage(new ValidateInAppPurchaseMessage.RequestData
            {
                UserId = UserId,
                ProductId = product.definition.id,
                Receipt = product.receipt
            });
            HttpMessageManager.SendHttpMessage(message, response =>
            {
                if (!response.Result)
                {
                    PurchaseFailedHandler?.Invoke(product, response.ErrorMessage, null);
                    return;
                }
                var userData = ClientUserDataManager.Instance.UserData;
                userData.AdRemoved = response.AdRemoved;
                userData.DoubleStamina = response.DoubleStamina;
                PurchaseSuccessHandler?.Invoke(product, response.Rewards, () => _controller.ConfirmPendingPurchase(product));
            }, (error, details) => NetworkErrorHandler?.Invoke(error, details));
            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            PurchaseFailedHandler?.Invoke(product, reason.ToString(), null);
        }
    }
}
