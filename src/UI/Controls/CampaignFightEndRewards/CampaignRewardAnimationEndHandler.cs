/*
 * A component with an OnRewardDisplayed method that takes no action.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards
{
    public class CampaignRewardAnimationEndHandler : MonoBehaviour
    {
        public void OnRewardDisplayed()
        {
        }
    }
}
