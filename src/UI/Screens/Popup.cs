/*
 * Base popup shown through the screen stack. Start fills the title, content and close label, and
 * each dismiss path ends by raising Close once the fadeout finishes. Content and close text are
 * looked up as localization keys and shown as raw text when the lookup comes back empty. The title
 * is shown as given and hidden when empty. Subclasses share the _closing flag so that a single
 * press starts the removal.
 */
using System;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine.UI;
using SmartLocalization;
using Scripts.Client.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    [ScreenLogic.AssetBundle("UICommon")]
    public class Popup : EscapableScreen
    {
        public TMP_Text TitleTextBox;
        public TMP_Text ContentTextBox;
        public Button ButtonClose;
        public TMP_Text ButtonCloseText;

        public event Action Close;
        public event Action AfterFadein;

        public string Title = string.Empty;
        public string Contents = "Contents";
        public string CloseText = "OK";

        /// <summary>
        /// Set by the first dismiss press so repeated clicks during the fadeout do not ask the
        /// stack to remove the screen again.
        /// </summary>
        protected bool _closing;

        protected virtual void Start()
        {
            if (string.IsNullOrEmpty(Title))
            {
                TitleTextBox.gameObject.SetActive(false);
            }
            else
            {
                TitleTextBox.gameObject.SetActive(true);
                TitleTextBox.text = Title;
            }
            
            // When the lookup returns null or empty, the value itself is taken as literal text.
            string textValue = LanguageManager.Instance.GetTextValue(Contents);

            if (string.IsNullOrEmpty(textValue))
            {
                ContentTextBox.text = Contents;
            }
            else
            {
                ContentTextBox.text = textValue;
            }

            if (ButtonCloseText != null)
            {
                string textValueCloseText = LanguageManager.Instance.GetTextValue(CloseText);

                if (string.IsNullOrEmpty(textValueCloseText))
                {
                    ButtonCloseText.text = CloseText;
                }
                else
                {
                    ButtonCloseText.text = textValueCloseText;
                }
            }

            ButtonClose.onClick.AddListener(this.OnCloseClicked);
        }

        private void OnCloseClicked()
        {
            if (_closing)
            {
                return;
            }

            _closing = true;
            ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
        }

        protected override void OnAfterFadein()
        {
            if (AfterFadein != null)
            {
                AfterFadein();
            }

            // Escape is enabled only after the fade-in completes and after AfterFadein subscribers
            // have run.
            CanEscape = true;
        }

        protected override void OnAfterFadeout()
        {
            this.OnClose();
        }

        protected virtual void OnClose()
        {
            if (this.Close != null)
            {
                this.Close();
            }
        }
    }
}
