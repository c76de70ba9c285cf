/*
 * Fills the leaderboard rewards screen with one reward panel for each tier that has an entry in
 * RewardTable, and removes itself from the screen stack when the close button is pressed.
 */
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls.Leaderboard;
using static SellaRo.Assets.Scripts.Common.LeaderboardRewards;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class LeaderboardRewardsScreen : EscapableScreen
    {
        public GameObject RewardPanelParent;
        public LeaderboardRewardPanel RewardPanelPrefab;
        public Button ButtonClose;
        
        /// <summary>
        /// Escape only becomes possible after fade-in.
        /// </summary>
        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        void Start ()
        {
            ButtonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));
            Setup();
        }

        public void Setup()
        {
            // Enum.GetValues returns tiers ordered by underlying value, so panels are created in
            // that order; tiers missing from RewardTable are skipped.
            foreach (var tier in (LeaderboardRewardTier[]) System.Enum.GetValues(typeof (LeaderboardRewardTier)))
            {
                if (RewardTable.ContainsKey(tier))
                {
                    var obj = Instantiate(RewardPanelPrefab, RewardPanelParent.transform);
                    // Resets position and scale under the parent so each panel sits at the
                    // parent's origin at unit scale.
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;

                    var panelScript = obj.GetComponent<LeaderboardRewardPanel>();

                    panelScript.Setup(tier);
                }
            }
        }
    }
}
