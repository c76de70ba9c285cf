/*
 * Describes a diamond-exchange pack of element shards from its ExchangeProductType alone, with no
 * store Product behind it. Names and the contents text come from LanguageManager keys, while price
 * and shard amounts come from the PurchaseCommon maps. The bonus label shows the bonus amount as a
 * percentage of the base amount. Each switch accepts only the small, medium and large shard types
 * and throws ArgumentOutOfRangeException for any other type.
 */
using System;
using SellaRo.Assets.Scripts.Common;
using SmartLocalization;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    public class ProductElementShardPack : IDiamondExchangeProduct, IMarketPlaceProduct
    {
        public ProductElementShardPack(PurchaseCommon.ExchangeProductType productType)
        {
            ProductType = productType;
        }

        public PurchaseCommon.ExchangeProductType ProductType { get; private set; }

        public string ProductName
        {
            get
            {
                switch (ProductType)
                {
                    case PurchaseCommon.ExchangeProductType.ElementShardPackSmall:
                        return LanguageManager.Instance.GetTextValue("UI.MainScreen.OnlineShopPanel.SmallElementShardPack");
                    case PurchaseCommon.ExchangeProductType.ElementShardPackMedium:
                        return LanguageManager.Instance.GetTextValue("UI.MainScreen.OnlineShopPanel.MediumElementShardPack");
                    case PurchaseCommon.ExchangeProductType.ElementShardPackLarge:
                        return LanguageManager.Instance.GetTextValue("UI.MainScreen.OnlineShopPanel.LargeElementShardPack");
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string ProductPrice
        {
            // The price is the exchange price map entry for this type, turned into a plain string
            // with no currency text.
            get { return PurchaseCommon.ExchangeProductPriceMap[ProductType].ToString(); }
        }

        public string ProductContents
        {
            get
            {
                switch (ProductType)
                {
                    case PurchaseCommon.ExchangeProductType.ElementShardPackSmall:
                    case PurchaseCommon.ExchangeProductType.ElementShardPackMedium:
                    case PurchaseCommon.ExchangeProductType.ElementShardPackLarge:
                        // The count shown is base plus bonus, so 100 base and 20 bonus fill the
                        // localized template with 120.
                        return string.Format(LanguageManager.Instance.GetTextValue("UI.MainScreen.OnlineShopPanel.ElementShards"), PurchaseCommon.ExchangeProductContentMap[ProductType] + PurchaseCommon.ExchangeProductBonusContentMap[ProductType]);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string BonusContents
        {
            get
            {
                switch (ProductType)
                {
                    case PurchaseCommon.ExchangeProductType.ElementShardPackSmall:
                    case PurchaseCommon.ExchangeProductType.ElementShardPackMedium:
                    case PurchaseCommon.ExchangeProductType.ElementShardPackLarge:
                        // A type with no bonus entry, or with a zero bonus, gets no label.
                        if (!PurchaseCommon.ExchangeProductBonusContentMap.ContainsKey(ProductType) ||
                            PurchaseCommon.ExchangeProductBonusContentMap[ProductType] == 0)
                        {
                            return string.Empty;
                        }
                        // Divides bonus by base, multiplies by 100 and truncates the result. For
                        // example, 20 bonus on 100 base gives "20% More", and 10 on 30 gives
                        // 33.33, shown as "33% More".
                        var bonusPercent = (int)((float)PurchaseCommon.ExchangeProductBonusContentMap[ProductType] / (float)PurchaseCommon.ExchangeProductContentMap[ProductType] * 100);
                        return string.Format("{0}% More", bonusPercent);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string IconName
        {
            // The icon name is the enum member name, for example ElementShardPackSmall.
            get { return ProductType.ToString(); }
        }
    }
}
