/*
 * Shows the daily campaign's completion rewards and lets the player enter the campaign. On Start
 * the buttons are wired up and the final level's reward is rendered for the race the user's daily
 * campaign currently uses, then again for each weekday's race in its own anchor. Every amount is
 * scaled by the user's hero total level, so all anchors use the same scaling value. Entering runs
 * the OnEnterClicked callback before the screen is removed. The rewards info button opens a panel
 * that a tap anywhere dismisses.
 */
using GamePlayConfigManager = SellaRo.Assets.Scripts.Client.Common.GamePlayConfigManager;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.DailyBonus;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class DailyCampaignInfoScreen : SellaRo.Assets.Scripts.Client.UI.BasicControls.EscapableScreen
    {
        public GameObject CompletionRewardsAnchor;
        public Button ButtonEnter;
        public Button ButtonRewardsInfo;
        public Button ButtonClose;
        /// <summary>
        /// Weekly breakdown panel, hidden until the rewards info button is pressed and hidden again
        /// through FullScreenTouchArea.
        /// </summary>
        public GameObject CompletionBonusPanel;
        /// <summary>
        /// Full-screen button that is active only while CompletionBonusPanel is open, so any tap
        /// closes the panel.
        /// </summary>
        public Button FullScreenTouchArea;
        /// <summary>
        /// Each weekday anchor receives the completion reward of that weekday's campaign race.
        /// </summary>
        public GameObject CompletionBonusAnchorMonday;
        public GameObject CompletionBonusAnchorTuesday;
        public GameObject CompletionBonusAnchorWednesday;
        public GameObject CompletionBonusAnchorThursday;
        public GameObject CompletionBonusAnchorFriday;
        public GameObject CompletionBonusAnchorSaturday;
        public GameObject CompletionBonusAnchorSunday;
        /// <summary>
        /// Optional callback run when the player presses enter, before the screen removes itself;
        /// if it is null, entering only closes the screen.
        /// </summary>
        public Action OnEnterClicked;
        public DailyCampaignInfoScreen()
        {
        }
        protected override void OnAfterFadein()
        {
            // Escape becomes available once the fade-in finishes; the rewards panel and the enter
            // button turn it off again.
            CanEscape = true;
        }
        // Use this for initialization
        private void Start()
        {
            ButtonClose.onClick.AddListener(() =>
           {
               // Close removes the screen without invoking OnEnterClicked.
               ScreenStack.Instance.RemoveScreen(this);
           });
            ButtonRewardsInfo.onClick.AddListener(OnButtonRewardsInfoClicked);
            FullScreenTouchArea.onClick.AddListener(OnFullScreenTouchAreaClicked);
            ButtonEnter.onClick.AddListener(() =>
            {
                // Escape is turned off before the callback runs and the screen is removed.
                CanEscape = false;
                if (OnEnterClicked != null)
                    OnEnterClicked();
                ScreenStack.Instance.RemoveScreen(this);
            });
            // Race currently assigned to the user's daily campaign; its completion reward goes to
            // CompletionRewardsAnchor, separate from the seven weekday anchors.
            var dailyCampaignRace = global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.DailyCampaign.Race;

            SetupCompletionBonus(CompletionRewardsAnchor, dailyCampaignRace);

            SetupCompletionBonus(CompletionBonusAnchorMonday, GlobalCommon.CampaignRace.DailyMonday);
            SetupCompletionBonus(CompletionBonusAnchorTuesday, GlobalCommon.CampaignRace.DailyTuesday);
            SetupCompletionBonus(CompletionBonusAnchorWednesday, GlobalCommon.CampaignRace.DailyWednesday);
            SetupCompletionBonus(CompletionBonusAnchorThursday, GlobalCommon.CampaignRace.DailyThursday);
            SetupCompletionBonus(CompletionBonusAnchorFriday, GlobalCommon.CampaignRace.DailyFriday);
            SetupCompletionBonus(CompletionBonusAnchorSaturday, GlobalCommon.CampaignRace.DailySaturday);
            SetupCompletionBonus(CompletionBonusAnchorSunday, GlobalCommon.CampaignRace.DailySunday);
        }

        /// <summary>
        /// Adds to the given anchor one reward item for the last first-time loot drop of the race's
        /// final level; a race with no levels leaves the anchor empty.
        /// </summary>
        private void SetupCompletionBonus(GameObject completionRewardsAnchor, GlobalCommon.CampaignRace dailyCampaignRace)
        {
            var levelCount = GamePlayConfigManager.Instance.GetLevelCount(dailyCampaignRace);
            if (levelCount > 0)
            {
                // The config is looked up under the key equal to the level count, and the last
                // entry of its first-time drops is taken as the completion reward.
                var lootDropItemData = GamePlayConfigManager.Instance.CampaignLevelConfigs[dailyCampaignRace][levelCount].LootDropsFirstTime.Last();
                // Each case picks a prefab for the loot type and passes
                // DailyCampaignLootDrop.GetLootDropCount(HeroTotalLevel, MinDropCount) as the
                // shown amount, so the number depends on the user's hero level and not only on the
                // config.
                switch (lootDropItemData.LootType)
                {
                    case GlobalCommon.LootDropType.Diamond:
                        var cgoDiamond = global::Scripts.Client.Common.ResourceManager.InstantiateRectTransformPrefab(
                            global::Scripts.Client.Common.ResourceManager.ResourceGroups.Menu,
                            "Screens/DailyBonusScreen/ClientRewardDiamond",
                            completionRewardsAnchor,
                            Vector2.zero);
                        cgoDiamond.GetComponent<DailyBonusItem>().Setup(DailyBonusType.Diamond, DailyCampaignLootDrop.GetLootDropCount(global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, lootDropItemData.MinDropCount));
                        break;
                    // All four element shard types share the ClientRewardElementShard prefab; the
                    // DailyBonusType passed to Setup is what tells them apart.
                    case GlobalCommon.LootDropType.ElementShardGold:
                        var cgoElementShardGold = global::Scripts.Client.Common.ResourceManager.InstantiateRectTransformPrefab(
                            global::Scripts.Client.Common.ResourceManager.ResourceGroups.Menu,
                            "Screens/DailyBonusScreen/ClientRewardElementShard",
                            completionRewardsAnchor,
                            Vector2.zero);
                        cgoElementShardGold.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardGold, DailyCampaignLootDrop.GetLootDropCount(global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, lootDropItemData.MinDropCount));
                        break;
                    // Same prefab as gold shards; only the bonus type differs.
                    case GlobalCommon.LootDropType.ElementShardWood:
                        var cgoElementShardWood = global::Scripts.Client.Common.ResourceManager.InstantiateRectTransformPrefab(
                            global::Scripts.Client.Common.ResourceManager.ResourceGroups.Menu,
                            "Screens/DailyBonusScreen/ClientRewardElementShard",
                            completionRewardsAnchor,
                            Vector2.zero);
                        cgoElementShardWood.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardWood, DailyCampaignLootDrop.GetLootDropCount(global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, lootDropItemData.MinDropCount));
                        break;
                    // Same shard prefab, tagged as water through the bonus type.
                    case GlobalCommon.LootDropType.ElementShardWater:
                        var cgoElementShardWater = global::Scripts.Client.Common.ResourceManager.InstantiateRectTransformPrefab(
                            global::Scripts.Client.Common.ResourceManager.ResourceGroups.Menu,
                            "Screens/DailyBonusScreen/ClientRewardElementShard",
                            completionRewardsAnchor,
                            Vector2.zero);
                        cgoElementShardWater.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardWater, DailyCampaignLootDrop.GetLootDropCount(global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, lootDropItemData.MinDropCount));
                        break;
                    // Same shard prefab, tagged as fire through the bonus type.
                    case GlobalCommon.LootDropType.ElementShardFire:
                        var cgoElementShardFire = global::Scripts.Client.Common.ResourceManager.InstantiateRectTransformPrefab(
                            global::Scripts.Client.Common.ResourceManager.ResourceGroups.Menu,
                            "Screens/DailyBonusScreen/ClientRewardElementShard",
                            completionRewardsAnchor,
                            Vector2.zero);
                        cgoElementShardFire.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardFire, DailyCampaignLootDrop.GetLootDropCount(global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, lootDropItemData.MinDropCount));
                        break;
                    // Same shard prefab, tagged as earth through the bonus type.
                    case GlobalCommon.LootDropType.ElementShardEarth:
                        var cgoElementShardEarth = global::Scripts.Client.Common.ResourceManager.InstantiateRectTransformPrefab(
                            global::Scripts.Client.Common.ResourceManager.ResourceGroups.Menu,
                            "Screens/DailyBonusScreen/ClientRewardElementShard",
                            completionRewardsAnchor,
                            Vector2.zero);
                        cgoElementShardEarth.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardEarth, DailyCampaignLootDrop.GetLootDropCount(global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, lootDropItemData.MinDropCount));
                        break;
                    // Mythril has its own prefab, like diamonds.
                    case GlobalCommon.LootDropType.Mythril:
                        var cgoMythril = global::Scripts.Client.Common.ResourceManager.InstantiateRectTransformPrefab(
                            global::Scripts.Client.Common.ResourceManager.ResourceGroups.Menu,
                            "Screens/DailyBonusScreen/ClientRewardMythril",
                            completionRewardsAnchor,
                            Vector2.zero);
                        cgoMythril.GetComponent<DailyBonusItem>().Setup(DailyBonusType.Mythril, DailyCampaignLootDrop.GetLootDropCount(global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, lootDropItemData.MinDropCount));
                        break;
                    // Any other loot type only logs a message and leaves this anchor without an
                    // item.
                    default:
                        Debug.Log("OK, the daily rift rewards are not set correctly yet.");
                        break;
                }
            }
        }

        /// <summary>
        /// Closes the rewards panel and its touch area, and allows escape again.
        /// </summary>
        private void OnFullScreenTouchAreaClicked()
        {
            CanEscape = true;
            CompletionBonusPanel.SetActive(false);
            FullScreenTouchArea.gameObject.SetActive(false);
        }

        /// <summary>
        /// Opens the rewards panel; escape is disabled while it is open, and a tap on
        /// FullScreenTouchArea closes it.
        /// </summary>
        private void OnButtonRewardsInfoClicked()
        {
            CanEscape = false;
            CompletionBonusPanel.SetActive(true);
            FullScreenTouchArea.gameObject.SetActive(true);
        }
    }
}
