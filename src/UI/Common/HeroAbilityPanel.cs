using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.GamePlay.Hero;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Common
{
    /// <summary>One ability slot of a hero card.</summary>
    public class HeroAbilityPanel : MonoBehaviour
    {
        public Button EntirePanelButton;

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
