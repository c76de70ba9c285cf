using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    /// <summary>A product as a shop tile shows it.</summary>
    public interface IMarketPlaceProduct
    {
        string ProductName { get; }
        string ProductPrice { get; }
        string ProductContents { get; }
        string BonusContents { get; }
        string IconName { get; }
    }

    /// <summary>A product bought with diamonds.</summary>
    public interface IDiamondExchangeProduct : IMarketPlaceProduct
    {
        PurchaseCommon.ExchangeProductType ProductType { get; }
    }
}
