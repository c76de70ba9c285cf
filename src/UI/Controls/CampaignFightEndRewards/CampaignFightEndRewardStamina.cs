/*
 * Shows a stamina reward's amount as "x N" text. SetReward sets the running total, and Merge adds
 * later stamina rewards to it before redrawing the label.
 */
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards
{
    class CampaignFightEndRewardStamina : CampaignFightEndReward
    {
        private int _staminaQuantity;

        public override void SetReward(ClientRewardBase reward)
        {
            // Expects a ClientRewardStamina; any other type makes the cast null and the property
            // read throws.
            _staminaQuantity = (reward as ClientRewardStamina).Stamina;
            Quantity.text = string.Format("x {0}", (reward as ClientRewardStamina).Stamina);
        }

        public override void Merge(ClientRewardBase reward)
        {
            // Other reward types leave the total unchanged. Merging 2 into 4 shows "x 6".
            if (reward is ClientRewardStamina)
            {
                _staminaQuantity += (reward as ClientRewardStamina).Stamina;
                Quantity.text = string.Format("x {0}", _staminaQuantity);
            }
        }
    }
}
