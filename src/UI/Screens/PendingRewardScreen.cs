/*
 * Presents one batch of pending rewards and claims it from the server. Setup takes the first
 * pending reward, gathers up to three rewards sharing its source and source extra, writes a
 * description for that source and spawns one item prefab per reward. Collect sends the batch ids
 * in a claim message, grants the returned rewards on success and drops the batch from the local
 * pending list. If entries remain, it pushes a fresh copy of this screen for the next batch before
 * removing itself. A network error shows a retry popup that runs the claim again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class PendingRewardScreen : EscapableScreen
    {
        /// <summary>
        /// Caps one batch. With five matching pending rewards, three are shown and claimed now and
        /// the other two come up on the next screen.
        /// </summary>
        private const int MaxRewardsDisplayed = 3;

        public TMP_Text RewardDescription;
        public GameObject RewardsAnchor;
        public Button ButtonCollect;

        /// <summary>
        /// The batch shown and claimed; the collect handler removes exactly these entries from the
        /// user's pending list.
        /// </summary>
        private List<UserPendingRewardData> _rewards = new List<UserPendingRewardData>();
        public GlobalCommon.SourceAndSinks RewardSource;

        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        private void Start()
        {
            ButtonCollect.onClick.AddListener(OnButtonCollectClicked);
        }

        /// <summary>
        /// Only the six leaderboard sources have a name and any other source throws, so Setup calls
        /// this only after ruling out the custom and feedback bonuses.
        /// </summary>
        private string GetLeaderboardName(ClientRewardBase.RewardSource rewardSource)
        {
            switch (rewardSource)
            {
                case ClientRewardBase.RewardSource.LeaderboardDailyWinFight:
                    return "Daily Win Fight";
                case ClientRewardBase.RewardSource.LeaderboardDailyCardsGot:
                    return "Daily Cards Got";
                case ClientRewardBase.RewardSource.LeaderboardDailyTotalComboCount:
                    return "Daily Total Combo Count";

                case ClientRewardBase.RewardSource.LeaderboardThreeDaysWinFight:
                    return "72 Hours Win Fight";
                case ClientRewardBase.RewardSource.LeaderboardThreeDaysCardsGot:
                    return "72 Hours Cards Got";
                case ClientRewardBase.RewardSource.LeaderboardThreeDaysTotalComboCount:
                    return "72 Hours Total Combo Count";

                default:
                    throw new ArgumentOutOfRangeException("rewardSource");
            }
        }

        public void Setup()
        {
            // Precondition: the pending list must be non-empty, since index 0 is read without a
            // check.
            var firstReward = ClientUserDataManager.Instance.UserData.UserPendingRewards[0];
            // Grouping on both fields keeps one batch under a single description, since the
            // description is built only from the first reward.
            _rewards = ClientUserDataManager.Instance.UserData.UserPendingRewards.Where(pr => pr.RewardSource == firstReward.RewardSource && pr.RewardSourceExtra == firstReward.RewardSourceExtra).Take(MaxRewardsDisplayed).ToList();

            if (firstReward.RewardSource == ClientRewardBase.RewardSource.CustomBonus)
            {
                RewardDescription.text = firstReward.Description;
            }
            else if (firstReward.RewardSource == ClientRewardBase.RewardSource.FeedbackBonus)
            {
                RewardDescription.text = LanguageManager.Instance.GetTextValue("UI.PendingRewardScreen.FeedbackBonusDescription");
            }
            else
            {
                // Every other source is treated as a leaderboard: the extra value and the
                // leaderboard name fill the localized format.
                RewardDescription.text = LanguageManager.Instance.SafeFormat("UI.PendingRewardScreen.LeaderboardRewardsDescription", firstReward.RewardSourceExtra, this.GetLeaderboardName(firstReward.RewardSource));
            }

            for (int i = 0; i < _rewards.Count; i++)
            {
                string rewardType;

                // The reward type picks the prefab name under the DailyBonusScreen folder. Of the
                // element shards only the earth one is mapped, and any unlisted type throws.
                switch (_rewards[i].RewardType)
                {
                    case ClientRewardBase.RewardType.Gold:
                        rewardType = "ClientRewardGold";
                        break;
                    case ClientRewardBase.RewardType.Diamond:
                        rewardType = "ClientRewardDiamond";
                        break;
                    case ClientRewardBase.RewardType.Mythril:
                        rewardType = "ClientRewardMythril";
                        break;
                    case ClientRewardBase.RewardType.ElementShardEarth:
                        rewardType = "ClientRewardElementShard";
                        break;
                    case ClientRewardBase.RewardType.HeroCard:
                        rewardType = "ClientRewardHeroCard";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Each item is created under RewardsAnchor at a zero position and filled from its
                // pending reward data.
                var go = ResourceManager.InstantiateRectTransformPrefab("Menu", string.Format("Screens/DailyBonusScreen/{0}", rewardType), RewardsAnchor, Vector2.zero);
                go.GetComponent<DailyBonusItem>().Setup(_rewards[i]);
            }
        }

        private void OnButtonCollectClicked()
        {
            // Computed before the request from the first reward, which stands for the whole batch
            // because Setup grouped by source.
            var isLeaderboardRewards = IsLeaderboardRewards(_rewards.First());

            var requestData = new ClaimPendingUserRewardMessage.RequestData()
            {
                UserId = ClientUserDataManager.Instance.UserData.UserId,
                PendingRewardIds = _rewards.Select(r => r.Id).ToList()
            };

            var msg = new ClaimPendingUserRewardMessage(requestData);

            // A response whose Result is false grants nothing, but the batch still leaves the
            // local pending list and the screen still closes.
            var action = HttpMessageManager.SendHttpMessage(msg, response =>
            {
                if (response.Result)
                {
                    foreach (var reward in response.Rewards)
                    {
                        // The daily and three-day leaderboards are tagged as the leaderboard source,
                        // as the social panel tags them; the others fall under Unknown.
                        reward.Reward(ClientUserDataManager.Instance.UserData, isLeaderboardRewards ? GlobalCommon.SourceAndSinks.Source_Leaderboards : GlobalCommon.SourceAndSinks.Unknown);
                    }
                }

                // Removal happens before the count check below, so the count only sees rewards
                // outside this batch.
                foreach (var reward in _rewards)
                {
                    ClientUserDataManager.Instance.UserData.UserPendingRewards.Remove(reward);
                }

                ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();

                if (ClientUserDataManager.Instance.UserData.UserPendingRewards.Count > 0)
                {
                    // The next screen is pushed before this one is removed. Its Setup reads the
                    // list after this batch is gone, so it starts from the next remaining group.
                    ScreenStack.Instance.StartCoroutine(
                        ScreenStack.Instance.PushScreenNew<PendingRewardScreen>("Screens/PendingRewardScreen/Screen",
                            screen =>
                            {
                                screen.Setup();
                            }));
                }

                ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
            }, (error, errorDetails) =>
            {
                Debug.LogError(errorDetails);
                // Retry calls this handler again, which rebuilds the request from the same batch.
                ScreenStack.Instance.PopupNoCloseButton(
                    "ErrorMessage.NetworkError",
                    "UI.Common.Retry",
                    this.OnButtonCollectClicked);
            }, 15f, null);

            // The loading circle is tied to the pending action returned by the send.
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", action);
        }

        /// <summary>
        /// True for the six daily and three-day leaderboard sources, the same set that
        /// GetLeaderboardName names.
        /// </summary>
        private bool IsLeaderboardRewards(UserPendingRewardData reward)
        {
            return reward.RewardSource == ClientRewardBase.RewardSource.LeaderboardThreeDaysCardsGot || reward.RewardSource == ClientRewardBase.RewardSource.LeaderboardThreeDaysWinFight ||
                   reward.RewardSource == ClientRewardBase.RewardSource.LeaderboardThreeDaysTotalComboCount ||
                   reward.RewardSource == ClientRewardBase.RewardSource.LeaderboardDailyCardsGot || reward.RewardSource == ClientRewardBase.RewardSource.LeaderboardDailyWinFight ||
                   reward.RewardSource == ClientRewardBase.RewardSource.LeaderboardDailyTotalComboCount;
        }
    }
}
