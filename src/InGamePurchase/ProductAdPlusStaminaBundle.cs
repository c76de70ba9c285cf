/*
 * Wraps a store Product for the shop list with a fixed English name. Price and description come
 * from the store's localized metadata, and it supplies no bonus text or icon name.
 */
using UnityEngine.Purchasing;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    public class ProductAdPlusStaminaBundle : IMarketPlaceProduct
    {
        public ProductAdPlusStaminaBundle(Product product)
        {
            Product = product;
        }

        public Product Product { get; private set; }

        public string ProductName
        {
            get { return "Ad + Stamina Bundle"; }
        }

        public string ProductPrice
        {
            get { return Product.metadata.localizedPriceString; }
        }

        public string ProductContents
        {
            get { return Product.metadata.localizedDescription; }
        }

        /// <summary>
        /// An empty string here means the shop shows no bonus label for this bundle.
        /// </summary>
        public string BonusContents
        {
            get { return string.Empty; }
        }

        public string IconName
        {
            get { return string.Empty; }
        }
    }
}
