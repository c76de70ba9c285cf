using Scripts.Client.GamePlay;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>
    /// A level's item on the campaign map, under its CampaignLevelAnchor. Clicking it makes that
    /// level the next fight's; the fight itself is not part of this code.
    /// </summary>
    public class CampaignLevelItem : MonoBehaviour
    {
        public void OnItemClicked()
        {
            var anchor = GetComponentInParent<CampaignLevelAnchor>();
            GamePlayContext.CurrentFightRace = anchor.Area;
            GamePlayContext.CurrentFightLevelOrder = anchor.LevelOrder;
            Debug.Log("Next fight: " + anchor.Area + " level " + anchor.LevelOrder);
        }
    }
}
