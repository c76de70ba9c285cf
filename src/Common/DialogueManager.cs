/*
 * Drives a persistent dialogue overlay on top of a base dialogue system. The base calls
 * DialogueStarted, then ProceedToDialogueNode for each node, then DialogueFinished. These
 * overrides fade the canvas in and out, switch raycast blocking, swap the speaker portrait and
 * reveal each line word by word. Clicks on TouchArea call NextStep to advance. Static helpers turn
 * a campaign race, level order and dialogue type into a dialogue name. ShowingDialogue is true
 * between start and finish, and _textAnimation keeps a single text animation running at a time.
 */
using System;
using System.Collections;
using System.Text;
using Assets.SmartLocalization.Scripts.uGUI;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Common {
    [RequireComponent(typeof(CanvasGroup))]
    public class DialogueManager : DialogueManagerBase {
        public enum DialogueType {
            BeforeBattle,
            AfterBattle,
            BeforeWave1,
            BeforeWave2,
            BeforeWave3
        }

        public Image Portrait;
        public LocalizedTmpText HeroNameText;
        public LocalizedTmpText Contents;
        public Button TouchArea;

        /// <summary>
        /// Set by the first Awake; later copies destroy their own game object, so one manager
        /// survives scene loads.
        /// </summary>
        public static DialogueManager Instance;

        public bool ShowingDialogue { get; private set; }

        private PendingAction _textAnimation;
        private string _previousPortraitSpriteName = string.Empty;

        /// <summary>
        /// Later instances destroy themselves before touching VIDE_Assign or the canvas group. The
        /// overlay starts invisible (alpha 0) and lets clicks through until a dialogue starts.
        /// </summary>
        private void Awake() {
            if (Instance != null) {
                Destroy(gameObject);
                return;
            }
            GetComponent<VIDE_Assign>().Initialize();
            Instance = this;
            DontDestroyOnLoad(gameObject);
            GetComponent<CanvasGroup>().alpha = 0;
            GetComponent<CanvasGroup>().blocksRaycasts = false;

            var scaler = GetComponent<CanvasScaler>();
            // On iPhone X, a CanvasScaler, if present, matches by width only.
            if (scaler != null && IPhoneXUtility.IsIPhoneX()) {
                scaler.matchWidthOrHeight = 0;
            }

            ShowingDialogue = false;
        }

        private void Start() {
            Contents.Text.text = string.Empty;
            HeroNameText.Text.text = string.Empty;

            TouchArea.onClick.AddListener(() => NextStep());
        }

        /// <summary>
        /// Only wave indexes 1 to 3 map to a type; any other index, such as 0 or 4, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static DialogueType GetDialogueTypeFromWaveIndex(int waveIndex) {
            switch (waveIndex) {
                case 1:
                    return DialogueType.BeforeWave1;
                case 2:
                    return DialogueType.BeforeWave2;
                case 3:
                    return DialogueType.BeforeWave3;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The race is formatted by its enum name, so a race named X with levelOrder 3 and
        /// BeforeWave2 gives "Before_X_3_Wave2".
        /// </summary>
        public static string GetDialogueName(GlobalCommon.CampaignRace race, int levelOrder, DialogueType dialogueType) {
            switch (dialogueType) {
                case DialogueType.BeforeBattle:
                    return string.Format("Before_{0}_{1}", race, levelOrder);
                case DialogueType.AfterBattle:
                    return string.Format("After_{0}_{1}", race, levelOrder);
                case DialogueType.BeforeWave1:
                    return string.Format("Before_{0}_{1}_Wave1", race, levelOrder);
                case DialogueType.BeforeWave2:
                    return string.Format("Before_{0}_{1}_Wave2", race, levelOrder);
                case DialogueType.BeforeWave3:
                    return string.Format("Before_{0}_{1}_Wave3", race, levelOrder);
                default:
                    throw new ArgumentOutOfRangeException("dialogueType");
            }
        }

        /// <summary>
        /// Marks the dialogue as showing before calling the base, clears the texts left from the
        /// last dialogue, then blocks raycasts so the touch area catches input while Fadein plays.
        /// </summary>
        protected override void DialogueStarted(string dialogueName) {
            ShowingDialogue = true;

            base.DialogueStarted(dialogueName);

            Contents.Text.text = string.Empty;
            HeroNameText.Text.text = string.Empty;

            GetComponent<CanvasGroup>().blocksRaycasts = true;

            GetComponent<Animator>().SetTrigger("Fadein");
        }

        protected override void ProceedToDialogueNode(VIDE_Data.NodeData nodeData) {
            // The null flags are captured before the try so the error report can say which
            // reference was missing; the exception is then rethrown.
            var isDataNull = nodeData == null;
            var isPortraitNull = Portrait == null;
            var isNpcCommentNull = nodeData != null && nodeData.npcComment == null;
            var isHeroNameTextNull = HeroNameText == null;
            try {
                base.ProceedToDialogueNode(nodeData);

                // The portrait loads from "HeroesAndMonsters" only when extraData changes, so
                // consecutive lines by one speaker reuse the sprite.
                if (_previousPortraitSpriteName != nodeData.extraData) {
                    Portrait.sprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", nodeData.extraData);
                    _previousPortraitSpriteName = nodeData.extraData;
                }

                // Stops the previous node's animation first, so two animations never write
                // Contents at once; the new one reveals 25 words per second.
                if (_textAnimation != null) {
                    _textAnimation.Stop(false);
                }
                _textAnimation = PendingAction.CreateNewWithGenericArg<LocalizedTmpText, string, int>("Animate Text", AnimateText, null, Contents, nodeData.npcComment[nodeData.npcCommentIndex], 25);


                // The node tag serves as the localization key for the speaker name.
                HeroNameText.TextKey = nodeData.tag;
            } catch (Exception e) {
                var str = string.Format("Exception thrown in ProceedToDialogueNode() with nodeDataIsNull:{0}, portraitIsNull:{1}, npcCommentIsNull:{2}, heroNameTextIsNull:{3}", isDataNull, isPortraitNull, isNpcCommentNull, isHeroNameTextNull);
                InGameDebugManager.Instance.ReportError(str, e.StackTrace, LogType.Exception);
                throw;
            }
        }

        protected override void DialogueFinished() {
            base.DialogueFinished();
            if (_textAnimation != null) {
                _textAnimation.Stop(false);
            }
            // Clearing the cached name makes the next dialogue reload the portrait even for the
            // same speaker.
            _previousPortraitSpriteName = string.Empty;
            Contents.Text.text = string.Empty;
            GetComponent<CanvasGroup>().blocksRaycasts = false;
            GetComponent<Animator>().SetTrigger("Fadeout");

            ShowingDialogue = false;
        }

        /// <summary>
        /// The delay is 1 / wordPerSecond, so 25 gives 0.04 s. Each character appears at once, and
        /// the wait follows only a space or newline, so a message with no spaces shows in full
        /// without pausing.
        /// </summary>
        private IEnumerator AnimateText(LocalizedTmpText textBox, string message, int wordPerSecond) {
            var delay = 1f / wordPerSecond;
            textBox.Text.text = string.Empty;

            var str = new StringBuilder();
            foreach(var letter in message.ToCharArray()) {
                str.Append(letter);
                textBox.Text.text = str.ToString();
                if (letter == ' ' || letter == '\n') {
                    yield return new WaitForSeconds(delay);
                }
            }
        }
    }

}
