/*
 * When tapped, this step opens campaign level 3. It collects the level anchors under the campaign
 * sub-panel, takes the one whose LevelOrder is 3, and clicks the level item inside it.
 */
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.Common;
using System.Linq;
using UnityEngine;
using eBottomPanelType = SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen.SubPanelTypes;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    internal class TutorialHeroLevelUpStartNextFight : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            var ms = MainScreen.Instance;

            CampaignPanel campaignPanel = ms.GetSubPanel<CampaignPanel>((int)eBottomPanelType.Campaign);
            var anchors = campaignPanel.GetComponentsInChildren<CampaignLevelAnchor>().ToList();
            // First throws when no anchor has LevelOrder 3, so that level must be on the campaign
            // map.
            var anchor = anchors.First(levelAnchor => levelAnchor.LevelOrder == 3);
            anchor.GetComponentInChildren<CampaignLevelItem>().OnItemClicked();
        }
    }
}
