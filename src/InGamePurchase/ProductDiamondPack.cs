/*
 * Wraps a store Product for a diamond pack. The name is the store's localized title with any
 * parenthesised suffix trimmed off, and price and description come from metadata. The product id
 * supplies both the icon name and an optional highlight label.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    public class ProductDiamondPack : IMarketPlaceProduct
    {
        public ProductDiamondPack(Product product)
        {
            Product = product;
        }

        public Product Product { get; private set; }

        public string ProductName
        {
            get
            {
                // In the Windows editor, the id-derived icon name is used as the display name
                // instead of the store title.
                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    return IconName;
                }
                return FixProductName(Product.metadata.localizedTitle);
            }
        }

        public string ProductPrice
        {
            get { return Product.metadata.localizedPriceString; }
        }

        public string ProductContents
        {
            get { return Product.metadata.localizedDescription; }
        }

        public string BonusContents
        {
            get
            {
                // Matches the id case-insensitively: a diamondpack3 id gets the most-popular
                // localization key and a diamondpack4 id gets the best-value key.
                if (Product.definition.id.ToLower().Contains("diamondpack3"))
                {
                    return "UI.Common.MostPopular";
                }

                if (Product.definition.id.ToLower().Contains("diamondpack4"))
                {
                    return "UI.Common.BestValue";
                }
                return string.Empty;
            }
        }

        public string IconName
        {
            get
            {
                // Takes the text after the last dot, so "store.diamondpack3" gives "diamondpack3".
                // An id without a dot gives -1 + 1 = 0, which keeps the whole id.
                var lastIndex = Product.definition.id.LastIndexOf('.');
                return Product.definition.id.Substring(lastIndex + 1);
            }
        }

        private string FixProductName(string productName)
        {
            if (productName.Contains('('))
            {
                // Cuts off the '(' and the character before it, normally a space, so "100 Diamonds
                // (Game)" gives "100 Diamonds".
                var startIndex = productName.IndexOf('(');
                return productName.Substring(0, startIndex-1);
            }

            return productName;
        }
    }
}
