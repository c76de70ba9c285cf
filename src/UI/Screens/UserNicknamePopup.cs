/*
 * Asks the player for a nickname of at most 15 characters and sends it to the server with
 * SetUserNicknameMessage under a loading circle. A successful reply copies the sent name into the
 * local user data; on either result Finished is raised and the popup closes. The close button
 * removes the popup without sending anything or raising Finished.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens {
    public class UserNicknamePopup : ScreenLogic {

        public event System.Action Finished;
        public InputField InputField;
        public Button ButtonOk;
        public Button ButtonClose;

        

        private void Start() {
            ButtonOk.onClick.AddListener(OnButtonOkClicked);
            ButtonClose.onClick.AddListener(()=> {ScreenStack.Instance.RemoveScreen(this);});
            // The limit only caps typing; the text is sent as-is, so an empty field sends an empty
            // nickname.
            InputField.characterLimit = 15;

        }

        private void OnButtonOkClicked() {
            var playerData = ClientUserDataManager.Instance.UserData;
            var nickname = InputField.text;
            var request =
                new SetUserNicknameMessage(new SetUserNicknameMessage.RequestData {
                    UserId = playerData.UserId,
                    Nickname = nickname
                });
            var pendingAction = HttpMessageManager.SendHttpMessage<SetUserNicknameMessage.RequestData, SetUserNicknameMessage.ResponseData> (request, (SetUserNicknameMessage.ResponseData response) => {
                if (!response.Result) {
                    Debug.LogError(response.ErrorMessage);
                }
                else {
                    // Stores the value that was sent, not the field's text when the reply arrives.
                    ClientUserDataManager.Instance.UserData.PlayerNickname = nickname;
                }

                // Raised after a failed reply too, so a listener must read PlayerNickname to learn
                // whether it changed.
                Finished?.Invoke();
                ScreenStack.Instance.RemoveScreen(this);
            });
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }

        protected override void OnAfterFadein() {
            base.OnAfterFadein();
            // Giving the field focus after the fade-in lets the player start typing without
            // tapping it first.
            InputField.Select();
            InputField.ActivateInputField();
        }
    }
}
