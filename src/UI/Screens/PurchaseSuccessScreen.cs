/*
 * Shows a purchase's rewards and applies them on Collect. Whoever pushes the screen fills Rewards
 * and the other fields, as WatchAdsConfirmScreen does in its push callback. Start reads Rewards
 * once, so rewards added after Start get no item on screen, although Collect still grants them.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    /// <summary>
    /// Shows what a purchase gave, one item per reward. Collect grants the rewards to the user data,
    /// takes the diamond balance from the server (a diamond purchase is paid there), calls
    /// RewardsCollected and closes; after a tutorial purchase it shows the back-to-inventory step.
    /// </summary>
    public class PurchaseSuccessScreen : EscapableScreen
    {
        public Button ButtonCollect;
        public GameObject RewardsAnchor;

        public List<ClientRewardBase> Rewards = new List<ClientRewardBase>();
        public GlobalCommon.SourceAndSinks RewardSource;
        public bool ShowTutorialBackToInventoryScreen;
        public bool RefreshOnlineShopPanelProductPanels = true;
        public Action RewardsCollected;

        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        private void Start()
        {
            foreach (var reward in Rewards)
            {
                // The prefab path comes from the reward's class name. For example, a
                // ClientRewardMythril loads Screens/PurchaseSuccessScreen/ClientRewardMythril,
                // whose DailyBonusItem is then set up with that reward.
                ResourceManager.InstantiateRectTransformPrefab(ResourceManager.ResourceGroups.Menu,
                    "Screens/PurchaseSuccessScreen/" + reward.GetType().Name, RewardsAnchor, Vector2.zero)
                    .GetComponent<DailyBonusItem>().Setup(reward);
            }
            ButtonCollect.onClick.AddListener(() =>
            {
                // The rewards are granted locally first. The server's answer later overwrites only
                // the diamond total.
                ClientUserDataManager.Instance.ObtainRewards(Rewards, RewardSource);
                var userData = ClientUserDataManager.Instance.UserData;
                // The answer is not awaited. RewardsCollected, the tutorial step and the close all
                // run straight away, and the diamond total and refresh event follow when the
                // answer arrives, after the screen is gone.
                HttpMessageManager.SendHttpMessage(new RefreshUserInventoryMessage(new RefreshUserInventoryMessage.RequestData {UserId = userData.UserId}),
                    response =>
                    {
                        userData.InventoryData.Diamond = response.Diamond;
                        ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
                    });
                RewardsCollected?.Invoke();
                if (ShowTutorialBackToInventoryScreen)
                {
                    TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialShop_BackToInventory);
                }
                ScreenStack.Instance.RemoveScreen(this);
            });
        }
    }
}
