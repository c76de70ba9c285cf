/*
 * Summary popup that lists the rewards just granted; it closes through its OK button, or through
 * escape once the fade-in is done.
 */
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using Scripts.Client.UI.BasicControls;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class DailyBonusYouGotScreen : SellaRo.Assets.Scripts.Client.UI.BasicControls.EscapableScreen
    {
        public GameObject RewardsAnchor;
        public Button ButtonOk;
        public DailyBonusYouGotScreen()
        {
        }
        protected override void OnAfterFadein()
        {
            // Escape is enabled only after the fade-in completes.
            CanEscape = true;
        }
        // Use this for initialization
        private void Start()
        {
            ButtonOk.onClick.AddListener(() =>
            {
                ScreenStack.Instance.RemoveScreen(this);
            });
        }

        public void Setup(List<ClientRewardBase> rewards)
        {
            for (var i = 0; i < rewards.Count; i++)
            {
                // The prefab is chosen by the reward's runtime class name, so each reward type
                // needs a matching prefab under Screens/DailyBonusScreen. The prefab is placed
                // under RewardsAnchor at the origin and filled in by its DailyBonusItem.
                var go = global::Scripts.Client.Common.ResourceManager.InstantiateRectTransformPrefab(
                    global::Scripts.Client.Common.ResourceManager.ResourceGroups.Menu,
                    $"Screens/DailyBonusScreen/{rewards[i].GetType().Name}",
                    RewardsAnchor,
                    Vector2.zero);
                go.GetComponent<DailyBonusItem>().Setup(rewards[i]);
            }
        }
    }
}
