/*
 * Turns a store price string into a number and finds where its numeric part begins. Digits and '.'
 * both count as numeric characters.
 */
using System.Globalization;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    public static class MarketPlaceCommon
    {
        /// <summary>
        /// Skips any leading prefix, such as a currency symbol, up to the first digit or dot, then
        /// parses the rest. For example, "$1,234.50" gives index 1 and the substring "1,234.50",
        /// which AllowThousands parses as 1234.5. An empty string, a string with no digit or dot,
        /// or an unparsable string gives 0.
        /// </summary>
        public static float GetPrice(IMarketPlaceProduct product)
        {
            if (string.IsNullOrEmpty(product.ProductPrice))
            {
                return 0;
            }
            int firstDigitIndex = -1;

            for (int i = 0; i < product.ProductPrice.Length; i++) {
                if (IsDigit(product.ProductPrice[i]))
                {
                    firstDigitIndex = i;
                    break;
                }            
            }

            if (firstDigitIndex == -1)
            {
                return 0;
            }

            var price = product.ProductPrice.Substring(firstDigitIndex);
            float priceValue;
            // The store's price string has a dot decimal (as IsDigit expects), so it is parsed in
            // the invariant culture, not the device's.
            if (float.TryParse(price, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out priceValue))
            {
                return priceValue;
            }

            return 0;
        }

        public static bool IsDigit(char c)
        {
            switch (c)
            {
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                case '.':
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the index of the first digit or dot, -1 when there is none, and 0 for a null or
        /// empty string. NewPlayerBundlePanel uses it to split the prefix off the price.
        /// </summary>
        public static int GetFirstDigitIndex(string priceString)
        {
            if (string.IsNullOrEmpty(priceString))
            {
                return 0;
            }

            for (int i = 0; i < priceString.Length; i++)
            {
                if (IsDigit(priceString[i]))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
