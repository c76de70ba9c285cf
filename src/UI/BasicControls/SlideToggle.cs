using System;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
    /// <summary>An on/off switch. Flipping its toggle raises OnValueChanged; setting IsOn in code does not.</summary>
    public class SlideToggle : MonoBehaviour
    {
        public Toggle Toggle;

        public event Action<bool> OnValueChanged;

        public bool IsOn
        {
            get { return Toggle.isOn; }
            set { Toggle.SetIsOnWithoutNotify(value); }
        }

        private void Awake()
        {
            Toggle.onValueChanged.AddListener(isOn => OnValueChanged?.Invoke(isOn));
        }
    }
}
