/*
 * Wraps a Unity IAP Product for the new player bundle. Price and description text come from the
 * store's localized metadata, the name is fixed English text, and the bonus and icon name are
 * empty strings.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// New player bundle product object.
/// </summary>
namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    public class ProductNewPlayerBundle : IMarketPlaceProduct
    {
        public ProductNewPlayerBundle(Product product)
        {
            this.Product = product;
        }

        #region Implementation of IMarketPlaceProduct

        /// <summary>
        /// Set once by the constructor; every price and contents read goes through this object's
        /// metadata.
        /// </summary>
        public Product Product { get; private set; }

        public string ProductName
        {
            get
            {
                return "New Player Bundle";
            }
        }

        public string ProductPrice
        {
            get
            {
                // The store supplies this already formatted in the player's currency, so it is
                // passed through unchanged.
                return Product.metadata.localizedPriceString;
            }
        }

        public string ProductContents
        {
            get
            {
                return Product.metadata.localizedDescription;
            }
        }

        public string BonusContents
        {
            get
            {
                return string.Empty;
            }
        }

        public string IconName
        {
            get
            {
                return string.Empty;
            }
        }

        #endregion
    }
}
