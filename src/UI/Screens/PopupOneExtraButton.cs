/*
 * Popup with a second button whose label is localized the same way as the close label. Pressing it
 * sets a flag before removal. The fadeout override uses that flag to raise either
 * ExtraButtonClicked or the base Close event, never both.
 */
using System;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine.UI;
using SmartLocalization;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    [ScreenLogic.AssetBundle("UICommon")]
    internal class PopupOneExtraButton : Popup
    {
        public string ExtraButtonText;
        public Button ExtraButton;
        public event Action ExtraButtonClicked;
        public TMP_Text TheButtonTextBox;

        private bool _extraButtonClicked = false;

        protected override void Start()
        {
            base.Start();

            string textValue = LanguageManager.Instance.GetTextValue(ExtraButtonText);

            if (string.IsNullOrEmpty(textValue))
            {
                TheButtonTextBox.text = ExtraButtonText;
            }
            else
            {
                TheButtonTextBox.text = textValue;
            }

            ExtraButton.onClick.AddListener(this.OnExtraButtonClicked);
        }

        private void OnExtraButtonClicked()
        {
            // The flag is read in OnAfterFadeout, which picks the event to raise once the screen
            // is gone. Like the close button, it is ignored once the popup is closing.
            if (_closing)
            {
                return;
            }

            _closing = true;
            _extraButtonClicked = true;
            ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
        }

        /// <summary>
        /// Does not call the base override, so Close is raised through OnClose only when the extra
        /// button was not pressed.
        /// </summary>
        protected override void OnAfterFadeout()
        {
            if (_extraButtonClicked)
            {
                if (this.ExtraButtonClicked != null)
                {
                    this.ExtraButtonClicked();
                }
            }
            else
            {
                this.OnClose();
            }
        }
    }
}
