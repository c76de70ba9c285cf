/*
 * Shows three-day App42 leaderboards one type at a time, with next and previous buttons, a payout
 * countdown and a rewards button. GettingFocus and the buttons call SwitchToLeaderboard, which
 * clears the rows and wraps DoFetchLeaderboardData in a PendingAction. That coroutine requests the
 * top scores and then their users, and in parallel the player's own score. It waits until all
 * three answer, then builds one row per entry. Results and fetch times live in static dictionaries
 * keyed by type, so they outlive any one panel and limit refetching to once a minute per type.
 */
using Assets.App42;
using Assets.Scripts.Client.Common.App42Cloud;
using Assets.Scripts.Client.Common.User;
using Assets.SmartLocalization.Scripts.uGUI;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;
using Common.Assets.Scripts.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Client.Common.App42Cloud;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls.Leaderboard;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using static SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.Screens;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class SocialPanel : SubPanel
    {
        /// <summary>
        /// Static, so the selected leaderboard carries over to a new panel; it indexes
        /// LeaderboardTypes and the button handlers keep it in 0..Count-1 by modulo.
        /// </summary>
        private static int _currentLeaderboardIndex = 0;
        /// <summary>
        /// Per-type caches filled by the App42 callbacks and read back when a fetch is skipped;
        /// every panel instance shares them.
        /// </summary>
        private static readonly Dictionary<LeaderboardType, IList<Game.Score>> TopScores = new Dictionary<LeaderboardType, IList<Game.Score>>();
        private static readonly Dictionary<LeaderboardType, IList<com.shephertz.app42.paas.sdk.csharp.user.User>> Users = new Dictionary<LeaderboardType, IList<com.shephertz.app42.paas.sdk.csharp.user.User>>();
        private static readonly Dictionary<LeaderboardType, Game.Score> MyScore = new Dictionary<LeaderboardType, Game.Score>();
        /// <summary>
        /// Local time at which the last fetch for each type finished waiting, read by
        /// CanFetchLeaderboardData.
        /// </summary>
        private static readonly Dictionary<LeaderboardType, DateTime> LastFetchLeaderboardDataTimes = new Dictionary<LeaderboardType, DateTime>();

        /// <summary>
        /// Title localization keys; SwitchToLeaderboard uses the indexer, so every type listed in
        /// LeaderboardTypes needs an entry here.
        /// </summary>
        private static readonly Dictionary<LeaderboardType, string> LeaderboardNames = new Dictionary<LeaderboardType, string>
        {
            {LeaderboardType.ThreeDaysWinFight, "UI.Leaderboard.Victory"},
            {LeaderboardType.ThreeDaysCardsGot, "UI.Leaderboard.CollectedCards"},
            {LeaderboardType.ThreeDaysTotalComboCount, "UI.Leaderboard.TotalCombo"}
        };

        /// <summary>
        /// Order the buttons cycle through; it must not be empty, since the handlers take a modulo
        /// by its count and GettingFocus indexes into it.
        /// </summary>
        public List<LeaderboardType> LeaderboardTypes = new List<LeaderboardType>();
        public const int LeaderboardPayoutTimeHour = 0;
        public const int LeaderboardPayoutTimeMinute = 0;

        public GameObject LeaderboardParent;
        public Button ButtonNext;
        public Button ButtonPrevious;
        public LocalizedTmpText LeaderboardName;
        public Button ButtonRewards;
        public LocalizedTmpText LeaderboardCountDownText;
        public LocalizedTmpText LeaderboardValueTypeText;

        /// <summary>
        /// Handles of outstanding App42 requests, kept so OnDestroy can force them to quit.
        /// </summary>
        private App42CallbackItemBase _getTopScoresCallbackItem;
        private App42CallbackItemBase _getUsersCallbackItem;
        private App42CallbackItemBase _getMyScoreCallbackItem;
        /// <summary>
        /// Each flag is raised before its request and cleared by that request's success or failure
        /// callback; DoFetchLeaderboardData polls until all three are clear.
        /// </summary>
        private bool _fetchingTopScores;
        private bool _fetchingUserNames;
        private bool _fetchingMyScore;

        /// <summary>
        /// Seconds accumulated since the countdown text was last refreshed.
        /// </summary>
        private float _timeInterval;

        void Start()
        {
            ButtonNext.onClick.AddListener(OnButtonNextClicked);
            ButtonPrevious.onClick.AddListener(OnButtonPreviousClicked);

            ButtonRewards.onClick.AddListener(OnButtonRewardsClicked);
        }

        private void OnButtonNextClicked()
        {
            // Make sure the last fetch request is done because SwitchToLeaderboard won't return until ti's ready to perform another request.
            if (_fetchLeaderboardDataAction == null)
            {
                // Wraps forward: with three types, index 2 becomes 3 and then 0.
                _currentLeaderboardIndex++;
                _currentLeaderboardIndex %= LeaderboardTypes.Count;
                _fetchLeaderboardDataAction = SwitchToLeaderboard(LeaderboardTypes[_currentLeaderboardIndex]);
            }
        }

        private void OnButtonPreviousClicked()
        {
            // Make sure the last fetch request is done because SwitchToLeaderboard won't return until ti's ready to perform another request.
            if (_fetchLeaderboardDataAction == null)
            {
                // Adding Count - 1 instead of subtracting 1 keeps the value non-negative before
                // the modulo: with three types, index 0 becomes 2.
                _currentLeaderboardIndex += LeaderboardTypes.Count - 1;
                _currentLeaderboardIndex %= LeaderboardTypes.Count;
                _fetchLeaderboardDataAction = SwitchToLeaderboard(LeaderboardTypes[_currentLeaderboardIndex]);
            }
        }

        private void OnButtonRewardsClicked()
        {
            StartCoroutine(ScreenStack.Instance.PushScreenNew<LeaderboardRewardsScreen>("Screens/LeaderboardRewardsScreen/Screen"));
        }

        private const int MinTimeIntervalBetweenLeaderboardFetchesInMinute = 1;
        private bool CanFetchLeaderboardData(LeaderboardType leaderboardType)
        {
            // A type fetched under a minute ago is refused: fetched at 12:00:30, a request at
            // 12:01:10 is 40 seconds later and gets false. A type with no entry may always fetch.
            if (LastFetchLeaderboardDataTimes.ContainsKey(leaderboardType) &&
                DateTime.Now - LastFetchLeaderboardDataTimes[leaderboardType] < TimeSpan.FromMinutes(MinTimeIntervalBetweenLeaderboardFetchesInMinute))
            {
                return false;
            }
            return true; 
        }

        public override void GettingFocus()
        {
            // Make sure the last fetch request is done because SwitchToLeaderboard won't return until ti's ready to perform another request.
            if (_fetchLeaderboardDataAction == null)
            {
                _fetchLeaderboardDataAction = SwitchToLeaderboard(LeaderboardTypes[_currentLeaderboardIndex]);
            }
        }

        /// <summary>
        /// Action returned by the last SwitchToLeaderboard; the focus and button handlers start a
        /// new switch only while it is null, and OnDestroy stops it.
        /// </summary>
        private PendingAction _fetchLeaderboardDataAction;
        private PendingAction SwitchToLeaderboard(LeaderboardType leaderboardType)
        {
            LeaderboardName.TextKey = LeaderboardNames[leaderboardType];
            LeaderboardValueTypeText.TextKey = LeaderboardNames[leaderboardType];

            // Old rows are removed before the fetch starts, so nothing from the previous type
            // stays on screen while loading or after an early exit.
            LeaderboardParent.DestroyAllChildren();
            // The action runs DoFetchLeaderboardData with this type as its argument and calls
            // PopupPendingRewards when it completes.
            var fetchLeaderboardDataAction = PendingAction.CreateNewWithGenericArg<LeaderboardType>("Fetch leaderboard data", DoFetchLeaderboardData, action =>
            {
                PopupPendingRewards();
            }, leaderboardType);
            // The loading circle is handed the same action, tying its display to this fetch.
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", fetchLeaderboardDataAction);
            return fetchLeaderboardDataAction;
        }

        /// <summary>
        /// Failure path of the GetUsers request: clears the top-score and user-name flags so the
        /// wait loop can end, empties the cached top scores so no rows are built for this type, and
        /// reports the message with the App42 error code.
        /// </summary>
        private void OnException(Exception ex, LeaderboardType leaderboardType)
        {
            _fetchingTopScores = false;
            _fetchingUserNames = false;

            TopScores[leaderboardType] = new List<Game.Score>();

            var app42Exception = (App42Exception)ex;

            InGameDebugManager.Instance.ReportError(
                ex.Message + " Error code " + app42Exception.GetAppErrorCode(), ex.StackTrace);
        }

        /// <summary>
        /// Runs when the fetch action completes; the pending reward screen is pushed only while at
        /// least one unclaimed reward exists, and is tagged with the leaderboard source.
        /// </summary>
        private void PopupPendingRewards()
        {
            // Do no toast if there is no reward for claiming.
            if (ClientUserDataManager.Instance.UserData.UserPendingRewards.Count == 0)
            {
                return;
            }

            // Pop up the pending rewards screen if the current leaderboard contains the current user, and there are rewards for the user to claim.
            StartCoroutine(ScreenStack.Instance.PushScreenNew<PendingRewardScreen>("Screens/PendingRewardScreen/Screen", screen =>
            {
                screen.Setup();
                screen.RewardSource = GlobalCommon.SourceAndSinks.Source_Leaderboards;
            }));
        }

        public override void LostFocus()
        {
        }

        /// <summary>
        /// Refreshes the payout countdown about once a second; the counter is reset to zero rather
        /// than reduced by one, so leftover fractions of a second are dropped.
        /// </summary>
        private void Update()
        {
            _timeInterval += Time.deltaTime;

            if (_timeInterval >= 1)
            {
                _timeInterval = 0;

                DateTime leaderboardPayoutTime = GetNextLeaderboardPayoutTime();

                var countDownTime = leaderboardPayoutTime - DateTime.UtcNow;

                // Hours come from TotalHours, so they can exceed 24: 50 hours 5 minutes 3 seconds
                // reads "50:05:03".
                string countDownText = string.Format("{0}:{1:00}:{2:00}", (int)countDownTime.TotalHours,
                    countDownTime.Minutes, countDownTime.Seconds);

                LeaderboardCountDownText.Parameters = new object[] { countDownText };
                LeaderboardCountDownText.TextKey = "UI.MainScreen.SocialPanel.PayoutIn";
            }
        }

        /// <summary>
        /// Steps forward from the three-day leaderboard start time in 72-hour periods until it is
        /// no longer before the current UTC time, then passes that point through StartOfDay. A
        /// start 100 hours ago gives start+72h (28 hours ago), then start+144h, 44 hours ahead.
        /// </summary>
        private DateTime GetNextLeaderboardPayoutTime()
        {
            DateTime payoutTime = App42Common.ThreeDaysLeaderboardStartTime;

            DateTime timeUtc = DateTime.UtcNow;

            while (payoutTime < timeUtc)
            {
                payoutTime += new TimeSpan(72, 0, 0);
            }

            return payoutTime.StartOfDay();
        }

        private void OnDestroy()
        {
            // Stops outstanding requests so their callbacks do not write to this panel after it is
            // destroyed, and the fetch that waits for them, which would otherwise wait forever.
            if (_fetchLeaderboardDataAction != null)
            {
                _fetchLeaderboardDataAction.Stop();
                _fetchLeaderboardDataAction = null;
            }

            if (_getTopScoresCallbackItem != null)
            {
                _getTopScoresCallbackItem.ForceQuit();
                _getTopScoresCallbackItem = null;
            }

            if (_getUsersCallbackItem != null)
            {
                _getUsersCallbackItem.ForceQuit();
                _getUsersCallbackItem = null;
            }

            if (_getMyScoreCallbackItem != null)
            {
                _getMyScoreCallbackItem.ForceQuit();
                _getMyScoreCallbackItem = null;
            }
        }

        /// <summary>
        /// Compared below with App42 score and user names to pick out the current player.
        /// </summary>
        private static string GetUserName(int userId)
        {
            return App42Common.GetUserName(userId);
        }

        /// <summary>
        /// Body of the pending action. Without App42 authentication it ends at once, leaving the
        /// panel empty; otherwise it may fetch fresh data and then draws rows from the caches.
        /// </summary>
        private IEnumerator DoFetchLeaderboardData(LeaderboardType leaderboardType)
        {
            if (!App42ClientManager.Instance.UserAuthenticated)
            {
                yield break;
            }

            // Set a client side lock on refetching leaderboard score data for the specified leaderboard to avoid possible execcesive number of App42 backend requests.
            if (CanFetchLeaderboardData(leaderboardType))
            {
                // All three flags go up before any request starts, so a callback that answers at
                // once is never overwritten by a later raise.
                _fetchingTopScores = true;
                _fetchingUserNames = true;
                _fetchingMyScore = true;
                // Asks for the top ten scores; on success the user records are requested for
                // exactly the names in that list, so the user-name flag clears only after this
                // chained request answers.
                _getTopScoresCallbackItem = App42ClientManager.Instance.GetTopScores(leaderboardType, 10,
                    game =>
                    {
                        _fetchingTopScores = false;
                        TopScores[leaderboardType] = game.scoreList;

                        _getUsersCallbackItem = App42ClientManager.Instance.GetUsers(TopScores[leaderboardType].Select(s => s.GetUserName()).ToList(),
                                                                                    users =>
                        {
                            Users[leaderboardType] = users;
                            _fetchingUserNames = false;
                        }, ex => OnException(ex, leaderboardType));
                    }, ex =>
                    {
                        // GetUsers is never issued on this path, so its flag is cleared here as
                        // well, or the wait loop would never end.
                        _fetchingTopScores = false;
                        _fetchingUserNames = false;

                        TopScores[leaderboardType] = new List<Game.Score>();
                    });

                _getMyScoreCallbackItem = App42ClientManager.Instance.GetMyScoreAndRanking(leaderboardType, game =>
                    {
                        _fetchingMyScore = false;
                        // The first entry of the reply is kept as the player's own score and rank.
                        MyScore[leaderboardType] = game.scoreList.First();
                    }, ex =>
                    {
                        _fetchingMyScore = false;
                        // When getting my scores fails, it might be caused by hitting 404 after an app42 reconfiguration, i.e. the current ThreeDaysLeaderboard is different
                        // from the persisted one in MyScore, so do a reset first.
                        if (MyScore.ContainsKey(leaderboardType))
                        {
                            MyScore.Remove(leaderboardType);
                        }
                    });

                // Polls once per frame until every request has answered, by success or failure.
                while (_fetchingTopScores || _fetchingUserNames || _fetchingMyScore)
                {
                    yield return null;
                }

                // Stamped once all three have answered, so a failed fetch still blocks retries for
                // the interval, but one stopped with its panel leaves the next panel to fetch.
                LastFetchLeaderboardDataTimes[leaderboardType] = DateTime.Now;
            }

            // A fetch is skipped only after one has filled the caches for this type.
            bool meOnLeaderboard = TopScores.ContainsKey(leaderboardType) && TopScores[leaderboardType].Any(ts => ts.userName == GetUserName(ClientUserDataManager.Instance.UserData.UserId));

            // Optional top rankers
            for (int i = 0; i < TopScores[leaderboardType].Count; i++)
            {
                // Always up to Top 9 when the current user is not among them
                if (!meOnLeaderboard && i > 8)
                {
                    // With ten scores requested, a player outside the list gets rows one to nine
                    // here and a tenth row from MyScore below.
                    break;
                }

                var topScore = TopScores[leaderboardType][i];

                GameObject go = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/MainScreen/Controls/LeaderboardScorePanel", LeaderboardParent, Vector2.zero);
                var leaderboardPanel = go.GetComponent<LeaderboardScorePanel>();

                // Matches the score's user name to a fetched user record; player is null when none
                // matches.
                var player = Users[leaderboardType].FirstOrDefault(u => u.userName == topScore.GetUserName());

                var userIsMe = topScore.userName == GetUserName(ClientUserDataManager.Instance.UserData.UserId);

                // The rank shown is the list position plus one.
                leaderboardPanel.SetData(topScore, player, i + 1, userIsMe);
            }

            // Me
            if (!meOnLeaderboard && MyScore.ContainsKey(leaderboardType))
            {
                // Drawn only when the player is missing from the top list and an own score is
                // cached; a failed own-score request removes that entry, so no row appears.
                GameObject go = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/MainScreen/Controls/LeaderboardScorePanel", LeaderboardParent, Vector2.zero);
                var leaderboardPanel = go.GetComponent<LeaderboardScorePanel>();
                // Uses the local nickname and portrait with the rank the server returned.
                leaderboardPanel.SetData(MyScore[leaderboardType], ClientUserDataManager.Instance.UserData.PlayerNickname, ClientUserDataManager.Instance.UserData.PortraitId, MyScore[leaderboardType].rank, true);
            }
        }

        // Update the leaderboard entries of the current user.
        public void RefreshUserInfo()
        {
            // Updates the rows flagged as the player's with the current nickname and portrait.
            var leaderboardScorePanels = LeaderboardParent.GetComponentsInChildren<LeaderboardScorePanel>();
            foreach (var leaderboardScorePanel in leaderboardScorePanels)
            {
                if (leaderboardScorePanel.IsMe)
                {
                    leaderboardScorePanel.SetUserInfo(ClientUserDataManager.Instance.UserData.PlayerNickname, ClientUserDataManager.Instance.UserData.PortraitId);
                }
            }

            // Also rewrites the player's cached App42 user record in every type, so rows built
            // later from the cache match: the portrait id goes into the mobile field and the
            // nickname into the first name as Base64 of its UTF-8 bytes, so "Ann" becomes "QW5u".
            foreach (var userList in Users)
            {
                for (int i = 0; i < userList.Value.Count; i++)
                {
                    if (userList.Value[i].userName == GetUserName(ClientUserDataManager.Instance.UserData.UserId))
                    {
                        var profile = userList.Value[i].GetProfile();
                        // Set the mobile field to the portrait id value as a hack to avoid time consuming re-design on the server side.
                        profile.SetMobile(ClientUserDataManager.Instance.UserData.PortraitId.ToString());
                        string encoded = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ClientUserDataManager.Instance.UserData.PlayerNickname));
                        profile.SetFirstName(encoded);
                    }
                }
            }
        }
    }
}
