using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
    /// <summary>The shop's scroll view; its pages swap the content it scrolls.</summary>
    public class ScrollRectEx : ScrollRect
    {
    }
}
