/*
 * Shows what raising one hero ability by one level costs and does, and sends that upgrade to the
 * server. Setup stores the hero id, ability index and callback, fills in the current and next
 * level's name, icon and descriptions, checks hero level and mythril against HeroConstants tables,
 * and picks which buttons show. Level Up sends UpgradeHeroAbilityMessage with the ids Setup
 * stored, shows a loading circle, and blocks Escape until a reply or network error comes back. On
 * success the popup closes and the callback gets the response and ability index; on failure an
 * error popup or network icon appears and this popup stays open.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.SmartLocalization.Scripts.uGUI;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens {
    public class UpgradeHeroAbilityPopup : EscapableScreen {
        public Image UnlockSkillIcon;
        public LocalizedTmpText SkillName;
        public LocalizedTmpText FromLevelText;
        public LocalizedTmpText ToLevelText;
        public LocalizedTmpText FromDescriptionText;
        public LocalizedTmpText ToDescriptionText;
        public TMP_Text RequiredHeroLevelText;
        public TMP_Text RequiredMythrilText;

        public TMP_Text ResourceNotEnoughText;
        public TMP_Text MessageText;
        public GameObject MessagePanel;
        public Button ButtonOkMiddle;
        public Button ButtonOkLeft;
        public Button ButtonGoToShop;
        public Button ButtonCancel;
        public Button ButtonLevelUp;

        public Color ErrorColor;
        /// <summary>
        /// Colour restored on requirement texts that are met, in place of ErrorColor.
        /// </summary>
        public Color OriginalTextColor;

        private long _heroId;
        private int _abilityIndex;

        /// <summary>
        /// Set by Setup and called only after a successful upgrade; it may be null, which is
        /// checked.
        /// </summary>
        private System.Action<UpgradeHeroAbilityMessage.ResponseData, int> _heroAbilityUpgradedHandler;

        /// <summary>
        /// Set by Setup; decides the mythril text format, the button set and whether MessagePanel
        /// shows.
        /// </summary>
        private bool _notEnoughMythril;

        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        private void Start() {
            ButtonOkMiddle.onClick.AddListener(Close);
            ButtonOkLeft.onClick.AddListener(Close);
            ButtonCancel.onClick.AddListener(Close);
            ButtonLevelUp.onClick.AddListener(OnButtonUpgradeClicked);
        }

        private void Close() {
            ScreenStack.Instance.RemoveScreen(this);
        }
        
        private void OnButtonGoToShopClicked() {
           
        }

        private void OnButtonUpgradeClicked() {
            // Escape is blocked while the request is out; both the reply and error callbacks turn
            // it back on.
            CanEscape = false;
            var playerData = ClientUserDataManager.Instance.UserData;
            var request = new UpgradeHeroAbilityMessage(new UpgradeHeroAbilityMessage.RequestData {
                UserId = playerData.UserId,
                HeroId = _heroId,
                AbilityIndex = _abilityIndex
            });
            var pendingAction = HttpMessageManager.SendHttpMessage<UpgradeHeroAbilityMessage.RequestData, UpgradeHeroAbilityMessage.ResponseData>(request, (UpgradeHeroAbilityMessage.ResponseData response) => {
                CanEscape = true;
                if (response.Result) {
                    // The popup is removed before the handler runs, so the handler finds it
                    // already off the stack.
                    ScreenStack.Instance.RemoveScreen(this);
                    if (_heroAbilityUpgradedHandler != null) {
                        _heroAbilityUpgradedHandler.Invoke(response, _abilityIndex);
                    }
                }
                else {
                    Debug.LogError(response.ErrorMessage);
                    // A refused upgrade leaves this popup open and stacks an error popup over it.
                    ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.UpgradeAbilityFailed", "UI.Common.OK");
                }
            }, (error, errorDetails) => {
                CanEscape = true;
                // A network failure also leaves the popup open, with only the network icon shown.
                NetworkProblemIcon.Create("Menu", "Common/Controls/NetworkProblemIcon");
            });
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }

        public void Setup(HeroData heroData, int abilityIndex, System.Action<UpgradeHeroAbilityMessage.ResponseData, int> heroAbilityUpgradedHandler) {
            // heroData must be a UserHeroData; otherwise the as-cast yields null and reading
            // HeroId throws.
            _heroId = (heroData as UserHeroData).HeroId;
            _abilityIndex = abilityIndex;
            _heroAbilityUpgradedHandler = heroAbilityUpgradedHandler;
            var occupationConfig = HeroFactory.Instance.OccupationMap[heroData.OccupationName];
            // Throws when the index is past the last slot or the slot has no levels at all.
            if (abilityIndex >= occupationConfig.AbilitySlots.Count || occupationConfig.AbilitySlots[abilityIndex].Abilities.Count == 0) {
                throw new System.Exception("No such ability!");
            }
            // Ability levels start at 1: level L shows Abilities[L-1] as current and Abilities[L]
            // as next, e.g. level 2 shows entries 1 and 2, so the slot needs an entry past the
            // current level.
            var fromAbilityLevel = heroData.AbilityLevels[abilityIndex];
            var fromAbilityData = occupationConfig.AbilitySlots[abilityIndex].Abilities[fromAbilityLevel - 1];
            var toAbilityData = occupationConfig.AbilitySlots[abilityIndex].Abilities[fromAbilityLevel];
            // Battle ability icons get an "_n" suffix and passive ones are used as named; the same
            // flag picks the icon folder.
            var abilityIconName = fromAbilityData.IsPassiveAbility
                ? HeroFactory.Instance.GetPassiveAbilityConfig(fromAbilityData.AbilityName).IconName
                : HeroFactory.Instance.GetBattleAbilityConfig(fromAbilityData.AbilityName).IconName + "_n";
            UnlockSkillIcon.sprite = ResourceManager.LoadAsset<Sprite>("GlobalCommon", $"Textures/{(fromAbilityData.IsPassiveAbility ? "PassiveAbilityIcons" : "AbilityIcons")}/" + abilityIconName);

            SellaRo.Assets.Scripts.Client.GamePlay.Abilities.HeroAbilityConfiguration fromAbilityConfig, toAbilityConfig;
            // The current level's IsPassiveAbility flag picks the table for both levels, so the
            // next level is looked up in the same table.
            if (fromAbilityData.IsPassiveAbility) {
                fromAbilityConfig = HeroFactory.Instance.GetPassiveAbilityConfig(fromAbilityData.AbilityName);
                toAbilityConfig = HeroFactory.Instance.GetPassiveAbilityConfig(toAbilityData.AbilityName);
            }
            else {
                fromAbilityConfig = HeroFactory.Instance.GetBattleAbilityConfig(fromAbilityData.AbilityName);
                toAbilityConfig = HeroFactory.Instance.GetBattleAbilityConfig(toAbilityData.AbilityName);
            }
            // Both descriptions use the hero's current attributes and an empty buff list, so only
            // the ability config differs between them.
            var heroStatusData = HeroFactory.Instance.GetHeroAttributes(heroData.OccupationName, heroData.HeroLevel, heroData.Tier);
            var abilityNames = HeroFactory.Instance.GetHeroAbilityNames(heroData);
            var fromParameters = SellaRo.Assets.Scripts.Client.GamePlay.Abilities.HeroAbility.GetDetailDescription(fromAbilityConfig, heroStatusData, abilityNames, new System.Collections.Generic.List<global::Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.UnitBuff>());
            var toParameters = SellaRo.Assets.Scripts.Client.GamePlay.Abilities.HeroAbility.GetDetailDescription(toAbilityConfig, heroStatusData, abilityNames, new System.Collections.Generic.List<global::Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.UnitBuff>());
            FromLevelText.Parameters = new object[] { fromAbilityLevel };
            FromLevelText.TextKey = "UI.Common.HeroLevelLong";
            FromDescriptionText.Text.text = SmartLocalization.LanguageManager.Instance.GetTextValue(fromAbilityConfig.GeneralDescription) + " " +
                                            fromParameters;
            
            // The next level is always shown as current plus one, matching the Abilities[L] entry
            // above.
            ToLevelText.Parameters = new object[] { fromAbilityLevel + 1 };
            ToLevelText.TextKey = "UI.Common.HeroLevelLong";
            ToDescriptionText.Text.text = SmartLocalization.LanguageManager.Instance.GetTextValue(toAbilityConfig.GeneralDescription) + " " +
                                          toParameters;
            SkillName.Text.text = SmartLocalization.LanguageManager.Instance.GetTextValue(fromAbilityConfig.ClientDisplayName);
            // The two cost tables are indexed differently: hero level uses the current level L as
            // column, mythril uses L-1, so at level 1 this reads column 1 and the mythril table
            // column 0.
            var requiredHeroLevel = HeroConstants.HeroSkillUpgradeRequireLevelMap[_abilityIndex, fromAbilityLevel];
            var notEnoughHeroLevel = requiredHeroLevel > heroData.HeroLevel;
            RequiredHeroLevelText.text =
                requiredHeroLevel.ToString();
            RequiredHeroLevelText.color = notEnoughHeroLevel ? ErrorColor : OriginalTextColor;
            var requiredMythril = HeroConstants.AbilityUpgradeMythrilRequirements[abilityIndex, fromAbilityLevel - 1];
            // Strictly less, so holding exactly the required amount counts as enough.
            _notEnoughMythril = ClientUserDataManager.Instance.UserData.InventoryData.Mythril < requiredMythril;
            // When short, the text reads owned/required, e.g. 30/50, before the mythril sprite
            // tag; otherwise only the required amount shows.
            RequiredMythrilText.text = _notEnoughMythril ? 
                $"{ClientUserDataManager.Instance.UserData.InventoryData.Mythril}/{requiredMythril} {InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Mythril)}" : $"{requiredMythril} {InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Mythril)}";
            RequiredMythrilText.color = _notEnoughMythril? ErrorColor : OriginalTextColor;
            // A hero level that is too low hides all four of these buttons and leaves
            // ButtonOkMiddle as it already was.
            if (notEnoughHeroLevel) {
                ButtonOkLeft.gameObject.SetActive(false);
                ButtonGoToShop.gameObject.SetActive(false);
                ButtonLevelUp.gameObject.SetActive(false);
                ButtonCancel.gameObject.SetActive(false);
            }else if (_notEnoughMythril) {
                // Short on mythril, ButtonOkMiddle is the only one of these buttons left showing.
                ButtonOkLeft.gameObject.SetActive(false);
                ButtonLevelUp.gameObject.SetActive(false);
                ButtonCancel.gameObject.SetActive(false);
                ButtonGoToShop.gameObject.SetActive(false);
                ButtonOkMiddle.gameObject.SetActive(true);
            }
            else {
                // With both requirements met, Level Up and Cancel keep their current state while
                // OK and shop are hidden.
                ButtonOkLeft.gameObject.SetActive(false);
                ButtonGoToShop.gameObject.SetActive(false);
                ButtonOkMiddle.gameObject.SetActive(false);
            }

            // MessagePanel is only turned on here, never off, so it is tied to the mythril
            // shortage alone.
            if (_notEnoughMythril)
            {
                MessagePanel.SetActive(true);
            }
        }
    }
}
