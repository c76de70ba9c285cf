/*
 * When tapped, this step opens campaign level 8. It gathers the level anchors under the campaign
 * sub-panel, picks the one whose LevelOrder is 8, and clicks the level item inside it.
 */
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using System.Linq;
using UnityEngine;
using eBottomPanelType = SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen.SubPanelTypes;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialLeaderboardStartNextFight : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            var ms = MainScreen.Instance;
            CampaignPanel campaignPanel = ms.GetSubPanel<CampaignPanel>((int)eBottomPanelType.Campaign);
            var anchors = campaignPanel.GetComponentsInChildren<CampaignLevelAnchor>().ToList();
            // First throws when no anchor has LevelOrder 8, so that level must be present on the
            // map.
            var anchor = anchors.First(levelAnchor => levelAnchor.LevelOrder == 8);
            anchor.GetComponentInChildren<CampaignLevelItem>().OnItemClicked();
        }
    }
}
