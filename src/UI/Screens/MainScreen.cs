/*
 * Runs the main menu: it shows gold, diamond and stamina counts, switches between sub-panels held
 * in a horizontal scroll view, and after a won campaign fight plays the after-battle dialogue and
 * then the follow-up tutorial or pop-up for that level. Navigation toggles and scroll-view events
 * feed each other. A toggle asks the scroll view to move, the scroll view's start and finish
 * events update focus and _currentPanel, and the finish event turns the matching toggle on.
 * Displayed counts are refreshed from ClientUserDataManager events and, for stamina, once a second
 * in Update. The static Instance is set from Start until OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.Common;
using GamePlayConfigManager = SellaRo.Assets.Scripts.Client.Common.GamePlayConfigManager;
using Assets.Scripts.Client.UI.BasicControls;
using Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay;
using PendingActions = SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using SellaRo.Assets.Scripts.Common.User;
using Common.Assets.Scripts.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MarketPlaceCommon = SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace.MarketPlaceCommon;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public partial class MainScreen : ScreenLogic
    {
        /// <summary>
        /// Read only once, at the end of Start, and handed to the scroll view as its start-up item,
        /// so it must be set before this screen's Start runs for the screen to open on another
        /// panel.
        /// </summary>
        public static int StartupPanelIndex = 0;

        public TMP_Text GoldCount;
        public TMP_Text DiamondCount;
        public TMP_Text StaminaCount;
        public HorizontalScatteredScrollView HorizontalScrollView;
        public Button ButtonSettings;
        public Button ButtonMaterials;
        public Button ButtonGetMoreStamina;
        public Button ButtonGetMoreGold;
        public Button ButtonGetMoreDiamond;
        public string SwitchBetweenSubPanelsSfx;
        public GameObject LeaderboardNoticeIcon;
        public GameObject HeroCardNoticeIcon;
        /// <summary>
        /// Shows the number from GetNewCardOperationsCount, the count of owned heroes with
        /// something to act on, next to HeroCardNoticeIcon.
        /// </summary>
        public TMP_Text HeroCardNoticeNumber;

        /// <summary>
        /// Index of the panel the scroll view is moving to or showing. It is updated when a move
        /// starts, not when it ends, and NavigateToPanel and FocusOnSubPanel compare against it to
        /// skip redundant moves.
        /// </summary>
        private int _currentPanel;
        /// <summary>
        /// Seconds accumulated by Update toward the next one-second stamina refresh.
        /// </summary>
        private float _timeInterval;
        private bool _extraInfoBarDisplayed;

        /// <summary>
        /// The same index is used into SubPanels, NavigationButtons and the scroll view's items, so
        /// the three must stay in the same order.
        /// </summary>
        public List<SubPanel> SubPanels = new List<SubPanel>();
        public List<Toggle> NavigationButtons = new List<Toggle>();

        public static MainScreen Instance;

        #region Built-in funcs

        private void Start()
        {
            Instance = this;
            SetInventoryData(ClientUserDataManager.Instance.UserData.InventoryData);
            SetStaminaData(ClientUserDataManager.Instance.UserData);
            ClientUserDataManager.Instance.UserInventoryDataRefreshed += OnUserInventoryDataRefreshed;
            ClientUserDataManager.Instance.UserHeroDataRefreshed += OnUserHeroDataRefreshed;

            // Each of the five toggles reacts only when turned on, and its panel index is
            // hard-coded, so Start expects at least five entries in NavigationButtons. Turning a
            // toggle off starts no navigation.
            NavigationButtons[0].onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    NavigateToPanel(0);
                }
            });

            NavigationButtons[1].onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    NavigateToPanel(1);
                }
            });

            NavigationButtons[2].onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    NavigateToPanel(2);
                }
            });

            NavigationButtons[3].onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    NavigateToPanel(3);
                }
            });

            NavigationButtons[4].onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    NavigateToPanel(4);
                }
            });

            ButtonSettings.onClick.AddListener(OpenSettingsScreen);
            ButtonMaterials.onClick.AddListener(OpenMaterialsScreen);
            // Each shortcut first selects the right shop tab and then scrolls to the shop. Stamina
            // and Gold both open the resources tab, and Diamond opens the diamond pack tab.
            ButtonGetMoreStamina.onClick.AddListener(() => { GetSubPanel<OnlineShopPanel>(SubPanelTypes.Shop).ResourcesToggle.isOn = true; NavigateToPanel((int)SubPanelTypes.Shop); });
            ButtonGetMoreGold.onClick.AddListener(() => { GetSubPanel<OnlineShopPanel>(SubPanelTypes.Shop).ResourcesToggle.isOn = true; NavigateToPanel((int)SubPanelTypes.Shop); });
            ButtonGetMoreDiamond.onClick.AddListener(() => { GetSubPanel<OnlineShopPanel>(SubPanelTypes.Shop).DiamondPackToggle.isOn = true; NavigateToPanel((int)SubPanelTypes.Shop); });

            HorizontalScrollView.StartMovingToItem += OnStartMovingToItem;
            HorizontalScrollView.FinishMovingToItem += OnFinishMovingToItem;

            // Notice icons are set here for the first display. After that they change only through
            // the refresh handlers below.
            LeaderboardNoticeIcon.SetActive(ClientUserDataManager.Instance.UserData.UserPendingRewards.Count > 0);
            int newCardOperationsCount = GetNewCardOperationsCount();
            HeroCardNoticeIcon.SetActive(newCardOperationsCount > 0);

            HeroCardNoticeNumber.text = newCardOperationsCount.ToString();

            HorizontalScrollView.StartUpIndex = StartupPanelIndex;
        }

        protected override void OnAfterFadein()
        {
            // The dialogue check is queued as a pending action instead of run directly, and
            // DoBeginDialogue also waits until any level transition has ended.
            PendingActions.PendingAction.CreateNew("Begin dialogue", DoBeginDialogue);
        }

        private IEnumerator DoBeginDialogue()
        {
            // Polls once per frame while a transition is running.
            while (PendingActions.LevelTransition.InTransition)
            {
                yield return null;
            }

            if (GamePlayContext.WonPreviousFight && GamePlayContext.CampaignProgressChangedAfterPreviousFight)
            {
                UserCampaignData campaign = ClientUserDataManager.Instance.UserData.Campaign;
                GlobalCommon.CampaignRace nextRace;
                int nextOrder;
                // Computes the level that follows the one just fought as nextRace and nextOrder.
                // Comparing it with the saved campaign position tells whether this win advanced
                // the campaign. If ProceedToNextLevel maps Area1 level 3 to level 4 and the saved
                // position is Area1 level 4, the dialogue plays; replaying level 1 in that state
                // plays nothing.
                GamePlayConfigManager.Instance.ProceedToNextLevel(GamePlayContext.CurrentFightRace, GamePlayContext.CurrentFightLevelOrder, out nextRace, out nextOrder);

                if (campaign.Race == nextRace && campaign.LevelOrder == nextOrder)
                {
                    // this means the current fight is about the level that was the user's current level
                    // so, now display the dialog related to the current fight

                    DialogueManager.Instance.DialogueFinishedHandler += OnDialogueFinished;
                    // OnDialogueFinished was subscribed just above, so the follow-up runs when
                    // this dialogue ends. The dialogue name is built from the fought race, the
                    // level order and the after-battle type.
                    DialogueManager.Instance.BeginDialogue(
                        DialogueManager.GetDialogueName(
                            GamePlayContext.CurrentFightRace,
                            GamePlayContext.CurrentFightLevelOrder,
                            DialogueManager.DialogueType.AfterBattle
                        )
                    );
                }
            }
        }

        private void OnDialogueFinished()
        {
            // Unsubscribes first, so the handler runs once for each dialogue started from
            // DoBeginDialogue.
            DialogueManager.Instance.DialogueFinishedHandler -= OnDialogueFinished;

            // Chooses the follow-up by the race and level order of the fight just won, and levels
            // not listed get nothing. The Area1 tutorials are shown with no delay, and only if
            // TutorialViewed reports them unseen.
            if (GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Area1)
            {
                if (GamePlayContext.CurrentFightLevelOrder == 1)
                {
                    if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialGoToInventoryScreen))
                    {
                        TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialGoToInventoryScreen, 0.0f);
                    }
                }
                else if (GamePlayContext.CurrentFightLevelOrder == 2)
                {
                    if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialHeroLevelUp_GoToInventory))
                    {
                        TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroLevelUp_GoToInventory, 0.0f);
                    }
                }
                else if (GamePlayContext.CurrentFightLevelOrder == 3)
                {
                    if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.Tutorial_ForceToLevel_1_4))
                    {
                        TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.Tutorial_ForceToLevel_1_4, 0f);
                    }
                }
                else if (GamePlayContext.CurrentFightLevelOrder == 4)
                {
                    if (!ClientUserDataManager.Instance.UserData.RatedUs)
                    {
                        // The rate pop-up is skipped once the user data records RatedUs.
                        ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<RateAppPopup>("Screens/RateAppPopup/Screen"));
                    }
                }
                else if (GamePlayContext.CurrentFightLevelOrder == 5)
                {
                    if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialShop_YouGotDiamonds))
                    {
                        TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialShop_YouGotDiamonds, 0.0f);
                    }
                }
                else if (GamePlayContext.CurrentFightLevelOrder == 6)
                {
                    if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialFormationUnlocked_GoToInventory))
                    {
                        TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialFormationUnlocked_GoToInventory, 0.0f);
                    }
                }
                else if (GamePlayContext.CurrentFightLevelOrder == 7)
                {
                    if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialLeaderboard_GotoLeaderboard))
                    {
                        TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialLeaderboard_GotoLeaderboard, 0.0f);
                    }
                }
                else if (GamePlayContext.CurrentFightLevelOrder == 11)
                {
                    TimeSpan remainingTime;
                    // The bundle offer appears only if the offer window has not expired, a product
                    // whose id contains the bundle marker is in OnlineShopPanel.Products, and no
                    // owned hero has the robot occupation name.
                    bool expired = NewPlayerBundleEntry.OfferExpired(out remainingTime);
                    var newPlayerBundleProduct = OnlineShopPanel.Products.FirstOrDefault(p => p.definition.id.Contains("newplayerbundle"));
                    var robotFound = ClientUserDataManager.Instance.UserData.InventoryHeroes.Any(ih => ih.OccupationName == "Player Hero HW2GO Robot");
                    if (!expired && newPlayerBundleProduct != null && !robotFound)
                    {
                        ScreenStack.Instance.StartCoroutine(
                            ScreenStack.Instance.PushScreenNew<NewPlayerBundlePurchaseScreen>(
                                "Screens/NewPlayerBundlePurchaseScreen/Screen",
                                screen =>
                                {
                                    screen.Setup(new InGamePurchase.ProductNewPlayerBundle(newPlayerBundleProduct));
                                    // The bundle screen only reports the click. The purchase goes
                                    // through OnlineShopPanel.BuyRealMoneyProduct, and the loading
                                    // circle is tied to the pending action it returns.
                                    screen.BuyProductClicked = (product) =>
                                    {
                                        PendingActions.PendingAction pendingAction = OnlineShopPanel.BuyRealMoneyProduct(((InGamePurchase.ProductNewPlayerBundle)product).Product);
                                        LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
                                    };
                                },
                                ScreenFade.FadeinTypes.ClassicPopup, true, false, false, null));
                    }
                }
            }
            else if (GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Area2)
            {
                if (GamePlayContext.CurrentFightLevelOrder == 20)
                {
                    TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialDailyRift_Introduction, 0.0f);
                }
            }
            else if (GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Area3)
            {
                if (GamePlayContext.CurrentFightLevelOrder == 20)
                {
                    if (!ClientUserDataManager.Instance.UserData.RatedUs)
                    {
                        ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<RateAppPopup>("Screens/RateAppPopup/Screen"));
                    }
                }
            }
            else if (GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Area4)
            {
                if (GamePlayContext.CurrentFightLevelOrder == 20)
                {
                    // Reached only through OnDialogueFinished, so this pop-up appears only after a
                    // campaign-advancing win at Area4 level 20.
                    ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<AllLevelsFinishedPopup>("Screens/AllLevelsFinishedPopup/Screen"));
                }
            }
        }

        private void OpenSettingsScreen()
        {
            StartCoroutine(ScreenStack.Instance.PushScreenNew<SettingsScreen>("Screens/SettingsScreen/Screen"));
        }

        private void OpenMaterialsScreen()
        {
            StartCoroutine(ScreenStack.Instance.PushScreenNew<MaterialsScreen>("Screens/MaterialsScreen/Screen"));
        }

        /// <summary>
        /// Runs when the scroll view starts moving. It plays the switch sound on every move and
        /// gives focus to the target panel at once, before the move ends. _currentPanel is updated
        /// here, so a toggle event raised during the move does not start the same move again.
        /// </summary>
        private void OnStartMovingToItem(int fromIndex, int toIndex)
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, SwitchBetweenSubPanelsSfx);

            if (_currentPanel != toIndex)
            {
                // GettingFocus runs while InFocus is still false, and InFocus turns true right
                // after it.
                SubPanels[toIndex].GettingFocus();
                SubPanels[toIndex].InFocus = true;
            }

            _currentPanel = toIndex;
        }

        /// <summary>
        /// Runs when the move ends, and the old panel loses focus only now, so both panels are
        /// focused during the animation. Turning the target toggle on re-enters NavigateToPanel
        /// through its listener, which does nothing because _currentPanel already equals the
        /// target.
        /// </summary>
        private void OnFinishMovingToItem(int fromItemIndex, int toItemIndex)
        {
            if (fromItemIndex != toItemIndex)
            {
                // InFocus is cleared before LostFocus is called, the reverse of the order used
                // when a panel gains focus.
                SubPanels[fromItemIndex].InFocus = false;
                SubPanels[fromItemIndex].LostFocus();
                NavigationButtons[toItemIndex].isOn = true;
            }
        }

        /// <summary>
        /// Goes through the toggle, so the scroll view and focus update along the same path as a
        /// tap on the navigation bar.
        /// </summary>
        public void FocusOnSubPanel(int index)
        {
            if (_currentPanel != index)
            {
                NavigationButtons[index].isOn = true;
            }
        }

        #endregion

        /// <summary>
        /// The as cast returns null when the panel at index is not a T, and an index outside
        /// SubPanels throws.
        /// </summary>
        public T GetSubPanel<T>(int index) where T : SubPanel
        {
            return SubPanels[index] as T;
        }

        public void SetInventoryData(UserInventoryData data)
        {
            GoldCount.text = data.Gold.ToString();
            DiamondCount.text = data.Diamond.ToString();
        }

        /// <summary>
        /// With zero stamina the label shows the refill countdown as minutes:seconds, so 4 min 7 s
        /// shows as 04:07 and hours are not shown. Otherwise it shows current over maximum, for
        /// example 3/60 if GlobalCommon.GetUserMaxStamina returned 60 for the double-stamina flag.
        /// </summary>
        private void SetStaminaData(UserData userData)
        {
            if (userData.CurrentStamina == 0)
            {
                StaminaCount.text = $"{userData.StaminaRefillCountDown.Minutes:D2}:{userData.StaminaRefillCountDown.Seconds:D2}";
            }
            else
            {
                bool doubleStamina = ClientUserDataManager.Instance.UserData.DoubleStamina;
                StaminaCount.text = $"{userData.CurrentStamina.ToString()}/{GlobalCommon.GetUserMaxStamina(doubleStamina)}";
            }
        }

        /// <summary>
        /// Besides the gold and diamond counts, this handler also re-evaluates the leaderboard
        /// notice from the pending rewards.
        /// </summary>
        private void OnUserInventoryDataRefreshed()
        {
            SetInventoryData(ClientUserDataManager.Instance.UserData.InventoryData);
            LeaderboardNoticeIcon.SetActive(ClientUserDataManager.Instance.UserData.UserPendingRewards.Count > 0);
        }

        /// <summary>
        /// Recounts the heroes with pending card operations and updates the notice icon and number
        /// together.
        /// </summary>
        public void OnUserHeroDataRefreshed()
        {
            int newCardOperationsCount = GetNewCardOperationsCount();
            HeroCardNoticeIcon.SetActive(newCardOperationsCount > 0);
            HeroCardNoticeNumber.text = newCardOperationsCount.ToString();
        }

        /// <summary>
        /// Moves only when the target differs from _currentPanel. This guard also keeps the toggle
        /// change made in OnFinishMovingToItem from starting a second move.
        /// </summary>
        private void NavigateToPanel(int index)
        {
            if (_currentPanel != index)
            {
                HorizontalScrollView.MoveToItem(index);
            }
        }

        /// <summary>
        /// Clears the static Instance and detaches from the two user-data events and the scroll
        /// view's start event subscribed in Start.
        /// </summary>
        private void OnDestroy()
        {
            Instance = null;
            ClientUserDataManager.Instance.UserInventoryDataRefreshed -= OnUserInventoryDataRefreshed;
            ClientUserDataManager.Instance.UserHeroDataRefreshed -= OnUserHeroDataRefreshed;
            HorizontalScrollView.StartMovingToItem -= OnStartMovingToItem;
        }

        /// <summary>
        /// Adds up frame time and refreshes the stamina label once the total reaches one second.
        /// The counter is reset to zero, so any time past one second is dropped.
        /// </summary>
        private void Update()
        {
            _timeInterval += Time.deltaTime;

            if (_timeInterval >= 1f)
            {
                _timeInterval = 0f;
                SetStaminaData(ClientUserDataManager.Instance.UserData);
            }
        }

        /// <summary>
        /// Counts owned heroes with at least one pending action. That means a new card, enough
        /// experience for a level above the stored HeroLevel, a tier-up, or an ability slot that
        /// HeroAbilityPanel.CanUpgrade accepts. A tier-up never applies to Brass or Legendary and
        /// needs HeroLevel at or above the HeroTierUpLevelMap entry for the hero's tier. Each hero
        /// adds at most one, however many of these hold.
        /// </summary>
        private static int GetNewCardOperationsCount()
        {
            int newCardOperationsCount = 0;
            foreach (var userHeroData in ClientUserDataManager.Instance.UserData.InventoryHeroes)
            {
                bool isNew = ClientUserDataManager.Instance.IsHeroCardNew(userHeroData.OccupationName);
                bool canLevelUp = UserHeroExperienceManager.Instance.GetLevel(userHeroData.Experience) > userHeroData.HeroLevel;
                bool canTierUp = userHeroData.Tier != HeroTier.Brass &&
                                 userHeroData.Tier != HeroTier.Legendary &&
                                 userHeroData.HeroLevel >= HeroConstants.HeroTierUpLevelMap[userHeroData.Tier];
                bool canUpgradeAbility = false;
                var hero = HeroFactory.Instance.GetHeroOccupation(userHeroData.OccupationName);
                // Stops at the first slot that can be upgraded, since one is enough to count the
                // hero.
                for (int i = 0; i < hero.AbilitySlots.Count; i++)
                {
                    if (HeroAbilityPanel.CanUpgrade(userHeroData, i))
                    {
                        canUpgradeAbility = true;
                        break;
                    }
                }

                if (canLevelUp || canTierUp || canUpgradeAbility || isNew)
                {
                    newCardOperationsCount++;
                }
            }
            return newCardOperationsCount;
        }

        /// <summary>
        /// Base type for each entry in SubPanels. MainScreen sets InFocus and calls GettingFocus
        /// and LostFocus as the scroll view moves.
        /// </summary>
        public abstract class SubPanel : MonoBehaviour
        {
            public bool InFocus;

            public abstract void GettingFocus();
            public abstract void LostFocus();
        }
    }
}
