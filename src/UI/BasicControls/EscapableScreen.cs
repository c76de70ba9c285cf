using Scripts.Client.UI.BasicControls;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
    /// <summary>A screen that the back key closes once it allows it.</summary>
    public class EscapableScreen : ScreenLogic
    {
        public bool CanEscape { get; set; }

        public virtual void Escape()
        {
            ScreenStack.Instance.RemoveScreen(this);
        }
    }
}
