using System;
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using Scripts.Client.GamePlay.Battle;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using UnityEngine;
using BattleFormationType = Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs.BattleFormationBuff.BattleFormationType;

namespace Scripts.Client.GamePlay
{
    /// <summary>
    /// The running fight: its scene objects, its state and the events the HUD listens to. The
    /// static members describe the current or last fight and outlive the fight's scene.
    /// </summary>
    public class GamePlayContext : MonoBehaviour
    {
        public static GamePlayContext Instance { get; private set; }

        public static GlobalCommon.CampaignRace CurrentFightRace { get; set; }
        public static int CurrentFightLevelOrder { get; set; }
        public static long CurrentFightId { get; set; }
        public static bool WonPreviousFight { get; set; }
        public static bool CampaignProgressChangedAfterPreviousFight { get; set; }

        public GemBoard GemBoard;
        public Camera UICamera;
        public Camera GamePlayMainCamera;
        public ActionProgressQueue ActionProgressQueue;

        /// <summary>Camera offset per combo step, in world units, at the start of a shake.</summary>
        public float ShakeAmountPerStrength = 0.02f;
        public float ShakeDuration = 0.3f;

        public readonly TurnManager TurnManager = new TurnManager();
        public readonly List<int> MyDeadUnitIds = new List<int>();
        public bool IsOnlineMode { get; set; }
        public int CurrentWave { get; set; }

        /// <summary>(turn, isFirstTurn, isNewWave)</summary>
        public Action<IBattleUnitTurn, bool, bool> TurnStarted;
        public Action<BattleUnit> OnUnitDie;
        public Action<BattleUnit> UnitSpeedChanged;
        /// <summary>(ability, newEnergy)</summary>
        public Action<BattleAbility, int> BattleAbilityEnergyChanged;
        /// <summary>(race, levelOrder, wave)</summary>
        public Action<GlobalCommon.CampaignRace, int, int> OnProceedToNextWave;
        /// <summary>(isLocalPlayer, formationType, buffLevel)</summary>
        public Action<bool, BattleFormationType, int> BattleFormationBuffActivated;
        /// <summary>(isLocalPlayer, buffPhaseGoUp, buffPhase before any rise, comboCountInCurrentPhase)</summary>
        public Action<bool, bool, int, int> PlayerComboCountAccumulated;
        public Action TargetSelectionStarted;
        public Action<BattleUnit> TargetSelected;
        /// <summary>(isFriendUnit)</summary>
        public Action<bool> InvalidMeleeTargetClicked;
        public Action<GemLocation, int> ComboCountChanged;
        /// <summary>(element, column, row)</summary>
        public Action<GlobalCommon.GemElement, int, int> ElementShardCaptured;

        private static readonly System.Random ShakeRandom = new System.Random();
        private Vector3 _cameraRestPosition;
        private float _shakeTimeLeft;
        private int _shakeStrength;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Shakes the main camera around its rest position, fading out over ShakeDuration. A new
        /// shake during one restarts it with the new strength.
        /// </summary>
        public void ShakeCamera(int strength)
        {
            if (_shakeTimeLeft <= 0)
            {
                _cameraRestPosition = GamePlayMainCamera.transform.localPosition;
            }

            _shakeStrength = strength;
            _shakeTimeLeft = ShakeDuration;
        }

        private void Update()
        {
            if (_shakeTimeLeft <= 0)
            {
                return;
            }

            _shakeTimeLeft -= Time.deltaTime;
            float amount = _shakeTimeLeft <= 0 ? 0 : ShakeAmountPerStrength * _shakeStrength * _shakeTimeLeft / ShakeDuration;
            GamePlayMainCamera.transform.localPosition = _cameraRestPosition
                + new Vector3(((float)ShakeRandom.NextDouble() * 2 - 1) * amount, ((float)ShakeRandom.NextDouble() * 2 - 1) * amount);
        }

        public void ResurrectHero(int unitId)
        {
            MyDeadUnitIds.Remove(unitId);
        }
    }
}
