/*
 * Describes one hero card pack, chosen by the ExchangeProductType passed to the constructor,
 * together with a locked flag. Names and content descriptions are fixed localized text for each
 * pack, read through LanguageManager keys. The price and any bonus percentage come from the
 * PurchaseCommon maps. Five pack sizes are handled, from CardPackSmall to CardPackUltra; other
 * types make ProductName, ProductContents and BonusContents throw ArgumentOutOfRangeException.
 * Unlike the gold pack, the contents text here does not read any amount map.
 */
using SmartLocalization;
using SellaRo.Assets.Scripts.Common;
using ExchangeProductType = SellaRo.Assets.Scripts.Common.PurchaseCommon.ExchangeProductType;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    public class ProductHeroCardPack : IDiamondExchangeProduct
    {
        public ProductHeroCardPack(ExchangeProductType productType, bool locked)
        {
            this.ProductType = productType;
            this.Locked = locked;
        }

        #region Implementation of IDiamondExchangeProduct

        /// <summary>
        /// Only the constructor sets this, so it stays the same for the life of the object.
        /// </summary>
        public ExchangeProductType ProductType { get; private set; }

        public string ProductName
        {
            get
            {
                switch (ProductType)
                {
                    case ExchangeProductType.CardPackSmall:
                        return LanguageManager.Instance.GetTextValue("UI.MainScreen.OnlineShopPanel.SmallHeroCardPack");
                    case ExchangeProductType.CardPackMedium:
                        return LanguageManager.Instance.GetTextValue("UI.MainScreen.OnlineShopPanel.MediumHeroCardPack");
                    case ExchangeProductType.CardPackLarge:
                        return LanguageManager.Instance.GetTextValue("UI.MainScreen.OnlineShopPanel.LargeHeroCardPack");
                    case ExchangeProductType.CardPackSuper:
                        return LanguageManager.Instance.GetTextValue("UI.MainScreen.OnlineShopPanel.SuperHeroCardPack");
                    case ExchangeProductType.CardPackUltra:
                        return LanguageManager.Instance.GetTextValue("UI.MainScreen.OnlineShopPanel.UltraHeroCardPack");
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }
        }

        public string ProductPrice
        {
            get
            {
                // The price text is the map entry's ToString, with no further formatting.
                return PurchaseCommon.ExchangeProductPriceMap[ProductType].ToString();
            }
        }

        public string ProductContents
        {
            get
            {
                switch (ProductType)
                {
                    case ExchangeProductType.CardPackSmall:
                        // Each pack uses a whole localized sentence rather than a number formatted
                        // into a shared template.
                        return LanguageManager.Instance.GetTextValue("UI.SmallHeroCardPack.Contents");
                    case ExchangeProductType.CardPackMedium:
                        return LanguageManager.Instance.GetTextValue("UI.MediumHeroCardPack.Contents");
                    case ExchangeProductType.CardPackLarge:
                        return LanguageManager.Instance.GetTextValue("UI.LargeHeroCardPack.Contents");
                    case ExchangeProductType.CardPackSuper:
                        return LanguageManager.Instance.GetTextValue("UI.SuperHeroCardPack.Contents");
                    case ExchangeProductType.CardPackUltra:
                        return LanguageManager.Instance.GetTextValue("UI.UltraHeroCardPack.Contents");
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
                    case ExchangeProductType.CardPackSmall:
                    case ExchangeProductType.CardPackMedium:
                    case ExchangeProductType.CardPackLarge:
                    case ExchangeProductType.CardPackSuper:
                    case ExchangeProductType.CardPackUltra:
                        // The bonus text is empty when the pack has no entry in the bonus map or
                        // its bonus is zero. The base amount map is read only after this check
                        // passes.
                        if (!PurchaseCommon.ExchangeProductBonusContentMap.ContainsKey(ProductType) ||
                            PurchaseCommon.ExchangeProductBonusContentMap[ProductType] == 0)
                        {
                            return string.Empty;
                        }

                        // For example, a base of 10 with a bonus of 3 gives 3/10*100 = 30, shown
                        // as "30% More". The int cast drops any fractional percent.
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
                // The enum name, such as CardPackUltra, is used directly as the icon name.
                return ProductType.ToString();
            }
        }

        #endregion

        /// <summary>
        /// This public field is copied from the constructor argument and can be written afterwards.
        /// None of the display properties above read it.
        /// </summary>
        public bool Locked;
    }
}
