/*
 * Once the player taps, this step opens campaign level 4 for them. It gathers every level anchor
 * under the campaign sub-panel, picks the one whose LevelOrder is 4, and clicks the level item
 * inside it. It queues no further step.
 */
using System.Linq;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using eBottomPanelType = SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen.SubPanelTypes;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialForceToLevel1_4 : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            var ms = MainScreen.Instance;
            CampaignPanel campaignPanel = ms.GetSubPanel<CampaignPanel>((int)eBottomPanelType.Campaign);
            var anchors = campaignPanel.GetComponentsInChildren<CampaignLevelAnchor>().ToList();
            // First throws when no anchor has LevelOrder 4, so the campaign map must already hold
            // that level when this step ends.
            var anchor = anchors.First(levelAnchor => levelAnchor.LevelOrder == 4);
            anchor.GetComponentInChildren<CampaignLevelItem>().OnItemClicked();
        }
    }
}
