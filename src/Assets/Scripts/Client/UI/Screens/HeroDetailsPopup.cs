/*
 * Builds a hero's details popup in Start from HeroData and Undiscovered, which the opener sets
 * first. It wires Close to remove the popup from ScreenStack and the level-up, tier-up and
 * background buttons to push their own popups. It shows the undiscovered overlay and hides both
 * upgrade buttons for an undiscovered card, and adds one ability panel per slot of the hero's
 * occupation.
 */
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Client.UI.Screens
{
    /// <summary>
    /// A hero card's details, with its ability panels under AbilityPanelParent. HeroData (and
    /// Undiscovered, for a card the user does not own) is set before it starts; an owned hero's
    /// card is no longer new once its details open.
    /// </summary>
    public class HeroDetailsPopup : EscapableScreen
    {
        public GameObject AbilityPanelParent;
        public GameObject UndiscoveredOverlay;
        public Button LevelUpButton;
        public Button UpgradeTierButton;
        public Button ButtonClose;
        public Button ButtonBackgroundInfo;

        public HeroData HeroData;
        public bool Undiscovered;
        public bool HideUndiscoveredOverlay;

        protected override void OnAfterFadein()
        {
            // Escape is enabled once the fade-in has ended.
            CanEscape = true;
        }

        private void Start()
        {
            ButtonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));
            // The cast to UserHeroData relies on these buttons being shown only for an owned hero.
            LevelUpButton.onClick.AddListener(() => StartCoroutine(ScreenStack.Instance.PushScreenNew<HeroLevelUpPopup>(
                "Screens/HeroLevelUpPopup/Screen", popup => popup.Hero = (UserHeroData)HeroData)));
            UpgradeTierButton.onClick.AddListener(() => StartCoroutine(ScreenStack.Instance.PushScreenNew<HeroTierUpPopup>(
                "Screens/HeroTierUpPopup/Screen", popup => popup.Hero = (UserHeroData)HeroData)));
            // HideUndiscoveredOverlay lets an opener show an undiscovered card without its
            // overlay.
            UndiscoveredOverlay.SetActive(Undiscovered && !HideUndiscoveredOverlay);
            LevelUpButton.gameObject.SetActive(!Undiscovered);
            UpgradeTierButton.gameObject.SetActive(!Undiscovered);
            // The event is fired only when the flag actually changed, so listeners refresh their
            // hero data once.
            if (!Undiscovered && ClientUserDataManager.Instance.IsHeroCardNew(HeroData.OccupationName))
            {
                ClientUserDataManager.Instance.SetHeroCardNew(HeroData.OccupationName, false);
                ClientUserDataManager.Instance.FireUserHeroDataRefreshedEvent();
            }
            ButtonBackgroundInfo.onClick.AddListener(() => StartCoroutine(ScreenStack.Instance.PushScreenNew<HeroBackgroundInfoPopup>(
                "Screens/HeroBackgroundInfoPopup/Screen", popup => popup.Setup(HeroData.OccupationName))));
            // The slot count comes from the hero's occupation, e.g. three slots give panels
            // AbilityPanel0 to AbilityPanel2, each set up with its slot and whether the hero is
            // owned.
            var slotCount = HeroFactory.Instance.GetHeroOccupation(HeroData.OccupationName).AbilitySlots.Count;
            for (var slot = 0; slot < slotCount; slot++)
            {
                var panel = ResourceManager.InstantiateRectTransformPrefab("Menu", "HeroDetailsPopup/AbilityPanel", AbilityPanelParent, Vector2.zero);
                panel.name = "AbilityPanel" + slot;
                panel.GetComponent<HeroAbilityPanel>().Setup(HeroData, slot, !Undiscovered);
            }
        }
    }
}
