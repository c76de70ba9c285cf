using System;
using System.Collections.Generic;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using Scripts.Client.UI.BasicControls;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    /// <summary>
    /// Shows what a purchase gave. Collect grants the rewards to the user data, calls
    /// RewardsCollected and closes; after a tutorial purchase it shows the back-to-inventory step.
    /// </summary>
    public class PurchaseSuccessScreen : EscapableScreen
    {
        public Button ButtonCollect;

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
            ButtonCollect.onClick.AddListener(() =>
            {
                ClientUserDataManager.Instance.ObtainRewards(Rewards, RewardSource);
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
