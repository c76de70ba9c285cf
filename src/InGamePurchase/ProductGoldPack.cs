/*
 * Describes one gold pack in the shop, chosen by the ExchangeProductType passed to the
 * constructor. Each display property switches on that type. Names and the gold label come from
 * LanguageManager text keys, while the price, gold amount and bonus amount are read from the
 * shared maps in PurchaseCommon. The type cannot change after construction, so every property of
 * one instance describes the same pack. Only the four GoldPack values are handled; any other type
 * makes ProductName, ProductContents and BonusContents throw ArgumentOutOfRangeException.
 */
using SellaRo.Assets.Scripts.Common;
using SmartLocalization;
using UnityEngine;
using ExchangeProductType = SellaRo.Assets.Scripts.Common.PurchaseCommon.ExchangeProductType;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    public class ProductGoldPack : IDiamondExchangeProduct
    {
        public ProductGoldPack(ExchangeProductType productType)
        {
            this.ProductType = productType;
        }

        #region Implementation of IDiamondExchangeProduct

        /// <summary>
        /// The private setter means only the constructor assigns this.
        /// </summary>
        public ExchangeProductType ProductType { get; private set; }

        public string ProductName
        {
            get
            {
                switch (ProductType)
                {
                    case ExchangeProductType.GoldPackSmall:
                        return LanguageManager.Instance.GetTextValue("UI.MainScreen.OnlineShopPanel.SmallGoldPack");
                    case ExchangeProductType.GoldPackMedium:
                        return LanguageManager.Instance.GetTextValue("UI.MainScreen.OnlineShopPanel.MediumGoldPack");
                    case ExchangeProductType.GoldPackLarge:
                        return LanguageManager.Instance.GetTextValue("UI.MainScreen.OnlineShopPanel.LargeGoldPack");
                    case ExchangeProductType.GoldPackSuper:
                        return LanguageManager.Instance.GetTextValue("UI.MainScreen.OnlineShopPanel.SuperGoldPack");
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }
        }

        public string ProductPrice
        {
            get
            {
                // The price text is the map entry's ToString, with no localization or currency
                // formatting applied here.
                return PurchaseCommon.ExchangeProductPriceMap[ProductType].ToString();
            }
        }

        public string ProductContents
        {
            get
            {
                switch (ProductType)
                {
                    case ExchangeProductType.GoldPackSmall:
                    case ExchangeProductType.GoldPackMedium:
                    case ExchangeProductType.GoldPackLarge:
                    case ExchangeProductType.GoldPackSuper:
                        // The amount shown is base plus bonus, so a base of 1000 with a bonus of
                        // 200 passes 1200 into the localized format.
                        return string.Format(LanguageManager.Instance.GetTextValue("UI.MainScreen.OnlineShopPanel.Gold"), PurchaseCommon.ExchangeProductContentMap[ProductType] + PurchaseCommon.ExchangeProductBonusContentMap[ProductType]);
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }
        }

        public string BonusContents
        {
            get
            {
                switch (ProductType)
                {
                    case ExchangeProductType.GoldPackSmall:
                    case ExchangeProductType.GoldPackMedium:
                    case ExchangeProductType.GoldPackLarge:
                    case ExchangeProductType.GoldPackSuper:
                        // A pack with no bonus entry, or a bonus of zero, yields an empty string
                        // instead of a percentage.
                        if (!PurchaseCommon.ExchangeProductBonusContentMap.ContainsKey(ProductType) ||
                            PurchaseCommon.ExchangeProductBonusContentMap[ProductType] == 0)
                        {
                            return string.Empty;
                        }

                        // Float division keeps the fraction before scaling, and the int cast
                        // truncates. For example, a bonus of 250 on a base of 1200 gives 20.83,
                        // which is shown as "20% More".
                        var bonusRate = (int) ((float) (PurchaseCommon.ExchangeProductBonusContentMap[ProductType])/
                                               PurchaseCommon.ExchangeProductContentMap[ProductType]*100f);
                        return string.Format("{0}% More", bonusRate);
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }
        }

        public string IconName
        {
            get
            {
                // The enum name is used as the icon name, so GoldPackLarge gives "GoldPackLarge".
                return ProductType.ToString();
            }
        }

        #endregion
    }
}
