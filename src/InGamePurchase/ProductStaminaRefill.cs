/*
 * Describes the stamina refill as a single fixed exchange product. The constructor pins
 * ProductType to StaminaRefill, the name comes from a localized key, and the price is looked up in
 * PurchaseCommon.ExchangeProductPriceMap.
 */
using SellaRo.Assets.Scripts.Common;
using SmartLocalization;
using ExchangeProductType = SellaRo.Assets.Scripts.Common.PurchaseCommon.ExchangeProductType;

/// <summary>
/// Product stamina refill.
/// </summary>
namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    public class ProductStaminaRefill : IDiamondExchangeProduct
    {
        public ProductStaminaRefill()
        {
            // The constructor takes no argument, so every instance describes the same product.
            this.ProductType = ExchangeProductType.StaminaRefill;
        }

        #region Implementation of IDiamondExchangeProduct

        public ExchangeProductType ProductType { get; private set; }

        public string ProductName
        {
            get
            {
                return LanguageManager.Instance.GetTextValue("UI.Common.StaminaRefill");
            }
        }

        public string ProductPrice
        {
            get
            {
                return PurchaseCommon.ExchangeProductPriceMap[ProductType].ToString();
            }
        }

        public string ProductContents
        {
            get
            {
                // The contents and bonus text are always empty for this product.
                return string.Empty;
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
                // The icon name here is a fixed literal, not ProductType.ToString as in the pack
                // products.
                return "StaminaRefill";
            }
        }

        #endregion
    }
}
