/*
 * Binds one profile module to a row made of a toggle and a name label. Setup copies the module's
 * on/off state and name into the widgets, then subscribes to the toggle so that later user changes
 * write back into the module.
 */
namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    using SellaRo.Assets.Scripts.Client.Profile;

    using TMPro;

    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class InGameProfileModulePanel : MonoBehaviour
    {
        public Toggle Toggle;

        public TMP_Text NameText;

        private InGameProfileModule _module;

        public void Setup(InGameProfileModule module)
        {
            this._module = module;

            // The toggle's state is set before the listener is added, so this first assignment
            // does not call back into the module.
            this.Toggle.isOn = this._module.SwitchedOn;
            this.NameText.text = this._module.Name;
            this.Toggle.onValueChanged.AddListener(this.OnToggleValueChanged);
        }

        private void OnToggleValueChanged(bool isOn)
        {
            if (this._module != null)
            {
                this._module.SwitchedOn = isOn;
            }
        }
    }
}
