using Common.Assets.Scripts.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>An area's card on the switch-area screen; its glow lights the chosen one.</summary>
    public class CampaignAreaPreview : MonoBehaviour
    {
        public TMP_Text AreaName;
        public Image Glow;

        public GlobalCommon.CampaignRace Area { get; private set; }

        public void SetData(GlobalCommon.CampaignRace area)
        {
            Area = area;
            AreaName.text = area.ToString();
        }
    }
}
