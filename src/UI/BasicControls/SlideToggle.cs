using System;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
    /// <summary>An on/off switch flipped by tapping it; setting IsOn from code raises nothing.</summary>
    [RequireComponent(typeof(Button))]
    public class SlideToggle : MonoBehaviour
    {
        public bool IsOn { get; set; }

        public event Action<bool> OnValueChanged;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() =>
            {
                IsOn = !IsOn;
                if (OnValueChanged != null)
                {
                    OnValueChanged(IsOn);
                }
            });
        }
    }
}
