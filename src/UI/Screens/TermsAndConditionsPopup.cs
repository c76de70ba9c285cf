/*
 * Holds the player back until they tick the agreement toggle and press Play, while the EULA and
 * privacy-policy buttons open URLs taken from MyRemoteSettings. Pressing Play stores an agreement
 * flag in PlayerPrefs, raises UserAgreeTermsAndConditions for whoever subscribed, and closes the
 * popup.
 */
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.UI.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens {
    public class TermsAndConditionsPopup : ScreenLogic {
        [SerializeField] private Button _buttonEULA;
        [SerializeField] private Button _buttonPrivacyPolicy;
        [SerializeField] private Button _buttonPlay;
        [SerializeField] private Toggle _agreeToggle;

        public System.Action UserAgreeTermsAndConditions;

        private void Start() {
            // Every showing starts unagreed; the toggle listener added below then keeps Play's
            // interactable state equal to the toggle.
            _agreeToggle.isOn = false;
            _buttonPlay.interactable = false;

            _buttonEULA.onClick.AddListener(OnButtonEULAClicked);

            _buttonPrivacyPolicy.onClick.AddListener(OnButtonPrivacyPolicyClicked);

            _buttonPlay.onClick.AddListener(OnButtonPlayClicked);
            _agreeToggle.onValueChanged.AddListener(OnAgreeToggleValueChanged);
        }

        private void OnButtonEULAClicked() {
            Application.OpenURL(MyRemoteSettings.Url_EULA);
        }

        private void OnButtonPrivacyPolicyClicked() {
            Application.OpenURL(MyRemoteSettings.Url_CyteTecPrivacyPolicy);
        }

        private void OnButtonPlayClicked() {
            // Save writes the flag out right away instead of waiting for Unity's own save on quit.
            PlayerPrefs.SetInt("AgreeTermsAndConditions", 1);
            PlayerPrefs.Save();
            // The flag is saved and the popup closed even when nobody subscribed to the event.
            if (UserAgreeTermsAndConditions != null)
            {
                UserAgreeTermsAndConditions.Invoke();
            }

            ScreenStack.Instance.RemoveScreen(this);
        }

        private void OnAgreeToggleValueChanged(bool enable) {
            _buttonPlay.interactable = enable;
        }
    }
}
