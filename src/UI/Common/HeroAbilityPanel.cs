using Assets.Scripts.Client.Common.User;
using Assets.SmartLocalization.Scripts.uGUI;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Common
{
    /// <summary>One ability slot of a hero card.</summary>
    public class HeroAbilityPanel : MonoBehaviour
    {
        public Button EntirePanelButton;
        public LocalizedTmpText AbilityLevelText;

        private HeroData _hero;
        private int _slot;

        /// <summary>
        /// Shows the slot's level; the panel opens the upgrade popup when upgradable and the slot
        /// has a next level.
        /// </summary>
        public void Setup(HeroData hero, int slot, bool upgradable)
        {
            _hero = hero;
            _slot = slot;
            ShowLevel();
            EntirePanelButton.onClick.AddListener(() =>
            {
                if (upgradable && hero.AbilityLevels[slot] < HeroFactory.Instance.GetHeroOccupation(hero.OccupationName).AbilitySlots[slot].Abilities.Count)
                    StartCoroutine(ScreenStack.Instance.PushScreenNew<UpgradeHeroAbilityPopup>("Screens/UpgradeHeroAbilityPopup/Screen",
                        popup => popup.Setup(hero, slot, OnAbilityUpgraded)));
            });
        }

        private void ShowLevel()
        {
            AbilityLevelText.Parameters = new object[] {_hero.AbilityLevels[_slot]};
            AbilityLevelText.TextKey = "UI.Common.HeroLevelLong";
        }

        /// <summary>The server took the Mythril and raised the level; the client does the same.</summary>
        private void OnAbilityUpgraded(UpgradeHeroAbilityMessage.ResponseData response, int slot)
        {
            var userData = ClientUserDataManager.Instance.UserData;
            userData.InventoryData.Mythril -= HeroConstants.AbilityUpgradeMythrilRequirements[slot, _hero.AbilityLevels[slot] - 1];
            _hero.AbilityLevels[slot]++;
            ShowLevel();
            ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
            ClientUserDataManager.Instance.FireUserHeroDataRefreshedEvent();
        }

        /// <summary>
        /// True when the slot has a next level and the hero's level and the user's Mythril meet its
        /// requirements, as UpgradeHeroAbilityPopup checks them.
        /// </summary>
        public static bool CanUpgrade(UserHeroData hero, int abilitySlotIndex)
        {
            var slot = HeroFactory.Instance.GetHeroOccupation(hero.OccupationName).AbilitySlots[abilitySlotIndex];
            var level = hero.AbilityLevels[abilitySlotIndex];
            return level < slot.Abilities.Count
                   && hero.HeroLevel >= HeroConstants.HeroSkillUpgradeRequireLevelMap[abilitySlotIndex, level]
                   && ClientUserDataManager.Instance.UserData.InventoryData.Mythril >= HeroConstants.AbilityUpgradeMythrilRequirements[abilitySlotIndex, level - 1];
        }
    }
}
