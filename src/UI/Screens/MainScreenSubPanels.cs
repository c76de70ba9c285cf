/*
 * Part of MainScreen: the sub-panel enum, plus typed lookups into SubPanels, either by the enum's
 * index or by the first panel of a given type.
 */
using System.Linq;
using SellaRo.Assets.Scripts.Client.UI.Controls;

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

        public T GetSubPanel<T>(SubPanelTypes panel) where T : SubPanel
        {
            return GetSubPanel<T>((int)panel);
        }

        public T GetSubPanel<T>() where T : SubPanel
        {
            // Gives null when no panel is of type T.
            return SubPanels.OfType<T>().FirstOrDefault();
        }
    }
}
