/*
 * Runs the in-game HUD screen. Start publishes the instance through Instance, wires the gem-slot,
 * environment and exit buttons, and subscribes to GamePlayContext events. Gameplay then drives the
 * HUD: target selection and invalid melee clicks play notifications, formation buffs fill the two
 * formation labels, local combo progress moves the combo bar, and the first turn of a battle or
 * wave shows the wave notification. Leaving goes through OnExitClicked, which pushes a
 * QuitConfirmPopup with two callbacks. One tears down the turn and network session and loads the
 * title scene. The other clears QuitConfirmPopupShown so Escape can open the popup again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.Events;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.Network;
using SellaRo.Assets.Scripts.Client.UI;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.Messages;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using Scripts.Client.Common;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Client.GamePlay;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Scripts.Client.UI.BasicControls;
using static Common.Assets.Scripts.Common.GlobalCommon;
using Assets.Scripts.Client.UI.Screens.InGameHUD;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs;
using GamePlayConfigManager = SellaRo.Assets.Scripts.Client.Common.GamePlayConfigManager;
using Assets.SmartLocalization.Scripts.uGUI;

namespace Scripts.Client.UI.Screens
{
    [ScreenLogic.AssetBundle("InGameHUD")]
    public class InGameHUD : EscapableScreen
    {
        public Button ButtonHideGemSlots;
        public Button ButtonHideEnv;
        /// <summary>
        /// Looked up once by name in Start and toggled by the hide-environment button.
        /// GameObject.Find returns null when no active object has that name.
        /// </summary>
        private GameObject _environmentObj;

        /// <summary>
        /// Assigned in Start and reset to null in OnDestroy, so it is null before the HUD's Start
        /// runs and after the HUD is destroyed.
        /// </summary>
        public static InGameHUD Instance { get; private set; }

        public const int UnitsCountInActionProgressQueue = 5;

        /// <summary>
        /// Both flags start true and are flipped after each click of their button, so each records
        /// the state the next click acts on.
        /// </summary>
        private bool _gemSlotsVisible = true;
        private bool _envVisible = true;

        public Button ButtonExit;

        public Text MyBattleFormationLabel;
        public Text EnemyBattleFormationLabel;

        public ToolTipPopup ToolTipPrefab;
        private ToolTipPopup _popup;
        private string _enemyFormationDescription;
        private string _myFormationDescription;
        /// <summary>
        /// Set when the quit popup is pushed and cleared only by the popup's PopupClosed callback,
        /// which the popup raises from its OnDestroy. While it is true, Escape does nothing, so
        /// repeated presses do not stack popups.
        /// </summary>
        public bool QuitConfirmPopupShown { get; private set; }

        public ProgressBar ComboCountBar;
        public Text FormationBuffPhaseText;

        public Button ButtonResurrectHero;

        public Animator AbilitySelectTargetNotification;
        public Animator InvalidMeleeTargetNotification;
        public LocalizedTmpText InvalidMeleeTargetText;

        #region Monobehavior Functions

        void Start()
        {
            InGameHUD.Instance = this;
            QuitConfirmPopupShown = false;
            ButtonHideGemSlots.onClick.AddListener(
                () =>
                {
                    // The flag is passed before it is flipped, so the first click passes true, the
                    // second false, and so on.
                    GamePlayContext.Instance.GemBoard.HideGemSlots(_gemSlotsVisible);
                    _gemSlotsVisible = !_gemSlotsVisible;
                }
            );

            _environmentObj = GameObject.Find("Environment");

            ButtonHideEnv.onClick.AddListener(
                () =>
                {
                    // The first click deactivates the environment object and the next one
                    // reactivates it.
                    _environmentObj.SetActive(!_envVisible);
                    _envVisible = !_envVisible;
                }
            );
            ButtonExit.onClick.AddListener(OnExitClicked);

            ButtonResurrectHero.gameObject.SetActive(false);

            GamePlayContext.Instance.TurnStarted += OnBattleUnitTurnStarted;

            GamePlayContext.Instance.OnUnitDie += OnBattleUnitDie;
            GamePlayContext.Instance.UnitSpeedChanged += OnBattleUnitSpeedChanged;
            GamePlayContext.Instance.BattleAbilityEnergyChanged += OnBattleAbilityEnergyChanged;

            GamePlayContext.Instance.OnProceedToNextWave += OnProceedToNextWave;

            GamePlayContext.Instance.BattleFormationBuffActivated += OnBattleFormationBuffActivated;
            GamePlayContext.Instance.PlayerComboCountAccumulated += OnPlayerComboCountAccumulated;

            GamePlayContext.Instance.TargetSelectionStarted += OnTargetSelectionStarted;
            GamePlayContext.Instance.TargetSelected += OnTargetSelected;
            GamePlayContext.Instance.InvalidMeleeTargetClicked += OnInvalidMeleeTargetClicked;

            MyBattleFormationLabel.gameObject.SetActive(false);
            EnemyBattleFormationLabel.gameObject.SetActive(false);

            // Starts the bar empty at phase 0, so the phase text reads "Lvl 0" until the first
            // combo arrives.
            SetupComboCountAndBuffPhase(0, 0);

            // The target prompt stays hidden until a target selection starts. The Display and Hide
            // states are played on each start and each selection.
            AbilitySelectTargetNotification.Play("Hide");
        }

        void OnDestroy()
        {
            InGameHUD.Instance = null;
        }

        #endregion

        #region Target Selection

        private void OnTargetSelectionStarted()
        {
            AbilitySelectTargetNotification.Play("Display");
        }

        private void OnTargetSelected(BattleUnit target)
        {
            AbilitySelectTargetNotification.Play("Hide");
        }

        #endregion

        #region InValid Melee Target

        private void OnInvalidMeleeTargetClicked(bool isFriendUnit)
        {
            // One notification serves both cases. Only its localization key changes before the
            // Show trigger fires.
            if (isFriendUnit)
            {
                InvalidMeleeTargetText.TextKey = "Battle.InGameHUD.CantAimFriendlyUnit";
            }
            else
            {
                InvalidMeleeTargetText.TextKey = "Battle.InGameHUD.CantTargetUnitWithMelee";
            }

            InvalidMeleeTargetNotification.SetTrigger("Show");
        }

        #endregion

        #region Buff Phase And Combo Count

        private void SetupComboCountAndBuffPhase(int comboCountInCurrentPhase, int currentBuffPhase)
        {
            FormationBuffPhaseText.text = "Lvl " + currentBuffPhase;

            // The requirement is that of the phase being worked toward. Phases 0 to 2 read entries
            // 1 to 3, and phase 3 and above keep reading entry 3. For example, at phase 1 with 3
            // combos and a requirement of 6 for phase 2, the bar gets 0.5.
            int requiredComboCountForNextPhase = currentBuffPhase >= 3 ? 
                BattleFormationBuff.BuffRequiredComboCountMap[3] : 
                BattleFormationBuff.BuffRequiredComboCountMap[currentBuffPhase + 1];

            // The cast makes this a float division. The ratio is not clamped here, so a count past
            // the requirement gives a value above 1, and a zero requirement gives infinity or NaN.
            float progressValue = (((float) comboCountInCurrentPhase) / requiredComboCountForNextPhase);
            ComboCountBar.Value = progressValue;
        }

        #endregion

        #region Battle Formation

        private void OnBattleFormationBuffActivated(bool isLocalPlayer, BattleFormationBuff.BattleFormationType formationType, int buffLevel)
        {
            Type buffType = BattleFormationBuff.FindBattleFormationBuffType(formationType);
            UnitBuff.UnitBuffDetailsAttribute buffDetails = BattleFormationBuff.GetDetailsAttribute(buffType);
            // Formation types without a details attribute are ignored, leaving both labels as they
            // were.
            if (buffDetails == null)
            {
                return;
            }

            // Each side's label becomes visible the first time one of its buffs activates. Its
            // text is the buff's short name with the level number appended directly.
            if (isLocalPlayer)
            {
                MyBattleFormationLabel.gameObject.SetActive(true);
                MyBattleFormationLabel.text = buffDetails.ShortName + buffLevel;
            }
            else
            {
                EnemyBattleFormationLabel.gameObject.SetActive(true);
                EnemyBattleFormationLabel.text = buffDetails.ShortName + buffLevel;
            }
        }

        private void OnPlayerComboCountAccumulated(bool isLocalPlayer, bool buffPhaseGoUp, int buffPhase, int comboCountInCurrentPhase)
        {
            // Only the local player's progress is shown; enemy accumulations are dropped here.
            if (!isLocalPlayer)
            {
                return;
            }

            // Without a level-up the bar updates at once. A level-up is instead queued as a named
            // pending action with the phase and count as arguments, so the two-step transition
            // coroutine runs under the pending action system.
            if (!buffPhaseGoUp)
            {
                SetupComboCountAndBuffPhase(comboCountInCurrentPhase, buffPhase);
            }
            else
            {
                PendingAction.CreateNewWithGenericArg<int, int>(
                    "Transition to next buff phase", 
                    TransitionToNextBuffPhase, 
                    param1: buffPhase, 
                    param2: comboCountInCurrentPhase);
            }
        }

        /// <summary>
        /// Shows the final count against the old phase, waits half a second, then shows an empty
        /// bar at the next phase. For example, phase 1 with 4 combos first shows "Lvl 1" with 4
        /// measured against the phase 2 requirement, then "Lvl 2" with an empty bar.
        /// </summary>
        private IEnumerator TransitionToNextBuffPhase(int phaseBeforeGoUp, int comboCountInCurrentPhase)
        {
            SetupComboCountAndBuffPhase(comboCountInCurrentPhase, phaseBeforeGoUp);

            yield return new WaitForSeconds(0.5f);

            SetupComboCountAndBuffPhase(0, phaseBeforeGoUp + 1);
        }

        #endregion

        protected override void OnAfterFadein()
        {
        }

        protected override void OnAfterFadeout()
        {
        }

        public override void Escape()
        {
            // Escape is ignored while the quit popup is open; otherwise it behaves like the exit
            // button.
            if (this.QuitConfirmPopupShown)
            {
                return;
            }

            this.OnExitClicked();
        }

        public void OnExitClicked()
        {
            // The flag is set before the push begins, so an Escape arriving while the popup is
            // still loading is ignored.
            this.QuitConfirmPopupShown = true;
            // PushScreenNew runs as a coroutine on this HUD, and the lambda wires both callbacks
            // on the new popup instance before it is used.
            StartCoroutine(ScreenStack.Instance.PushScreenNew<QuitConfirmPopup>(
                "QuitConfirmPopup/Screen",
                (screen) =>
                {
                    screen.RetreatConfirmed = OnRetreatConfirmed;
                    screen.PopupClosed = OnPopupClosed;
                }));
        }

        private void OnRetreatConfirmed()
        {
            // A running turn is force-destroyed before the scene change; with no current turn this
            // step is skipped.
            if (GamePlayContext.Instance.TurnManager.CurrentTurn != null)
            {
                GamePlayContext.Instance.TurnManager.CurrentTurn.ForceDestroyTurn();
            }

            // Only online mode stops the host and resets the network manager. Offline battles go
            // straight to the scene change.
            if (GamePlayContext.Instance.IsOnlineMode)
            {
                MyNetworkManager.Instance.StopHost();
                MyNetworkManager.Instance.Reset();
            }

            SideBars.ShouldShow = true;

            const string newScene = "TitleScene";
            const string loadingScene = "LoadingScene";
            // TitleScene is loaded through LoadingScene while the GamePlay and InGameHUD scenes
            // are listed for unloading and Menu is passed in the second list.
            var shouldUnload = new List<string>() { "GamePlay", "InGameHUD" };
            var shouldCompleted = new List<string>() { "Menu" };
            LevelTransition.LoadLevel(newScene, loadingScene, shouldUnload, shouldCompleted);
        }

        private void OnPopupClosed()
        {
            this.QuitConfirmPopupShown = false;
        }

        private void OnButtonResurrectClicked()
        {
            // Does nothing while the board is not interactive or the player has no dead units.
            // Otherwise it resurrects the first id in MyDeadUnitIds.
            if (!GamePlayContext.Instance.GemBoard.Interactive)
            {
                return;
            }

            if (!GamePlayContext.Instance.MyDeadUnitIds.Any())
            {
                return;
            }

            GamePlayContext.Instance.ResurrectHero(GamePlayContext.Instance.MyDeadUnitIds[0]);
        }

        private void OnBattleUnitTurnStarted(IBattleUnitTurn turn, bool isFirstTurn, bool isNewWave)
        {
            // Only the first turn of the battle or the first turn of a new wave shows the wave
            // notification; every other turn returns here.
            if (!isNewWave && !isFirstTurn)
            {
                return;
            }

            // The total comes from config for the current race and level order, while the current
            // wave comes from the context.
            int totalWave = GamePlayConfigManager.Instance.GetWaveCount(GamePlayContext.CurrentFightRace, GamePlayContext.CurrentFightLevelOrder);
            DisplayWaveNotification(GamePlayContext.Instance.CurrentWave, totalWave);

            // Escape is first enabled here, so it stays off until the first turn has started.
            this.CanEscape = true;
        }

        public void DisplayWaveNotification(int currentWave, int totalWave)
        {
            // The prefab loads asynchronously with no parent, so the text is set in the success
            // callback, using the wave values captured from this call.
            Scripts.Client.Common.ResourceManager.InstantiatePrefabAsync(
                "InGameHUD",
                "WaveNotification",
                parent: null,
                localPos: Vector3.zero,
                onSuccess: (GameObject obj) =>
                {
                    // A one-wave battle takes precedence over the boss check. Otherwise the last
                    // wave gets the boss text and earlier waves get the parameterised text. For
                    // example, wave 2 of 3 passes {2, 3}, while wave 3 of 3 shows the boss text.
                    if (totalWave == 1)
                    {
                        obj.GetComponentInChildren<LocalizedTmpText>().TextKey = "Battle.Notification.OneWaveOnly";
                    }
                    else if (currentWave == totalWave)
                    {
                        obj.GetComponentInChildren<LocalizedTmpText>().TextKey = "Battle.Notification.BossWave";
                    }
                    else
                    {
                        LocalizedTmpText comp = obj.GetComponentInChildren<LocalizedTmpText>();
                        comp.Parameters = new object[] { currentWave, totalWave };
                        comp.TextKey = "Battle.Notification.Wave";
                    }
                });
        }

        private void OnBattleUnitDie(BattleUnit battleUnit)
        {
        }

        private void OnBattleUnitSpeedChanged(BattleUnit battleUnit)
        {
        }

        private void OnBattleAbilityEnergyChanged(BattleAbility ability, int newValue)
        {
            if (ability.Unit.IsAI || !ability.Unit.IsLocalPlayer)
            {
                return;
            }
        }

        private void OnProceedToNextWave(CampaignRace currentCampaignRace, int currentLevelOrder, int currentWave)
        {
        }

        public void OnMyFormationIconPointerDown()
        {
            _popup = CreateToolTipPopup(_myFormationDescription, MyBattleFormationLabel.transform);
        }

        /// <summary>
        /// Both pointer-up handlers destroy whatever popup _popup holds and clear the field. When
        /// the field is null they do nothing.
        /// </summary>
        public void OnMyFormationIconPointerUp()
        {
            if (_popup != null)
            {
                Destroy(_popup.gameObject);
                _popup = null;
            }
        }

        public void OnEnemyFormationIconPointerDown()
        {
            _popup = CreateToolTipPopup(_enemyFormationDescription, EnemyBattleFormationLabel.transform);
        }

        public void OnEnemyFormationIconPointerUp()
        {
            if (_popup != null)
            {
                Destroy(_popup.gameObject);
                _popup = null;
            }
        }

        private ToolTipPopup CreateToolTipPopup(string description, Transform parent)
        {
            return null;
        }
    }
}
