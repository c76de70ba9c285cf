using System.Linq;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    /// <summary>
    /// Tutorial step that ends by opening the campaign level whose LevelOrder is 2.
    /// </summary>
    public class TutorialStartCampaignFight : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();

            // Load main screen and click on the second campaign level
            var campaignPanel = MainScreen.Instance.GetSubPanel<CampaignPanel>();
            var levelAnchors = campaignPanel.GetComponentsInChildren<CampaignLevelAnchor>().ToList();
            // Matches on LevelOrder rather than on list position, since the anchors may come back
            // unsorted. Throws if no anchor has order 2.
            var level2Anchor = levelAnchors.First(anchor => anchor.LevelOrder == 2);
            // The array might be unsorted because we add some levels when doing test
            level2Anchor.GetComponentInChildren<CampaignLevelItem>().OnItemClicked();
        }
    }
}
