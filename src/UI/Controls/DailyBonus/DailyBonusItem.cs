/*
 * Fills one reward tile's quantity text from a bonus type and amount, a pending reward, or a
 * client reward. The client-reward overload maps each reward class to a DailyBonusType and hands
 * off to the type-and-amount overload where it can.
 */
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.DailyBonus;
using TMPro;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus
{
    /// <summary>One reward tile: its prefab shows the kind of reward, Quantity the amount ("x 5") or the hero's name.</summary>
    public class DailyBonusItem : MonoBehaviour
    {
        public TMP_Text Quantity;

        public DailyBonusType Type { get; private set; }

        public void Setup(DailyBonusType type, int amount)
        {
            Type = type;
            Quantity.text = "x " + amount;
        }

        public void Setup(UserPendingRewardData reward)
        {
            Quantity.text = "x " + reward.Quantity;
        }

        public void Setup(ClientRewardBase reward)
        {
            // A type-pattern switch takes the first matching case; a reward of any other class
            // leaves the tile as it was.
            switch (reward)
            {
                case ClientRewardGold gold:
                    Setup(DailyBonusType.Gold, gold.Quantity);
                    break;
                case ClientRewardDiamond diamond:
                    Setup(DailyBonusType.Diamond, diamond.Quantity);
                    break;
                case ClientRewardMythril mythril:
                    Setup(DailyBonusType.Mythril, mythril.Quantity);
                    break;
                case ClientRewardElementShard shard:
                    // Builds the member name from the element's text, so Fire gives
                    // ElementShardFire. Enum.Parse throws if DailyBonusType has no such member.
                    Setup((DailyBonusType)System.Enum.Parse(typeof(DailyBonusType), "ElementShard" + shard.Element), shard.Quantity);
                    break;
                case ClientRewardHeroCard heroCard:
                    Type = DailyBonusType.RandomHeroCard;
                    // A hero card shows its occupation name in place of an x-count.
                    Quantity.text = heroCard.Hero.OccupationName;
                    break;
                case ClientRewardStamina stamina:
                    Quantity.text = "x " + stamina.Stamina;
                    break;
            }
        }
    }
}
