/*
 * Presents the login-streak calendar and hands out the day's pending rewards. Setup must run
 * before Start, because Start reads the rewards and panels that Setup fills in. While rewards are
 * pending, the close button stays disabled until today's tick animation, started after fade-in,
 * finishes. That completion then pushes the reward summary screen on top. Closing, by button or by
 * escape, grants every pending reward to the user data and raises one inventory refresh before the
 * screen is removed.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.DailyBonus;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    /// <summary>
    /// Shows one panel per day of the login-streak table, ticks today's panel, and grants the
    /// pending rewards when closed.
    /// </summary>
    public class DailyBonusScreen : SellaRo.Assets.Scripts.Client.UI.BasicControls.EscapableScreen
    {
        private const int RewardPanelCountInOneScreen = 6;
        public Button ButtonClose;
        public GameObject PanelsParent;
        public GameObject DailyBonusPanelPrefab;
        private int _consequtiveLoginDayCount;
        private List<ClientRewardBase> _rewards = new List<ClientRewardBase>();
        /// <summary>
        /// Zero-based index of the panel for day _consequtiveLoginDayCount; it keeps its default 0
        /// if that count is not between 1 and the table size.
        /// </summary>
        private int _latestPanelIndex;
        private List<DailyBonusPanel> _panels = new List<DailyBonusPanel>();

        public DailyBonusScreen()
        {
        }

        // Use this for initialization
        private void Start()
        {
            // Pending rewards lock the close button until OnShowTickFinished unlocks it once the
            // tick animation ends.
            ButtonClose.onClick.AddListener(OnButtonCloseClicked); if (_rewards.Count > 0)
            {
                ButtonClose.interactable = false;
            }
            else
            {
                ButtonClose.interactable = true;
                // Nothing is left to claim, so today's tick is shown at once by tinting it white,
                // with no animation.
                _panels[_latestPanelIndex].Tick.color = Color.white;
            }
        }

        protected override void OnAfterFadein()
        {
            base.OnAfterFadein();
            if (_rewards.Count > 0)
                _panels[_latestPanelIndex].ShowTick(OnShowTickFinished);
            CanEscape = true;
        }

        private void OnButtonCloseClicked()
        {
            // Each reward is applied to the user data, then a single refresh event is raised after
            // the loop rather than one per reward.
            if (_rewards.Any())
            {
                foreach (var reward in _rewards)
                    reward.Reward(global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData,
                        GlobalCommon.SourceAndSinks.Source_DailyRewards);
                global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
            }
            ScreenStack.Instance.RemoveScreen(this);
        }

        public override void Escape()
        {
            OnButtonCloseClicked();
        }

        public void Setup(int consequtiveLoginDayCount, List<ClientRewardBase> rewards)
        {
            _consequtiveLoginDayCount = consequtiveLoginDayCount;
            _rewards = rewards;
            for (var day = 1; day <= DailyBonusTable.Count; day++)
            {
                var go = Instantiate(DailyBonusPanelPrefab, PanelsParent.transform);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                var panel = go.GetComponent<DailyBonusPanel>();
                // Days up to the streak count are marked as reached; for a streak of 3 on a 7-day
                // table, panels 1 to 3 are marked and _latestPanelIndex becomes 2.
                panel.Setup(day, day <= _consequtiveLoginDayCount);
                _panels.Add(panel);
                if (day == _consequtiveLoginDayCount)
                    _latestPanelIndex = day - 1;
            }
        }

        private void OnShowTickFinished()
        {
            ButtonClose.interactable = true;
            StartCoroutine(ScreenStack.Instance.PushScreenNew<DailyBonusYouGotScreen>("Screens/DailyBonusYouGotScreen/Screen", screen =>
            {
                screen.Setup(_rewards);
            }, ScreenFade.FadeinTypes.ClassicPopup, true, true, false));
        }
    }
}
