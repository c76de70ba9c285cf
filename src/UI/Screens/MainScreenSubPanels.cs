using System.Linq;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public partial class MainScreen
    {
        /// <summary>The index of each sub-panel in SubPanels, NavigationButtons and the scroll view.</summary>
        public enum SubPanelTypes
        {
            Campaign,
            Inventory,
            Shop,
            Social,
            Pvp
        }

        /// <summary>
        /// The navigation toggles share one group, and so do the shop's page toggles, as the prefab
        /// sets them up; the prefab also holds the new player bundle entry.
        /// </summary>
        private void Awake()
        {
            var group = gameObject.AddComponent<ToggleGroup>();
            foreach (var toggle in NavigationButtons)
            {
                toggle.group = group;
            }
            NavigationButtons[StartupPanelIndex].isOn = true;
            var shop = GetSubPanel<OnlineShopPanel>();
            if (shop != null)
            {
                foreach (var toggle in new[] {shop.BundlesToggle, shop.HeroCardPackToggle, shop.ResourcesToggle, shop.DiamondPackToggle})
                {
                    toggle.group = shop.group;
                }
            }
            var entry = Placeholders.Create("NewPlayerBundleEntry");
            entry.transform.SetParent(transform, false);
            entry.AddComponent<NewPlayerBundleEntry>();
        }

        public T GetSubPanel<T>(SubPanelTypes panel) where T : SubPanel
        {
            return GetSubPanel<T>((int)panel);
        }

        public T GetSubPanel<T>() where T : SubPanel
        {
            return SubPanels.OfType<T>().FirstOrDefault();
        }
    }
}
