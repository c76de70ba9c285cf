/*
 * Shows scripted tutorial overlays and remembers which ones have been seen. A single persistent
 * TutorialManager loads the prefab whose name equals the TutorialType member and hands it the
 * delay. It then records that type as viewed in PlayerPrefs and waits on the module's Run before
 * clearing TheShowingTutorial. Each class in TutorialModules acts once the player finishes its
 * screen: it performs the UI action the tutorial pointed at and often requests the next type,
 * forming chains such as the three hero-card allocation steps.
 */
using System.Collections;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    /// <summary>
    /// Every tutorial contains a TutorialModule, but only one is displaying at a time.
    /// </summary>
    public class TutorialManager : MonoBehaviour
    {
        /// <summary>
        /// Member names double as prefab names in the Tutorials bundle and as PlayerPrefs keys, so
        /// renaming a member loses both its prefab and its viewed flag.
        /// </summary>
        public enum TutorialType
        {
            Tutorial_1_1,             // help the heroes get familiar with yucky gem & 五行相生
            TutorialGoToInventoryScreen,
            TutorialGoToCampaignScreen,
            TutorialStartCampaignFight,
            TutorialAllocateHeroCardStep1,
            TutorialAllocateHeroCardStep2,
            TutorialAllocateHeroCardStep3,
            Tutorial_1_2,       // help the heroes get familiar with yucky gem & 五行相克
            Tutorial_1_3,       // help the heroes get familiar with yucky gem & 火克金
            TutorialLongPressOnHeroCard,
            Tutorial_ForceToLevel_1_4,
            Tutorial_1_4,       // explain mechanic: supply(Cooldown) & active shard skills
            TutorialMythril,
            Tutorial_1_7_ElementShard,

            TutorialHeroLevelUp_GoToInventory,
            TutorialHeroLevelUp_ClickOnCard,
            TutorialHeroLevelUp_ClickLevelUpOnCard,
            TutorialHeroLevelUp_ClickLevelUpOnPopup,
            TutorialHeroLevelUp_ConfirmLevelUp,
            TutorialHeroLevelUp_ClosePopup,
            TutorialHeroLevelUp_BackToCampaignArea,
            TutorialHeroLevelUp_StartNextFight,

            TutorialAbilityLevelUp_ClickAbilityPanel,
            TutorialAbilityLevelUp_ConfirmLevelUp,

            TutorialHeroTierUp_ClickUpgradeTierButton,
            TutorialHeroTierUp_ConfirmTierUp,

            TutorialFormationUnlocked_GoToInventory,
            TutorialFormationUnlocked_TouchFormation2,
            TutorialFormationUnlocked_Formation2,
            TutorialFormationUnlocked_TouchFormation3,
            TutorialFormationUnlocked_Formation3,
            TutorialFormationUnlocked_UseGuide,

            TutorialShop_YouGotDiamonds,
            TutorialShop_GoToShop,
            TutorialShop_Introduction,
            TutorialShop_BuyHeroPack,
            TutorialShop_BackToInventory,

            TutorialDailyRift_Introduction,
            TutorialDailyRift_TapOnDailyRift,
            TutorialDailyRift_TapEnter,

            TutorialLeaderboard_GotoLeaderboard,
            TutorialLeaderboard_Introduction,
            TutorialLeaderboard_TapTrophyIcon,
            TutorialLeaderboard_LeaderboardRewards,
            TutorialLeaderboard_CloseRewardsPopup,
            TutorialLeaderboard_BackToCampaignMap,
            TutorialLeaderboard_StartNextFight,
        }

        public static TutorialManager Instance;

        public TutorialModule TheShowingTutorial { get; private set; }

        /// <summary>
        /// Keeps the first instance. Any later copy destroys its own object before touching
        /// Instance, and the kept object survives scene loads.
        /// </summary>
        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            TheShowingTutorial = null;

            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Wraps DoDisplayTutorial and its two arguments in a PendingAction with no completion
        /// callback. Nothing is loaded in this method itself.
        /// </summary>
        public PendingAction DisplayTutorial(TutorialType type, float delaySeconds = 0)
        {
            return PendingAction.CreateNewWithGenericArg(
                "Display tutorial",
                DoDisplayTutorial,
                null,
                type, delaySeconds);
        }

        private IEnumerator DoDisplayTutorial(TutorialType type, float delaySeconds)
        {
            // Loaded synchronously from the Tutorials bundle with no parent and with position and
            // rotation reset. The prefab must carry a TutorialModule component.
            var tutorialObj = ResourceManager.InstantiatePrefab("Tutorials", type.ToString(), null, false);
            TheShowingTutorial = tutorialObj.GetComponent<TutorialModule>();
            // Assigned after instantiation, so if the prefab is active, the module's Awake has
            // already run and saw the prefab's value. The requested delay is only reliable from
            // Start on.
            TheShowingTutorial.DelaySeconds = delaySeconds;

            // mark it has been viewed
            PlayerPrefs.SetInt(type.ToString(), 1);
            // Flushes the flag at once. Because it is written before the tutorial runs, a tutorial
            // counts as viewed even if the player leaves it unfinished.
            PlayerPrefs.Save();

            // Yields on the module's own coroutine, so this coroutine ends only when the module's
            // Run is done, and then the reference is dropped.
            yield return TheShowingTutorial.Run().Coroutine;
            TheShowingTutorial = null;
        }

        /// <summary>
        /// A type with no stored key reads as 0, so it counts as unseen.
        /// </summary>
        public bool TutorialViewed(TutorialType type)
        {
            return PlayerPrefs.GetInt(type.ToString(), 0) != 0;
        }

        // in debug
        public void ResetTutorialViewedHistory()
        {
            // Writes 0 for every member instead of deleting the keys; TutorialViewed treats 0 the
            // same as a key that was never set.
            foreach (var type in System.Enum.GetValues(typeof(TutorialType)))
            {
                PlayerPrefs.SetInt(type.ToString(), 0);
            }
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Base for each tutorial prefab's script. TutorialManager fills in DelaySeconds rather than
    /// the Inspector, and Run's PendingAction must expose a Coroutine that the manager yields on.
    /// </summary>
    public abstract class TutorialModule : MonoBehaviour
    {
        [HideInInspector]
        public float DelaySeconds = 0f;

        public abstract PendingAction Run();
    }

    namespace TutorialModules
    {
        public class TutorialAbilityLevelUpClickAbilityPanel : TutorialOneScreen
        {
            /// <summary>
            /// Taps the ability panel for the player by invoking its button's onClick on the
            /// HeroDetailsPopup fetched from the ScreenStack. It then requests the confirm step
            /// with a 0.5 s delay.
            /// </summary>
            protected override void OnUserFinished()
            {
                base.OnUserFinished();

                var heroDetailsPopup = global::Scripts.Client.UI.BasicControls.ScreenStack.Instance.GetScreen<global::Assets.Scripts.Client.UI.Screens.HeroDetailsPopup>();
                var ability = heroDetailsPopup.AbilityPanelParent.GetComponentInChildren<UI.Common.HeroAbilityPanel>();
                ability.EntirePanelButton.onClick.Invoke();
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialAbilityLevelUp_ConfirmLevelUp, 0.5f);
            }
        }

        public class TutorialAbilityLevelUpConfirmLevelUp : TutorialOneScreen
        {
            [SerializeField]
            private CanvasGroup _parent;
            /// <summary>
            /// Keeps the overlay invisible for 0.5 s after Start. Display is called by name through
            /// Invoke, so renaming that method silently stops the reveal.
            /// </summary>
            protected override void Start()
            {
                base.Start();

                _parent.alpha = 0f;
                Invoke("Display", 0.5f);
            }

            private void Display()
            {
                _parent.alpha = 1f;
            }

            protected override void OnUserFinished()
            {
                base.OnUserFinished();
            }
        }

        public class TutorialActionProgressQueue : TutorialOneScreen
        {
            /// <summary>
            /// Once the player dismisses this screen, starts the hint animation on the current
            /// game-play context's gem board.
            /// </summary>
            protected override void OnUserFinished()
            {
                base.OnUserFinished();

                var gemBoard = global::Scripts.Client.GamePlay.GamePlayContext.Instance.GemBoard;

                gemBoard.CreateGemBoardHintAnimation();
            }
        }

        public class TutorialAllocateHeroCardStep1 : TutorialOneScreen
        {
            /// <summary>
            /// First of three chained steps on sub-panel 1. It clicks the hero in inventory slot 1,
            /// then requests step 2 with no delay.
            /// </summary>
            protected override void OnUserFinished()
            {
                base.OnUserFinished();

                var formationPanel = UI.Screens.MainScreen.Instance.GetSubPanel<UI.Controls.CardSelectionPanel>(1);
                formationPanel.InventoryPanel.Slots[1].ItemHero.OnClicked();

                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialAllocateHeroCardStep2, 0);
            }
        }

        class TutorialAllocateHeroCardStep2 : TutorialOneScreen
        {
            /// <summary>
            /// Presses the equip button on the same inventory hero, then requests step 3.
            /// </summary>
            protected override void OnUserFinished()
            {
                base.OnUserFinished();

                var formationPanel = UI.Screens.MainScreen.Instance.GetSubPanel<UI.Controls.CardSelectionPanel>(1);
                formationPanel.InventoryPanel.Slots[1].ItemHero.OnButtonEquipClicked();

                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialAllocateHeroCardStep3, 0);
            }
        }

        class TutorialAllocateHeroCardStep3 : TutorialOneScreen
        {
            /// <summary>
            /// Ends the chain by clicking entry 1 of Set1FrontRow; no further tutorial is
            /// requested.
            /// </summary>
            protected override void OnUserFinished()
            {
                base.OnUserFinished();

                var formationPanel = UI.Screens.MainScreen.Instance.GetSubPanel<UI.Controls.CardSelectionPanel>(1);
                formationPanel.Set1FrontRow[1].OnEquipHeroCardClicked();
            }
        }

        public class TutorialDailyRiftIntroduction : TutorialOneScreen
        {
            /// <summary>
            /// Only moves straight on to the tap-on-rift step; the rift itself is not opened here.
            /// </summary>
            protected override void OnUserFinished()
            {
                base.OnUserFinished();

                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialDailyRift_TapOnDailyRift, 0f);
            }
        }

        public class TutorialDailyRiftTapEnter : TutorialOneScreen
        {
            /// <summary>
            /// Presses Enter on the daily campaign info screen for the player and requests no
            /// further tutorial.
            /// </summary>
            protected override void OnUserFinished()
            {
                base.OnUserFinished();

                var dailyCampaignInfoScreen = global::Scripts.Client.UI.BasicControls.ScreenStack.Instance.GetScreen<UI.Screens.DailyCampaignInfoScreen>();
                dailyCampaignInfoScreen.ButtonEnter.onClick.Invoke();
            }
        }
    }
}
