/*
 * Collects free-text feedback and sends it to the server, keeping unsent text as a draft between
 * openings. The draft is static, so it is shared by every instance of this screen and outlives any
 * single one. Submitting blocks escape while the request is pending, shows a loading circle bound
 * to that request, and reopens escape on either reply.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class FeedbackScreen : EscapableScreen
    {
        /// <summary>
        /// Restored into the input on Start, saved on Close, and cleared by Clear All or a
        /// successful submit; a failed submit leaves it unchanged.
        /// </summary>
        private static string DraftContent = string.Empty;

        public TMP_InputField TextInput;

        public Button ButtonSubmit;

        public Button ButtonClose;

        public Button ButtonClearAllText;

        public int CharacterLimit = 450;

        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        private void Start()
        {
            ButtonSubmit.onClick.AddListener(OnButtonSubmitClicked);
            ButtonClose.onClick.AddListener(OnButtonCloseClicked);
            ButtonClearAllText.onClick.AddListener(OnButtonClearAllTextClicked);

            TextInput.text = DraftContent;
            // Gives the input focus so the user can type straight away.
            TextInput.Select();

            TextInput.characterLimit = CharacterLimit;
        }

        private void OnButtonClearAllTextClicked()
        {
            TextInput.text = string.Empty;
            DraftContent = string.Empty;
        }

        private void OnButtonCloseClicked()
        {
            // Closing keeps the typed text as the draft; a successful submit clears it.
            DraftContent = TextInput.text;
            ScreenStack.Instance.RemoveScreen(this);
        }

        private void OnButtonSubmitClicked()
        {
            // Escape stays blocked until a success or error reply arrives, so the screen cannot be
            // dismissed mid-request.
            CanEscape = false;

            var message = new SubmitUserFeedbackMessage(
                new SubmitUserFeedbackMessage.RequestData
                {
                    Content = TextInput.text,
                    UserId = ClientUserDataManager.Instance.UserData.UserId
                });

            var pendingAction = HttpMessageManager
                .SendHttpMessage<SubmitUserFeedbackMessage.RequestData, SubmitUserFeedbackMessage.ResponseData>(
                    message,
                    response =>
                    {
                        CanEscape = true;
                        DraftContent = string.Empty;
                        // The screen itself is removed only when the user confirms this popup.
                        ScreenStack.Instance.PopupNoCloseButton("Thank you very much for submitting feedback!", "UI.Common.OK", () =>
                        {
                            ScreenStack.Instance.RemoveScreen(this);
                        });
                    },
                    (error, errorDetails) =>
                    {
                        // On failure the screen stays open with the typed text still in the input,
                        // so the user can retry.
                        CanEscape = true;
                        ScreenStack.Instance.PopupNoCloseButton(
                            error,
                            "UI.Common.OK");
                    });
            // The loading circle is tied to the pending request.
            LoadingCircle.Create(
                "Menu",
                "Common/Controls/LoadingCircle",
                pendingAction);
        }
    }
}
