/*
 * Shows a mythril reward's quantity as "x N" text. SetReward replaces the stored count, and Merge
 * adds further mythril rewards to it and refreshes the label.
 */
using SellaRo.Assets.Scripts.Common.ClientRewards;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards
{
    public class CampaignFightEndRewardMythril : CampaignFightEndReward
    {
        private int _mythrilQuantity;

        public override void SetReward(ClientRewardBase reward)
        {
            // Expects a ClientRewardMythril; with any other type the cast yields null and reading
            // Quantity throws.
            _mythrilQuantity = (reward as ClientRewardMythril).Quantity;
            Quantity.text = string.Format("x {0}",_mythrilQuantity);
        }

        public override void Merge(ClientRewardBase reward)
        {
            // Other reward types are ignored. Merging 5 into 3 shows "x 8".
            if (reward is ClientRewardMythril)
            {
                _mythrilQuantity += (reward as ClientRewardMythril).Quantity;
                Quantity.text = string.Format("x {0}", _mythrilQuantity);
            }
        }
    }
}
