/*
 * Fills one leaderboard reward row with the tier's rank label and one reward icon for each entry
 * in that tier's reward table. Setup looks up the tier in LeaderboardRewards.RewardTable and picks
 * a prefab from each entry's bonus type. It instantiates that prefab under RewardsParent and
 * resets its local transform. It then passes the entry's type and second value to the
 * DailyBonusItem found on the new instance.
 */
using SellaRo.Assets.Scripts.Common;

using DailyBonusType = SellaRo.Assets.Scripts.Common.DailyBonus.DailyBonusType;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.Leaderboard
{
    using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;

    using UnityEngine;
    using TMPro;

    public class LeaderboardRewardPanel : MonoBehaviour
    {
        public TMP_Text RankText;

        public GameObject RewardsParent;

        public DailyBonusItem RewardGoldPrefab;

        public DailyBonusItem RewardDiamondPrefab;

        public DailyBonusItem RewardHeroCardPrefab;

        public DailyBonusItem RewardMythrilPrefab;

        public DailyBonusItem RewardElementShardPrefab;
        
        public void Setup(LeaderboardRewards.LeaderboardRewardTier rewardTier)
        {
            this.RankText.text = ExtensionMethods.ToString(rewardTier);

            var rewards = LeaderboardRewards.RewardTable[rewardTier];
            GameObject rewardInstance;
            foreach (var rewardInstruction in rewards)
            {
                // Item1 is the bonus type. All five element shard types share one prefab. Any
                // other type throws ArgumentOutOfRangeException, and icons already created for
                // earlier entries stay in place.
                switch (rewardInstruction.Item1)
                {
                    case DailyBonusType.Gold:
                        rewardInstance = Instantiate(this.RewardGoldPrefab.gameObject, this.RewardsParent.transform);
                        break;
                    case DailyBonusType.Diamond:
                        rewardInstance = Instantiate(this.RewardDiamondPrefab.gameObject, this.RewardsParent.transform);
                        break;
                    case DailyBonusType.RandomHeroCard:
                        rewardInstance = Instantiate(this.RewardHeroCardPrefab.gameObject, this.RewardsParent.transform);
                        break;
                    case DailyBonusType.Mythril:
                        rewardInstance = Instantiate(this.RewardMythrilPrefab.gameObject, RewardsParent.transform);
                        break;
                    case DailyBonusType.ElementShardGold:
                    case DailyBonusType.ElementShardWood:
                    case DailyBonusType.ElementShardWater:
                    case DailyBonusType.ElementShardFire:
                    case DailyBonusType.ElementShardEarth:
                        rewardInstance = Instantiate(this.RewardElementShardPrefab.gameObject, this.RewardsParent.transform);
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }

                // The local transform is reset so that each instance sits at the parent's origin
                // at unit scale, whatever values the prefab stores.
                rewardInstance.transform.localPosition = Vector3.zero;
                rewardInstance.transform.localScale = Vector3.one;
                // The search includes children, so the DailyBonusItem may sit on the prefab root
                // or on a nested object.
                var dailyBonusItemController = rewardInstance.GetComponentInChildren<DailyBonusItem>();
                dailyBonusItemController.Setup(rewardInstruction.Item1, rewardInstruction.Item2);
            }
        }
    }
}
