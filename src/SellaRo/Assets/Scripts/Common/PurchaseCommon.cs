/*
 * Three tables keyed by ExchangeProductType give a diamond product's price, its base amount and
 * its bonus amount. A buyer receives the content plus the bonus. Not every product appears in
 * every table, so lookups need care.
 */
using System.Collections.Generic;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// The products sold for diamonds: their price, their contents (gold, cards or shards) and the
    /// bonus added on top.
    /// </summary>
    public static class PurchaseCommon
    {
        /// <summary>
        /// Gold packs, card packs and shard packs, each from small to large, then two stamina
        /// refills.
        /// </summary>
        public enum ExchangeProductType
        {
            GoldPackSmall,
            GoldPackMedium,
            GoldPackLarge,
            GoldPackSuper,
            CardPackSmall,
            CardPackMedium,
            CardPackLarge,
            CardPackSuper,
            CardPackUltra,
            ElementShardPackSmall,
            ElementShardPackMedium,
            ElementShardPackLarge,
            StaminaRefill,
            SmallStaminaRefill,
        }

        /// <summary>
        /// Price in diamonds; all 14 products have an entry.
        /// </summary>
        public static readonly Dictionary<ExchangeProductType, int> ExchangeProductPriceMap = new Dictionary<ExchangeProductType, int>
        {
            {ExchangeProductType.GoldPackSmall, 20},
            {ExchangeProductType.GoldPackMedium, 100},
            {ExchangeProductType.GoldPackLarge, 250},
            {ExchangeProductType.GoldPackSuper, 500},
            {ExchangeProductType.CardPackSmall, 5},
            {ExchangeProductType.CardPackMedium, 50},
            {ExchangeProductType.CardPackLarge, 100},
            {ExchangeProductType.CardPackSuper, 250},
            {ExchangeProductType.CardPackUltra, 500},
            {ExchangeProductType.ElementShardPackSmall, 30},
            {ExchangeProductType.ElementShardPackMedium, 150},
            {ExchangeProductType.ElementShardPackLarge, 300},
            {ExchangeProductType.StaminaRefill, 10},
            {ExchangeProductType.SmallStaminaRefill, 1},
        };

        /// <summary>
        /// Base amount per product. StaminaRefill has no entry, so an indexer lookup for it throws
        /// KeyNotFoundException; SmallStaminaRefill's 2 is the only stamina amount listed.
        /// </summary>
        public static readonly Dictionary<ExchangeProductType, int> ExchangeProductContentMap = new Dictionary<ExchangeProductType, int>
        {
            {ExchangeProductType.GoldPackSmall, 1000},
            {ExchangeProductType.GoldPackMedium, 5000},
            {ExchangeProductType.GoldPackLarge, 12500},
            {ExchangeProductType.GoldPackSuper, 25000},
            {ExchangeProductType.CardPackSmall, 1},
            {ExchangeProductType.CardPackMedium, 10},
            {ExchangeProductType.CardPackLarge, 20},
            {ExchangeProductType.CardPackSuper, 50},
            {ExchangeProductType.CardPackUltra, 100},
            {ExchangeProductType.ElementShardPackSmall, 5},
            {ExchangeProductType.ElementShardPackMedium, 25},
            {ExchangeProductType.ElementShardPackLarge, 50},
            {ExchangeProductType.SmallStaminaRefill, 2},
        };

        /// <summary>
        /// Extra amount on top of the content; neither stamina refill has an entry here. For
        /// example, GoldPackLarge costs 250 and yields 12500 + 2500 = 15000 gold, 60 per diamond,
        /// against 50 per diamond for GoldPackSmall (1000 for 20). CardPackUltra gives 100 + 25 =
        /// 125 cards for 500 diamonds.
        /// </summary>
        public static readonly Dictionary<ExchangeProductType, int> ExchangeProductBonusContentMap = new Dictionary<ExchangeProductType, int>
        {
            {ExchangeProductType.GoldPackSmall, 0},
            {ExchangeProductType.GoldPackMedium, 500},
            {ExchangeProductType.GoldPackLarge, 2500},
            {ExchangeProductType.GoldPackSuper, 7500},
            {ExchangeProductType.CardPackSmall, 0},
            {ExchangeProductType.CardPackMedium, 1},
            {ExchangeProductType.CardPackLarge, 3},
            {ExchangeProductType.CardPackSuper, 10},
            {ExchangeProductType.CardPackUltra, 25},
            {ExchangeProductType.ElementShardPackSmall, 0},
            {ExchangeProductType.ElementShardPackMedium, 5},
            {ExchangeProductType.ElementShardPackLarge, 15},
        };
    }
}
