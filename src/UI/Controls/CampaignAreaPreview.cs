using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>
    /// An area's card on the switch-area screen; its glow lights the chosen one, and a tap scrolls
    /// the screen to it.
    /// </summary>
    public class CampaignAreaPreview : MonoBehaviour
    {
        public TMP_Text AreaName;
        public Image Glow;
        public Button ButtonSelect;

        public GlobalCommon.CampaignRace Area { get; private set; }

        public void SetData(GlobalCommon.CampaignRace area)
        {
            Area = area;
            AreaName.text = area.ToString();
            ButtonSelect.onClick.AddListener(() => GetComponentInParent<SwitchCampaignAreaScreen>().AreaScrollView.MoveToItem((int) area));
        }
    }
}
