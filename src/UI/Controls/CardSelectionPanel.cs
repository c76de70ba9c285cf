using SellaRo.Assets.Scripts.Client.UI.Screens;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>The hero inventory tab, at SubPanels index 1.</summary>
    public class CardSelectionPanel : MainScreen.SubPanel
    {
        public override void GettingFocus()
        {
        }

        public override void LostFocus()
        {
        }
    }
}
