using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
    /// <summary>A button that can look disabled while it still takes clicks.</summary>
    public class MyButton : Button
    {
        private static readonly Color DisabledColor = new Color(0.5f, 0.5f, 0.5f);

        /// <summary>Enables or disables the button and makes it look so.</summary>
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
            var image = GetComponent<Image>();
            if (image != null)
            {
                image.color = disabled ? DisabledColor : Color.white;
            }
        }
    }
}
