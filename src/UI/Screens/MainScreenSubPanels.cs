using System.Linq;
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

        /// <summary>The navigation toggles share one group, as the prefab sets them up.</summary>
        private void Awake()
        {
            var group = gameObject.AddComponent<ToggleGroup>();
            foreach (var toggle in NavigationButtons)
            {
                toggle.group = group;
            }
            NavigationButtons[StartupPanelIndex].isOn = true;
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
