using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>
    /// The hero inventory tab, at SubPanels index 1: the user's hero cards, the battle formations and
    /// the front-row slots of formation 1. A card picked with Equip goes to the next slot clicked.
    /// </summary>
    public class CardSelectionPanel : MainScreen.SubPanel
    {
        public HeroInventoryPanel InventoryPanel;
        public List<FormationSlot> Set1FrontRow = new List<FormationSlot>();
        public List<Toggle> BattleFormationToggles = new List<Toggle>();

        public HeroCardItem SelectedCard { get; set; }
        public UserHeroData EquippingHero { get; set; }

        public override void GettingFocus()
        {
        }

        public override void LostFocus()
        {
            SelectedCard = null;
            EquippingHero = null;
        }
    }

    /// <summary>
    /// One slot per hero card the user owns, built when the panel starts; each hero data refresh
    /// adds the slot of a new hero and points the others at the hero data as it now stands.
    /// </summary>
    public class HeroInventoryPanel : MonoBehaviour
    {
        public List<HeroInventorySlot> Slots = new List<HeroInventorySlot>();

        private void Start()
        {
            ShowHeroes();
            ClientUserDataManager.Instance.UserHeroDataRefreshed += ShowHeroes;
        }

        private void OnDestroy()
        {
            ClientUserDataManager.Instance.UserHeroDataRefreshed -= ShowHeroes;
        }

        private void ShowHeroes()
        {
            foreach (var hero in ClientUserDataManager.Instance.UserData.InventoryHeroes)
            {
                var slot = Slots.FirstOrDefault(s => s.ItemHero.Hero.HeroId == hero.HeroId);
                if (slot == null)
                {
                    slot = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/MainScreen/HeroInventorySlot", gameObject, Vector2.zero).GetComponent<HeroInventorySlot>();
                    Slots.Add(slot);
                }
                slot.ItemHero.Hero = hero;
            }
        }
    }

    public class HeroInventorySlot : MonoBehaviour
    {
        public HeroCardItem ItemHero;
    }

    public class HeroCardItem : MonoBehaviour
    {
        public UserHeroData Hero;
        public Button ButtonInfo;

        private void Start()
        {
            ButtonInfo.onClick.AddListener(OnButtonInfoClicked);
        }

        private CardSelectionPanel Panel => GetComponentInParent<CardSelectionPanel>();

        public void OnClicked()
        {
            Panel.SelectedCard = this;
        }

        public void OnButtonEquipClicked()
        {
            Panel.EquippingHero = Hero;
        }

        public void OnButtonInfoClicked()
        {
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<HeroDetailsPopup>("HeroDetailsPopup/Screen", popup => popup.HeroData = Hero));
        }
    }

    public class FormationSlot : MonoBehaviour
    {
        public UserHeroData Hero { get; private set; }

        public void OnEquipHeroCardClicked()
        {
            var panel = GetComponentInParent<CardSelectionPanel>();
            if (panel.EquippingHero == null)
            {
                return;
            }
            Hero = panel.EquippingHero;
            panel.EquippingHero = null;
        }
    }
}
