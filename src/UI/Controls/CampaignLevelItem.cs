using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>
    /// A level's item on the campaign map, under its CampaignLevelAnchor. Clicking it starts that
    /// level as its button does.
    /// </summary>
    public class CampaignLevelItem : MonoBehaviour
    {
        public void OnItemClicked()
        {
            var anchor = GetComponentInParent<CampaignLevelAnchor>();
            GetComponentInParent<CampaignPanel>().StartLevel(anchor.Area, anchor.LevelOrder);
        }
    }
}
