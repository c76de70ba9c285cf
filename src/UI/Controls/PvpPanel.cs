/*
 * Empty sub-panel: both focus hooks it must provide are overridden to do nothing.
 */
using static SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class PvpPanel : SubPanel
    {
        public override void GettingFocus()
        {
        }

        public override void LostFocus()
        {
        }
    }
}
