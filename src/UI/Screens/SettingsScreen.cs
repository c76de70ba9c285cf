/*
 * Drives a settings screen whose handlers are all wired in Start: sound and music toggles,
 * language flag, nickname and portrait popups, tutorials, purchase restore, and linking with
 * Facebook and Google Play Games. Two cached login flags decide what each account button does when
 * pressed and which label it shows. A third flag, polled by a coroutine, keeps a loading circle up
 * until a purchase restore reports back. Facebook linking and Google Play account switching each
 * ask the server first through HttpMessageManager. A Google Play switch ends by reloading the
 * title scene with relogin data set on TitleSceneStartup and StartupScreen.
 */
using SellaRo.Assets.Scripts.Client.FacebookUtils;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Scripts.Client.UI.BasicControls;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.Common;
using Scripts.Client.Common;
using Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Audio;
using Facebook.Unity;
using SellaRo.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Client.SceneStartup;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using GooglePlayGames;
using SmartLocalization;
using Assets.SmartLocalization;
using Assets.SmartLocalization.Scripts.uGUI;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using TMPro;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
	/// <summary>
	/// A screen on the ScreenStack that is removed by its close button, or by itself once a
	/// purchase restore finishes.
	/// </summary>
	public class SettingsScreen : EscapableScreen
	{
		public Button ButtonClose;
		public SlideToggle SfxSwitch;
		public SlideToggle MusicSwitch;
        public Button ButtonFacebook;
        public LocalizedTmpText ButtonFacebookText;
        public Button ButtonGooglePlayGames;
        public LocalizedTmpText ButtonGooglePlayGamesText;
        public GameObject GooglePlayPanel;
        public MyButton ButtonAppInvite;
        public LocalizedTmpText AppInviteText;
        public Text PlayerNickname;
        public Button ButtonSetNickname;
        public Button ButtonSetPortrait;
        public Image UserPortrait;
        public Button ButtonViewTutorials;
        public Button ButtonRestorePurchases;
        public GameObject RestorePurchasesPanel;
        public TMP_Text ClientVersionText;
        public Button ButtonChangeLanguage;
        public Image Flag;

        /// <summary>
        /// Cached Facebook link state, read in Start. It becomes true only after the server
        /// confirms the link in OnConnectToFacebookSuccess, and false on logout through the button.
        /// </summary>
        bool _facebookSessionValid;
        /// <summary>
        /// Cached Google Play sign-in state. It picks between sign-out and authenticate in
        /// OnButtonGooglePlayGamesClicked and is reset whenever a sign-out or failed authentication
        /// happens.
        /// </summary>
        bool _googlePlayLoggedIn;

        /// <summary>
        /// Stays true while a restore is in flight. WaitForRestorePurchases polls it and
        /// OnRestorePurchaseFinished clears it.
        /// </summary>
        bool _waitForRestorePurchases;

        void OnEnable()
        {
            // Subscribes on enable and unsubscribes on disable, so the LanguageManager singleton
            // only calls back into this screen while it is active.
            LanguageManager.Instance.OnChangeLanguage += OnLanguageChanged;
        }

        void OnDisable()
        {
            LanguageManager.Instance.OnChangeLanguage -= OnLanguageChanged;
        }

        // Use this for initialization
        private void Start()
		{
            // The Google Play label reflects whatever authentication state the Social platform
            // already has when the screen opens.
            _googlePlayLoggedIn = Social.Active.localUser.authenticated;
            GooglePlayPanel.SetActive(true);
            ButtonGooglePlayGames.onClick.AddListener(OnButtonGooglePlayGamesClicked);
            ButtonGooglePlayGamesText.TextKey = _googlePlayLoggedIn ? "UI.Common.Connected" : "UI.Common.Disconnected";

            _facebookSessionValid = MyFacebookManager.Instance.IsSessionValid();
            ButtonFacebookText.TextKey = _facebookSessionValid ? "UI.Common.Connected" : "UI.Common.Disconnected";
            ButtonAppInvite.onClick.AddListener(OnAppInviteClicked);
            // The invite button is greyed out while Facebook is unlinked. OnAppInviteClicked still
            // checks the session and explains with a popup.
            ButtonAppInvite.VisuallyDisable(!_facebookSessionValid);
            // InviteText2 is shown once the user has already been rewarded for inviting friends,
            // otherwise InviteText1.
            AppInviteText.TextKey = ClientUserDataManager.Instance.UserData.FacebookInvitedFriends ? "UI.SettingsScreen.InviteText2" : "UI.SettingsScreen.InviteText1";
            ButtonFacebook.onClick.AddListener(OnButtonFacebookClicked);

            ButtonClose.onClick.AddListener (() => ScreenStack.Instance.RemoveScreen (this));
            ButtonSetNickname.onClick.AddListener(OnSetNicknameClicked);
            ButtonViewTutorials.onClick.AddListener(OnViewTutorialsClicked);

            ButtonRestorePurchases.onClick.AddListener(OnRestorePurchasesClicked);

            // Each toggle's start state is set before its handler is attached, so this assignment
            // cannot reach OnSfxSwitched or OnMusicSwitched. Any volume above zero counts as on.
            SfxSwitch.IsOn = SFXPlayer.Instance.OverallVolume > 0;
            SfxSwitch.OnValueChanged += OnSfxSwitched;
            MusicSwitch.IsOn = MusicTrackPlayer.Instance.Volume > 0;
            MusicSwitch.OnValueChanged += OnMusicSwitched;
            
            PlayerNickname.text = ClientUserDataManager.Instance.UserData.PlayerNickname;

            // The {3} slot receives string.Empty, so nothing follows the build number. For
            // example, major 2, minor 5, build 130 and user 77 give "UserId 77, Client Version
            // 1.2.5(130)".
            ClientVersionText.text = string.Format("UserId {4}, Client Version 1.{0}.{1}({2}){3}", ClientVersion.MajorVersion, ClientVersion.MinorVersion, ClientVersion.BuildNumber, string.Empty, ClientUserDataManager.Instance.UserData.UserId);

            UserPortrait.overrideSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", UserPortraitCommon.GetUserPortraitName(ClientUserDataManager.Instance.UserData.PortraitId));
            ButtonSetPortrait.onClick.AddListener(OnButtonSetPortraitClicked);

            // The flag sprite path is built from the enum value's name, under
            // Common/Textures/Flags in the Menu bundle.
            var language = GetPlayerLanguagePreference();
            Flag.sprite = ResourceManager.LoadAsset<Sprite>("Menu", string.Format("Common/Textures/Flags/{0}", language));
            ButtonChangeLanguage.onClick.AddListener(OnButtonChangeLanguageClicked);
        }

        /// <summary>
        /// Reloads the flag after a language change, which can come from the LanguageScreen pushed
        /// by OnButtonChangeLanguageClicked. It repeats the lookup done in Start.
        /// </summary>
        private void OnLanguageChanged (LanguageManager languageManager)
        {
            var language = GetPlayerLanguagePreference();
            Flag.sprite = ResourceManager.LoadAsset<Sprite>("Menu", string.Format("Common/Textures/Flags/{0}", language));
        }

        /// <summary>
        /// Maps the "CurrentLanguage" preference to a language enum through
        /// LanguageScreen.AvailableLanguageMap. A missing preference reads as "en", and a stored
        /// code absent from the map (say "xx") falls back to English rather than throwing on the
        /// dictionary lookup.
        /// </summary>
        global::Common.Assets.Scripts.Common.GlobalCommon.AvailableLanguage GetPlayerLanguagePreference()
        {
            var storedLanguage = PlayerPrefs.GetString("CurrentLanguage", "en");
            if (LanguageScreen.AvailableLanguageMap.ContainsKey(storedLanguage))
            {
                return LanguageScreen.AvailableLanguageMap[storedLanguage];
            }
            else
            {
                return global::Common.Assets.Scripts.Common.GlobalCommon.AvailableLanguage.English;
            }
        }

        void OnButtonSetPortraitClicked()
        {
            // The setup delegate runs on the pushed popup, so a portrait change can call back into
            // this screen.
            StartCoroutine(ScreenStack.Instance.PushScreenNew<SetUserPortraitPopup>("Screens/SetUserPortraitPopup/Screen", delegate(SetUserPortraitPopup screen)
            {
                screen.UserPortraitIdChanged = OnUserPortraitIdChanged;
            }));
        }

        void OnButtonChangeLanguageClicked()
        {
            StartCoroutine(ScreenStack.Instance.PushScreenNew<LanguageScreen>("Screens/LanguageScreen/Screen"));
        }

        /// <summary>
        /// Reloads the portrait sprite for the new id and refreshes the main screen's social panel
        /// so both views show the same portrait.
        /// </summary>
        void OnUserPortraitIdChanged(int newUserPortraitId)
        {
            UserPortrait.overrideSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", UserPortraitCommon.GetUserPortraitName(newUserPortraitId));
            MainScreen.Instance.GetSubPanel<SocialPanel>(MainScreen.SubPanelTypes.Social).RefreshUserInfo();
        }

        void OnButtonFeedbackClicked()
        {
            StartCoroutine(ScreenStack.Instance.PushScreenNew<FeedbackScreen>("Screens/FeedbackScreen/Screen"));
        }

        void OnSetNicknameClicked()
        {
            // Prefills the popup with the current nickname. OnUserNicknameChanged rereads the name
            // from user data rather than from the popup.
            StartCoroutine(ScreenStack.Instance.PushScreenNew<UserNicknamePopup>("Screens/UserNicknamePopup/Screen", delegate (UserNicknamePopup popup)
            {
                popup.InputField.text = ClientUserDataManager.Instance.UserData.PlayerNickname;
                popup.Finished += OnUserNicknameChanged;
            }));
        }

        void OnUserNicknameChanged()
        {
            PlayerNickname.text = ClientUserDataManager.Instance.UserData.PlayerNickname;
            MainScreen.Instance.GetSubPanel<SocialPanel>(MainScreen.SubPanelTypes.Social).RefreshUserInfo();
        }

        void OnViewTutorialsClicked()
        {
            // Runs the push coroutine on ScreenStack instead of this screen, so it keeps going
            // even if this screen's object is disabled or destroyed meanwhile.
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<TutorialListScreen>("Screens/TutorialListScreen/Screen"));
        }


        void OnRestorePurchasesClicked()
        {
            // Before the purchaser is initialized, the click does nothing: no restore, no loading
            // circle.
            if (!UnityPurchaser.Instance.Initialized)
            {
                return;
            }
            // The flag is raised before the restore starts, so the reset in
            // OnRestorePurchaseFinished is what ends the wait coroutine below.
            _waitForRestorePurchases = true;
            UnityPurchaser.Instance.RestorePurchase(OnRestorePurchaseFinished);

            ButtonRestorePurchases.interactable = false;
            // The pending action wraps the polling coroutine and is handed to LoadingCircle.Create
            // together with the circle's asset path.
            var pendingAction = PendingAction.CreateNew("Wait For Restore Purchases", WaitForRestorePurchases);
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }
        
        /// <summary>
        /// Yields one frame at a time until OnRestorePurchaseFinished clears
        /// _waitForRestorePurchases. The pending action that wraps it therefore lasts as long as
        /// the restore.
        /// </summary>
        private System.Collections.IEnumerator WaitForRestorePurchases()
        {
            while (_waitForRestorePurchases)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Runs on success or failure: it ends the wait, re-enables the button, shows the matching
        /// message, then closes this settings screen.
        /// </summary>
        void OnRestorePurchaseFinished(bool success)
        {
            _waitForRestorePurchases = false;
            ButtonRestorePurchases.interactable = true;
            ScreenStack.Instance.PopupNoCloseButton(success ? "ErrorMessage.RestorePurchaseSuccess" : "ErrorMessage.RestorePurchaseFailed", "UI.Common.OK");
            ScreenStack.Instance.RemoveScreen(this);
        }

		void OnTestShareClicked()
		{
            if (!MyFacebookManager.Instance.IsSessionValid())
            {
                return;
            }

            
        }

        /// <summary>
        /// Checks the live Facebook session rather than _facebookSessionValid. Invite errors are
        /// only written to the in-game debug log.
        /// </summary>
        void OnAppInviteClicked()
        {
            if (!MyFacebookManager.Instance.IsSessionValid())
            {
                ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.LoginFacebookFirst", "UI.Common.OK");
                return;
            }

            MyFacebookManager.Instance.ShowAppRequest(OnAppInviteSuccess,
                delegate(string error)
                {
                    SellaRo.Assets.Scripts.Common.InGameDebugManager.Instance.Append(error);
                });
        }

        /// <summary>
        /// After a successful invite dialog, the server is asked for invite rewards for this user
        /// id. A loading circle tracks the request.
        /// </summary>
        void OnAppInviteSuccess(string result)
        {
            SellaRo.Assets.Scripts.Common.InGameDebugManager.Instance.Append(result);
            var message = new SellaRo.Assets.Scripts.Common.HttpMessages.PlayerInviteFacebookFriendsMessage(new SellaRo.Assets.Scripts.Common.HttpMessages.PlayerInviteFacebookFriendsMessage.RequestData
                {
                    UserId = ClientUserDataManager.Instance.UserData.UserId
                }
            );
            var pendingAction = HttpMessageManager.SendHttpMessage<SellaRo.Assets.Scripts.Common.HttpMessages.PlayerInviteFacebookFriendsMessage.RequestData, SellaRo.Assets.Scripts.Common.HttpMessages.PlayerInviteFacebookFriendsMessage.ResponseData>(message, OnGetInviteRewardsSuccess
            );
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }

        /// <summary>
        /// Only a positive diamond reward updates local state. It logs an analytics currency event,
        /// adds the diamonds, marks friends as invited, switches to InviteText2 and pushes the
        /// reward screen. A reward of zero leaves everything unchanged.
        /// </summary>
        void OnGetInviteRewardsSuccess(SellaRo.Assets.Scripts.Common.HttpMessages.PlayerInviteFacebookFriendsMessage.ResponseData response)
        {
            if (response.DiamondRewards > 0)
            {
                AnalyticsEventHelper.CurrencyEvent(global::Common.Assets.Scripts.Common.GlobalCommon.SourceAndSinks.Source_FacebookInviteFriend, global::Common.Assets.Scripts.Common.GlobalCommon.CurrencyType.Diamond, response.DiamondRewards);
                ClientUserDataManager.Instance.UserData.InventoryData.Diamond += response.DiamondRewards;
                ClientUserDataManager.Instance.UserData.FacebookInvitedFriends = true;
                AppInviteText.TextKey = "UI.SettingsScreen.InviteText2";

                StartCoroutine(ScreenStack.Instance.PushScreenNew<FacebookInviteRewardScreen>("Screens/FacebookInviteRewardScreen/Screen"));
            }
        }

		/// <summary>
		/// Toggles on the cached flag. Logging out takes effect at once. A successful login does
		/// not set the flag; it only starts the server link in OnLoginFacebookSuccess.
		/// </summary>
		void OnButtonFacebookClicked()
		{
            if (_facebookSessionValid)
            {
                MyFacebookManager.Instance.Logout();
                _facebookSessionValid = false;
                ButtonFacebookText.TextKey = "UI.Common.Disconnected";
                ButtonAppInvite.VisuallyDisable(true);
            }
            else
            {
                MyFacebookManager.Instance.Login(() =>
                {
                    OnLoginFacebookSuccess();
                }, (string error) =>
                {
                    OnLoginError(error);
                });
            }
		}

        /// <summary>
        /// When signed in, the click signs out of Play Games. Otherwise it starts authentication,
        /// and GooglePlayAuthenticated handles the result.
        /// </summary>
        void OnButtonGooglePlayGamesClicked()
        {
            if (_googlePlayLoggedIn)
            {
                PlayGamesPlatform platform = Social.Active as PlayGamesPlatform;
                platform.SignOut();
                _googlePlayLoggedIn = false;
                ButtonGooglePlayGamesText.TextKey = "UI.Common.Disconnected";
            }
            else
            {
                // Login
                Social.Active.localUser.Authenticate(GooglePlayAuthenticated);
            }
        }

        /// <summary>
        /// Handles a Google Play authentication result. It records success or failure in the
        /// "AuthenticationFailedOnAndroid" preference (0 or 1) and logs the user to the debug log.
        /// It then compares the user's stored platform id with the signed-in id.
        /// </summary>
        void GooglePlayAuthenticated(bool success)
        {
           if (success)
            {
                PlayerPrefs.SetInt("AuthenticationFailedOnAndroid", 0);
                PlayerPrefs.Save();

                var user = Social.Active.localUser;
                SellaRo.Assets.Scripts.Common.InGameDebugManager.Instance.Append("Google Play user authentication success!");
                SellaRo.Assets.Scripts.Common.InGameDebugManager.Instance.Append("Google Play full user id is " + user.id);
                SellaRo.Assets.Scripts.Common.InGameDebugManager.Instance.Append("Google Play user name is " + user.userName);
                SellaRo.Assets.Scripts.Common.InGameDebugManager.Instance.Append("Google Play user state is " + user.state);

                _googlePlayLoggedIn = true;
                ButtonGooglePlayGamesText.TextKey = "UI.Common.Connected";
                // First branch: no platform id is stored yet. The server checks whether the
                // signed-in id already belongs to another account before this client takes it.
                if (ClientUserDataManager.Instance.UserData.PlatformSpecificUserId == string.Empty)
                {
                    var message = new CheckForExistingPlatformSpecificUserMessage(new CheckForExistingPlatformSpecificUserMessage.RequestData
                        {
                            UserId = ClientUserDataManager.Instance.UserData.UserId,
                            PlatformSpecificUserId = user.id
                        }
                        );
                    var pendingAction = HttpMessageManager.SendHttpMessage<CheckForExistingPlatformSpecificUserMessage.RequestData, CheckForExistingPlatformSpecificUserMessage.ResponseData>(message, delegate(CheckForExistingPlatformSpecificUserMessage.ResponseData response)
                        {
                            // The id is unclaimed, so the title scene is reloaded with this
                            // platform id set for the relogin.
                            if (!response.UserExisted)
                            {
                                TitleSceneStartup.Relogin = true;
                                StartupScreen.PlatformSpecificUserId = user.id;
                                LevelTransition.LoadLevel("TitleScene", "LoadingScene", new List<string>(), new List<string>());
                            }
                            else
                            {
                                // The id already has an account. The popup's first callback undoes
                                // the sign-in and resets the label. The second switches to that
                                // account by reloading the title scene with the id.
                                ScreenStack.Instance.PopupExtraButton("ErrorMessage.ReplaceCurrentAccountWarning", "UI.Common.Cancel", "UI.Common.OK", delegate
                                    {
                                        PlayGamesPlatform platform = Social.Active as PlayGamesPlatform;
                                        platform.SignOut();
                                        _googlePlayLoggedIn = false;
                                        ButtonGooglePlayGamesText.TextKey = "UI.Common.Disconnected";
                                    },
                                    delegate
                                    {
                                        TitleSceneStartup.Relogin = true;
                                        StartupScreen.PlatformSpecificUserId = user.id;
                                        LevelTransition.LoadLevel("TitleScene", "LoadingScene", new List<string>(), new List<string>());
                                    });
                            }
                        }, OnCheckExistingGooglePlayUserNetworkError /* Don't log if network error */);
                        LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
                }
                else if (ClientUserDataManager.Instance.UserData.PlatformSpecificUserId != user.id)
                {
                    var message = new CheckForExistingPlatformSpecificUserMessage(new CheckForExistingPlatformSpecificUserMessage.RequestData
                        {
                            UserId = ClientUserDataManager.Instance.UserData.UserId,
                            PlatformSpecificUserId = user.id
                        }
                        );
                    var pendingAction = HttpMessageManager.SendHttpMessage<CheckForExistingPlatformSpecificUserMessage.RequestData, CheckForExistingPlatformSpecificUserMessage.ResponseData>(message, delegate(CheckForExistingPlatformSpecificUserMessage.ResponseData response)
                        {
                            if (!response.UserExisted)
                            {
                                // Setting "UserIdPlayerPref" to -1 and flagging a first-time start
                                // make the reload begin as a new account tied to the new platform
                                // id.
                                PlayerPrefs.SetInt("UserIdPlayerPref", -1);
                                PlayerPrefs.Save();
                                StartupScreen.SetFirstTimeEver(true);
                                TitleSceneStartup.Relogin = true;
                                StartupScreen.PlatformSpecificUserId = user.id;
                                LevelTransition.LoadLevel("TitleScene", "LoadingScene", new List<string>(), new List<string>());
                            }
                            else
                            {
                                // An existing account on the new id gets an informational popup.
                                // Its callback also resets "UserIdPlayerPref" to -1 and reloads,
                                // but does not set the first-time flag.
                                ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.YouCanSwitchAccountLater", "UI.Common.OK",
                                    delegate
                                        {
                                            PlayerPrefs.SetInt("UserIdPlayerPref", -1);
                                            PlayerPrefs.Save();
                                            TitleSceneStartup.Relogin = true;
                                            StartupScreen.PlatformSpecificUserId = user.id;
                                            LevelTransition.LoadLevel("TitleScene", "LoadingScene", new List<string>(), new List<string>());
                                        });
                            }
                        }, OnCheckExistingGooglePlayUserNetworkError /* Don't log if network error */);
                    LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
                }
            }
            else
            {
                // A failed authentication leaves the label unchanged; it only stores the failure
                // flag and clears the cached state.
                PlayerPrefs.SetInt("AuthenticationFailedOnAndroid", 1);
                PlayerPrefs.Save();
                SellaRo.Assets.Scripts.Common.InGameDebugManager.Instance.Append("Google Play user authentication failed!");
                _googlePlayLoggedIn = false;
            }
        }

        /// <summary>
        /// Used by both server checks. When the check cannot reach the server, the sign-in is
        /// undone so the button label and cached flag match, then a network error popup is shown.
        /// </summary>
        void OnCheckExistingGooglePlayUserNetworkError(string error, string errorDetails)
        {
            PlayGamesPlatform platform = Social.Active as PlayGamesPlatform;
            platform.SignOut();
            _googlePlayLoggedIn = false;
            ButtonGooglePlayGamesText.TextKey = "UI.Common.Disconnected";
            ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.NetworkError", "UI.Common.OK");
        }
        
		void OnLogoutFacebookClicked()
		{
            MyFacebookManager.Instance.Logout();
            ButtonFacebook.interactable = true;
		}
		
		void OnLoginError(string error)
		{
			Debug.LogWarning("Facebook login error " + error);
		}
		
		/// <summary>
		/// A Facebook login alone does not link the account. The server connect runs as a pending
		/// action under a loading circle.
		/// </summary>
		void OnLoginFacebookSuccess()
        {
            var pendingAction = PendingAction.CreateNew("ConnectFacebook", DoConnectFacebook);
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
		}

        /// <summary>
        /// Sends the user id, Facebook id and access token to the server. It then yields each frame
        /// until one of the two callbacks sets the local finished flag, so the pending action and
        /// its loading circle last until the server answers.
        /// </summary>
        System.Collections.IEnumerator DoConnectFacebook()
        {
            bool finished = false;
            Debug.Log(string.Format("After facebook login success, facebook id is {0}", MyFacebookManager.Instance.UserId));

            var message = new SellaRo.Assets.Scripts.Common.HttpMessages.ConnectFacebookMessage(
                                        new SellaRo.Assets.Scripts.Common.HttpMessages.ConnectFacebookMessage.RequestData
                {
                    UserId = ClientUserDataManager.Instance.UserData.UserId,
                    FacebookId = MyFacebookManager.Instance.UserId,
                    AccessToken = MyFacebookManager.Instance.AccessToken
                });


            HttpMessageManager.SendHttpMessage<SellaRo.Assets.Scripts.Common.HttpMessages.ConnectFacebookMessage.RequestData, SellaRo.Assets.Scripts.Common.HttpMessages.ConnectFacebookMessage.ResponseData>(message, delegate(SellaRo.Assets.Scripts.Common.HttpMessages.ConnectFacebookMessage.ResponseData data)
                {
                    // On a false result, OnConnectToFacebookFailed shows an error and logs out.
                    // The cached flag stays false and the button keeps its Disconnected label.
                    if (data.Result)
                    {
                        OnConnectToFacebookSuccess();
                    }
                    else
                    {
                        OnConnectToFacebookFailed(data.ErrorMessage);
                    }
                    finished = true;
                }, delegate(string error, string errorDetails)
                {
                    // On a network error, the Facebook session is dropped, just as on a refused
                    // link.
                    ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.NetworkError", "UI.Common.OK");
                    MyFacebookManager.Instance.Logout();
                    finished = true;
                }
            );

            while (!finished)
            {
                yield return null;
            }
        }

        /// <summary>
        /// The only place the cached flag becomes true. It also enables the invite button.
        /// </summary>
        void OnConnectToFacebookSuccess()
        {
            _facebookSessionValid = true;
            ButtonFacebookText.TextKey = "UI.Common.Connected";
            ButtonAppInvite.VisuallyDisable(false);
        }

        void OnConnectToFacebookFailed(string error)
        {
            ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.ConnectToFacebookFailed", "UI.Common.OK");
            MyFacebookManager.Instance.Logout();
        }
		
		string GetStatusText(bool sessionValid, string accessToken)
		{
			if(!sessionValid)
			{
				return "Facebook is not connected";
			}
			
			
			return string.Format("Facebook is connected. Your access token is\n{0}", accessToken);
        }

        /// <summary>
        /// Escape is only allowed after the fade-in completes, so the screen cannot be dismissed
        /// while it is still appearing.
        /// </summary>
        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        /// <summary>
        /// Passes the toggle state straight to the audio player. Start derived the toggle's initial
        /// value from that player's volume.
        /// </summary>
        void OnSfxSwitched(bool isOn)
        {
            SFXPlayer.Instance.Switch(isOn);
        }

        void OnMusicSwitched(bool isOn)
        {
            MusicTrackPlayer.Instance.Switch(isOn);
        }
    }
}
