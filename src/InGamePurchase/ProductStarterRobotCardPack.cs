/*
 * Wraps a Unity IAP Product for a limited hero pack. The name and contents are fixed English text,
 * the price comes from the store's localized metadata, and a Locked flag is computed from the
 * current user's campaign progress.
 */
using UnityEngine;
using UnityEngine.Purchasing;

using Assets.Scripts.Client.Common.User;

using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    public class ProductStarterRobotCardPack : IMarketPlaceProduct
    {
        public ProductStarterRobotCardPack(Product product)
        {
            this.Product = product;
        }

        #region Implementation of IMarketPlaceProduct

        public Product Product { get; private set; }

        public string ProductName
        {
            get
            {
                return "Limited Hero Pack";
            }
        }

        public string ProductContents
        {
            get
            {
                return "Get strong tank character \"HW2GO\" now!\nFeatured skills: Taunt, Self Repair";
            }
        }

        public string BonusContents
        {
            get
            {
                return string.Empty;
            }
        }

        public string ProductPrice
        {
            get
            {
                // The price string is already formatted by the store and is passed through as is.
                return Product.metadata.localizedPriceString;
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

        public bool Locked
        {
            get
            {
                // Recomputed on every read from ClientUserDataManager. It is true only while the
                // campaign race is Robot and LevelOrder is 6 or less, so LevelOrder 6 gives true
                // and 7 gives false.
                return ClientUserDataManager.Instance.UserData.Campaign.Race == Race.Robot &&
                       ClientUserDataManager.Instance.UserData.Campaign.LevelOrder <= 6;
            }
        }
    }
}
