/*
 * Removes itself before the ad plays, so the ad's result goes to the static OnAdShown, which needs
 * no screen instance. A finished ad sends ClaimFreeGiftMessage. On success the server's rewards
 * are pushed into a PurchaseSuccessScreen. A refusal shows the server's message in an OK popup,
 * and a network failure shows the network-error popup.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.UI.BasicControls;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    /// <summary>
    /// Asks whether to watch an ad for the free gift. Yes plays a rewarded ad; one watched to the
    /// end claims the gift from the server and shows it. No closes the screen.
    /// </summary>
    public class WatchAdsConfirmScreen : EscapableScreen
    {
        public Button ButtonYes;
        public Button ButtonNo;

        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        private void Start()
        {
            ButtonYes.onClick.AddListener(OnButtonYesClicked);
            ButtonNo.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));
        }

        private void OnButtonYesClicked()
        {
            ScreenStack.Instance.RemoveScreen(this);
            Advertisement.Show("rewardedVideo", new ShowOptions {resultCallback = OnAdShown});
        }

        private static void OnAdShown(ShowResult result)
        {
            // A skipped or failed ad claims nothing and shows nothing.
            if (result != ShowResult.Finished) return;
            var userData = ClientUserDataManager.Instance.UserData;
            var pendingAction = HttpMessageManager.SendHttpMessage(
                new ClaimFreeGiftMessage(new ClaimFreeGiftMessage.RequestData {UserId = userData.UserId}),
                response =>
                {
                    // The countdown is taken before Result is checked, so even a refused claim
                    // updates the wait to the server's value.
                    userData.FreeGiftCountDown = response.FreeGiftCountDown;
                    if (!response.Result)
                    {
                        ScreenStack.Instance.PopupNoCloseButton(response.ErrorMessage, "UI.Common.OK");
                        return;
                    }
                    ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<PurchaseSuccessScreen>(
                        "Screens/PurchaseSuccessScreen/Screen", screen =>
                        {
                            screen.Rewards = response.Rewards;
                            screen.RewardSource = GlobalCommon.SourceAndSinks.Unknown;
                        }));
                },
                (error, details) => ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.NetworkError", "UI.Common.OK"));
            // The pending action returned by SendHttpMessage is passed to LoadingCircle.Create,
            // the same pairing HeroLevelUpPopup.Upgrade uses.
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }
    }
}
