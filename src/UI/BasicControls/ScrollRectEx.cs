using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
    /// <summary>The game's scroll view.</summary>
    public class ScrollRectEx : ScrollRect
    {
    }
}
