using SellaRo.Assets.Scripts.Common.ClientRewards;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards
{
    /// <summary>
    /// A reward tile of the fight-end screen: shows one reward, and adds later rewards of its type.
    /// </summary>
    public abstract class CampaignFightEndReward : MonoBehaviour
    {
        public Text Quantity;

        public abstract void SetReward(ClientRewardBase reward);

        public abstract void Merge(ClientRewardBase reward);
    }
}
