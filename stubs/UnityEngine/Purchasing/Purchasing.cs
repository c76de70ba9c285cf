// Stand-in for Unity IAP (UnityEngine.Purchasing): a local store that knows the products it is configured with,
// prices them from a plain table, answers each purchase unpaid (PaymentDeclined) unless a test sets
// UnityPurchasing.PurchasesPaid, and finds nothing to restore.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum PurchaseFailureReason { ExistingPurchasePending, ProductUnavailable, PaymentDeclined }
    /// <summary>
    /// Unity IAP's enum also has Complete; here only Pending is defined, and a purchase answered
    /// with it stays in the store's pending set until ConfirmPendingPurchase.
    /// </summary>
    public enum PurchaseProcessingResult { Pending }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IGooglePlayStoreExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored here; in Unity IAP the module passed in decides which store the
        /// builder configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        /// <summary>
        /// The type argument is dropped here; Unity IAP's ProductDefinition keeps it as its type
        /// property.
        /// </summary>
        public ProductDefinition(string id, ProductType type) { this.id = id; }
        public string id { get; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        /// <summary>Setting for a test's own call: when true a purchase is paid; by default it fails with PaymentDeclined.</summary>
        public static bool PurchasesPaid;

        /// <summary>Prices in US dollars, keyed by the product id's last part after '.'; others cost DefaultPrice.</summary>
        public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>
        {
            { "diamondpack1", 0.99m }, { "diamondpack2", 4.99m }, { "diamondpack3", 9.99m }, { "diamondpack4", 19.99m },
            { "newplayerbundle", 1.99m }, { "adremovalbundle", 2.99m }, { "adplusstaminabundle", 3.99m }, { "doublestaminabundle", 2.99m },
        };

        public static decimal DefaultPrice = 0.99m;

        /// <summary>The store's title and description of a product, keyed like Prices; others show the key.</summary>
        public static readonly Dictionary<string, string[]> Texts = new Dictionary<string, string[]>
        {
            { "diamondpack1", new[] { "Handful of Diamonds (Game)", "100 Diamonds" } },
            { "diamondpack2", new[] { "Pile of Diamonds (Game)", "550 Diamonds" } },
            { "diamondpack3", new[] { "Bag of Diamonds (Game)", "1200 Diamonds" } },
            { "diamondpack4", new[] { "Chest of Diamonds (Game)", "2500 Diamonds" } },
            { "newplayerbundle", new[] { "New Player Bundle (Game)", "The HW2GO Robot hero" } },
            { "adremovalbundle", new[] { "Ad Removal (Game)", "No more ads" } },
            { "adplusstaminabundle", new[] { "Ad Removal + Double Stamina (Game)", "No more ads and double stamina" } },
            { "doublestaminabundle", new[] { "Double Stamina (Game)", "Double maximum stamina" } },
        };

        /// <summary>Initializes the store with the builder's products and answers the listener at once.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var store = new Store(listener, builder.definitions.Select(d => new Product(d, Metadata(d.id))).ToArray());
            listener.OnInitialized(store, store);
        }

        static ProductMetadata Metadata(string id)
        {
            var name = id.Substring(id.LastIndexOf('.') + 1);
            var price = Prices.TryGetValue(name, out var p) ? p : DefaultPrice;
            var texts = Texts.TryGetValue(name, out var t) ? t : new[] { name, name };
            return new ProductMetadata
            {
                localizedPrice = price,
                localizedPriceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture),
                isoCurrencyCode = "USD",
                localizedTitle = texts[0],
                localizedDescription = texts[1],
            };
        }

        sealed class Store : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
        {
            readonly IStoreListener _listener;
            readonly HashSet<Product> _pending = new HashSet<Product>();

            public Store(IStoreListener listener, Product[] products)
            {
                _listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));

            public void InitiatePurchase(Product product)
            {
                if (product == null || !products.all.Contains(product))
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                else if (_pending.Contains(product))
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                else if (!PurchasesPaid)
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                else
                {
                    product.transactionID = Guid.NewGuid().ToString("N");
                    product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
                    if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                        _pending.Add(product);
                }
            }

            public void ConfirmPendingPurchase(Product product) => _pending.Remove(product);

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            public void RestoreTransactions(Action<bool> callback) => callback?.Invoke(true);
        }
    }
}
