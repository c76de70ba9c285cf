/*
 * Builds one level button for each level of the chosen area, enables those the player may enter,
 * and wires each one to StartLevel. Start shows the user's current campaign race, and the
 * switch-area and daily campaign screens call back into SwitchToArea. StartLevel spends stamina
 * and records the chosen level in GamePlayContext. With zero stamina it opens the no-stamina popup
 * with purchase shortcuts instead.
 */
using System.Collections.Generic;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>
    /// The campaign map tab. It shows the level buttons of one area; a level is open when the
    /// user's campaign has reached it.
    /// </summary>
    public class CampaignPanel : MainScreen.SubPanel
    {
        public enum StartUpPosition
        {
            Bottom
        }

        public ScrollRect MapScrollRect;
        public GameObject LevelButtonsParent;
        public Button ButtonSwitchArea;
        public Button ButtonDailyCampaign;

        public GlobalCommon.CampaignRace CurrentArea { get; private set; }

        private readonly List<GameObject> _levelButtons = new List<GameObject>();

        private void Start()
        {
            // The switch-area screen opens on the shown area if it is a regular one. A daily race
            // (DailyMonday or later) is replaced by the user's campaign race, so the screen never
            // opens on a daily area.
            ButtonSwitchArea.onClick.AddListener(() => StartCoroutine(ScreenStack.Instance.PushScreenNew<SwitchCampaignAreaScreen>(
                "Screens/SwitchCampaignAreaScreen/Screen", screen => screen.StarUpArea =
                    CurrentArea < GlobalCommon.CampaignRace.DailyMonday ? CurrentArea : ClientUserDataManager.Instance.UserData.Campaign.Race)));
            ButtonDailyCampaign.onClick.AddListener(OnDailyCampaignEntryClicked);
            SwitchToArea(ClientUserDataManager.Instance.UserData.Campaign.Race, StartUpPosition.Bottom);
        }

        public override void GettingFocus()
        {
        }

        public override void LostFocus()
        {
        }

        /// <summary>Replaces the level buttons with those of the area and scrolls the map to its bottom.</summary>
        public void SwitchToArea(GlobalCommon.CampaignRace area, StartUpPosition pos)
        {
            // Old buttons are destroyed before the list is cleared, so switching areas doesn't
            // stack a second set under LevelButtonsParent.
            foreach (var button in _levelButtons)
            {
                Destroy(button);
            }
            _levelButtons.Clear();
            CurrentArea = area;

            var campaign = ClientUserDataManager.Instance.UserData.Campaign;
            for (int order = 1; order <= GamePlayConfigManager.Instance.GetLevelCount(area); order++)
            {
                var levelButton = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/MainScreen/CampaignLevelItem", LevelButtonsParent, Vector2.zero);
                levelButton.name = "Level " + order;
                var anchor = levelButton.GetComponent<CampaignLevelAnchor>();
                anchor.Area = area;
                anchor.LevelOrder = order;
                var button = levelButton.GetComponent<Button>();
                // Daily races are always open, areas before the campaign race are fully open, and
                // the current race is open up to its LevelOrder; && binds tighter than ||. For
                // example, with the campaign at Area1 level 3, order 3 is open and order 4 is
                // locked.
                button.interactable = area >= GlobalCommon.CampaignRace.DailyMonday || area < campaign.Race || area == campaign.Race && order <= campaign.LevelOrder;
                // Reading anchor instead of the loop variable matters. A for loop's variable is
                // shared by all closures, so it would hold its final value when the button is
                // clicked.
                button.onClick.AddListener(() => StartLevel(anchor.Area, anchor.LevelOrder));
                _levelButtons.Add(levelButton.gameObject);
            }

            // A normalized position of 0 is the bottom of a vertical ScrollRect.
            MapScrollRect.verticalNormalizedPosition = 0;
        }

        /// <summary>Opens the daily campaign's info; its Enter shows the day's race on the map.</summary>
        public void OnDailyCampaignEntryClicked()
        {
            StartCoroutine(ScreenStack.Instance.PushScreenNew<DailyCampaignInfoScreen>("Screens/DailyCampaignInfoScreen/Screen",
                screen => screen.OnEnterClicked = () => SwitchToArea(ClientUserDataManager.Instance.UserData.DailyCampaign.Race, StartUpPosition.Bottom)));
        }

        /// <summary>
        /// A level's button: with no stamina left it opens the no-stamina popup; otherwise it spends
        /// one stamina and makes the level the current fight's.
        /// </summary>
        public void StartLevel(GlobalCommon.CampaignRace area, int levelOrder)
        {
            // Only exactly zero stamina blocks the start. The popup's callbacks go to the shop
            // panel's diamond exchange, its diamond pack tab, or a real-money purchase, and each
            // purchase is shown under a loading circle.
            if (ClientUserDataManager.Instance.UserData.CurrentStamina == 0)
            {
                StartCoroutine(ScreenStack.Instance.PushScreenNew<NoStaminaPopup>("Screens/NoStaminaPopup/Screen", popup =>
                {
                    popup.ExchangeSmallStaminaRefillClicked = () => LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle",
                        MainScreen.Instance.GetSubPanel<OnlineShopPanel>(MainScreen.SubPanelTypes.Shop).ExchangeDiamondForProduct(PurchaseCommon.ExchangeProductType.SmallStaminaRefill));
                    popup.GoToShopClicked = () => OpenShop(MainScreen.Instance.GetSubPanel<OnlineShopPanel>(MainScreen.SubPanelTypes.Shop).DiamondPackToggle);
                    popup.PurchaseDoubleStaminaClicked = product =>
                        LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", OnlineShopPanel.BuyRealMoneyProduct(product));
                }));
                return;
            }
            UserStaminaManager.Instance.DedecutStamina();
            GamePlayContext.CurrentFightRace = area;
            GamePlayContext.CurrentFightLevelOrder = levelOrder;
        }

        private static void OpenShop(Toggle tab)
        {
            // Turns on the given shop tab, then focuses the shop sub-panel by its enum index.
            tab.isOn = true;
            MainScreen.Instance.FocusOnSubPanel((int) MainScreen.SubPanelTypes.Shop);
        }
    }
}
