using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
    /// <summary>
    /// A button that can look disabled and still be clicked, so the click can tell the player why.
    /// Its own interactable also sets the look.
    /// </summary>
    public class MyButton : Button
    {
        public bool VisuallyDisabled { get; private set; }

        public new bool interactable
        {
            get { return base.interactable; }
            set
            {
                base.interactable = value;
                VisuallyDisable(!value);
            }
        }

        public void VisuallyDisable(bool disabled)
        {
            VisuallyDisabled = disabled;
        }
    }
}
