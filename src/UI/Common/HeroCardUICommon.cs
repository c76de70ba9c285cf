/*
 * Fills a hero card's face from plain values. The occupation's display name is looked up through
 * the hero factory and localised by the language manager. Level and tier are shown as text, and
 * each notice or boss mark is shown or hidden by its flag.
 */
using Common.Assets.Scripts.Common;
using SmartLocalization;
using Scripts.Client.GamePlay.Hero;
using TMPro;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Common
{
    /// <summary>The face of a hero card: name, level, tier, and its notice and boss marks.</summary>
    public class HeroCardUICommon : MonoBehaviour
    {
        public TMP_Text HeroName;
        public TMP_Text HeroLevel;
        public TMP_Text HeroTierText;
        public GameObject NewNotice;
        public GameObject LevelUpNotice;
        public GameObject TierUpNotice;
        public GameObject AbilityUpgradeNotice;
        public GameObject BossMark;

        public void Setup(string occupationName, int heroLevel, HeroTier tier, bool isNew, bool canLevelUp, bool canTierUp, bool canUpgradeAbility, bool isBoss)
        {
            HeroName.text = LanguageManager.Instance.GetTextValue(HeroFactory.Instance.GetHeroOccupation(occupationName).ClientDisplayName);
            HeroLevel.text = heroLevel.ToString();
            // Shows the enum member's name as it is, not a localised string.
            HeroTierText.text = tier.ToString();
            NewNotice.SetActive(isNew);
            LevelUpNotice.SetActive(canLevelUp);
            TierUpNotice.SetActive(canTierUp);
            AbilityUpgradeNotice.SetActive(canUpgradeAbility);
            BossMark.SetActive(isBoss);
        }
    }
}
