using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using Assets.Scripts.Client.Audio;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.Helpers;
using Assets.Scripts.Client.Common.User;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Common.App42Cloud;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using UnityEngine.SocialPlatforms;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Configs;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.Common;
using UnityEngine;
using GamePlayConfigManager = SellaRo.Assets.Scripts.Client.Common.GamePlayConfigManager;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    /// <summary>
    /// Startup flow run as one coroutine: load bundles, wait for audio, accept terms on mobile,
    /// check for update, authenticate, log in, load configs, then start the game.
    /// </summary>
    public class StartupScreen : ScreenLogic
    {
        public global::Assets.SmartLocalization.Scripts.uGUI.LocalizedTmpText LoadingText;
        public ProgressBar LoadingBar;

        /// <summary>
        /// Filled by Game Center or Google Play authentication and sent with login; it stays empty
        /// if authentication fails or is skipped.
        /// </summary>
        public static string PlatformSpecificUserId = string.Empty;

        /// <summary>
        /// Set false by callers whose bundles and audio players are already loaded, so only the
        /// later steps run again.
        /// </summary>
        [HideInInspector]
        public bool NeedLoadAssets = true;
        /// <summary>
        /// When true, platform authentication is skipped and the login reuses the
        /// PlatformSpecificUserId already stored.
        /// </summary>
        [HideInInspector]
        public bool Relogin;

        private bool _needUpdate;
        private bool _userAuthenticated;
        private bool _userAuthenticationFailedPreviouslyOnAndroid;

        /// <summary>
        /// Replaced by the login response; an empty list means no daily bonus screen is shown.
        /// </summary>
        List<ClientRewardBase> _dailyBonus = new List<ClientRewardBase>();

        private void Start()
        {
            GooglePlayGames.PlayGamesPlatform.Activate();
            UnityEngine.RemoteSettings.ForceUpdate();
        }

        protected override void OnAfterFadein()
        {
            // Runs as a pending action only after the fade-in, so the loading text and bar are
            // visible first.
            PendingAction.CreateNew("Initialize Things", InitializeAndLogin);
        }

        IEnumerator InitializeAndLogin()
        {
            if (NeedLoadAssets)
            {
                yield return ResourceManager.Initialize();

                InGameDebugManager.Instance.Append("Before load asset bundles...");
                InGameDebugManager.Instance.Append("Sfx cached " + AssetBundleManager.IsBundleCached("Sfx"));
                InGameDebugManager.Instance.Append("Music cached " + AssetBundleManager.IsBundleCached("Music"));
                InGameDebugManager.Instance.Append("GlobalCommon cached " + AssetBundleManager.IsBundleCached("GlobalCommon"));
                InGameDebugManager.Instance.Append("UICommon cached " + AssetBundleManager.IsBundleCached("UICommon"));
                InGameDebugManager.Instance.Append("Tutorials cached " + AssetBundleManager.IsBundleCached("Tutorials"));
                InGameDebugManager.Instance.Append("HeroesAndMonsters cached " + AssetBundleManager.IsBundleCached("HeroesAndMonsters"));
                InGameDebugManager.Instance.Append("Menu cached " + AssetBundleManager.IsBundleCached("Menu"));

                LoadingText.TextKey = "UI.StartupScreen.LoadingAudio";
                // Bundles load one after another; audio goes first because the SFX and music
                // players are initialized from it below.
                yield return ResourceManager.LoadAssetBundle("Sfx", null, OnProgressUpdated).Coroutine;
                yield return ResourceManager.LoadAssetBundle("Music", null, OnProgressUpdated).Coroutine;

                LoadingText.TextKey = "UI.StartupScreen.LoadingAssets";
                yield return ResourceManager.LoadAssetBundle("GlobalCommon", null, OnProgressUpdated).Coroutine;
                yield return ResourceManager.LoadAssetBundle("UICommon", null, OnProgressUpdated).Coroutine;
                yield return ResourceManager.LoadAssetBundle("Tutorials", null, OnProgressUpdated).Coroutine;

                LoadingText.TextKey = "UI.StartupScreen.LoadingHeroes";
                yield return ResourceManager.LoadAssetBundle("HeroesAndMonsters", null, OnProgressUpdated).Coroutine;

                LoadingText.TextKey = "UI.StartupScreen.LoadingUI";
                yield return ResourceManager.LoadAssetBundle("Menu", null, OnProgressUpdated).Coroutine;

                InGameDebugManager.Instance.Append("After load asset bundles...");
                InGameDebugManager.Instance.Append("Sfx cached " + AssetBundleManager.IsBundleCached("Sfx"));
                InGameDebugManager.Instance.Append("Music cached " + AssetBundleManager.IsBundleCached("Music"));
                InGameDebugManager.Instance.Append("GlobalCommon cached " + AssetBundleManager.IsBundleCached("GlobalCommon"));
                InGameDebugManager.Instance.Append("UICommon cached " + AssetBundleManager.IsBundleCached("UICommon"));
                InGameDebugManager.Instance.Append("Tutorials cached " + AssetBundleManager.IsBundleCached("Tutorials"));
                InGameDebugManager.Instance.Append("HeroesAndMonsters cached " + AssetBundleManager.IsBundleCached("HeroesAndMonsters"));
                InGameDebugManager.Instance.Append("Menu cached " + AssetBundleManager.IsBundleCached("Menu"));
                
                SFXPlayer.Instance.Initialize();
                MusicTrackPlayer.Instance.Initialize();
            }
 
            LoadingBar.gameObject.SetActive(false);

            LoadingText.TextKey = "UI.StartupScreen.Loading";
            yield return new WaitForSeconds(1);

            // The players may finish getting ready some time after Initialize, so the flow waits
            // for them before playing music.
            while (!SFXPlayer.Instance.Ready)
            {
                yield return null;
            }

            while (!MusicTrackPlayer.Instance.Ready)
            {
                yield return null;
            }

            MusicTrackPlayer.Instance.FadeoutAll(1);
            MusicTrackPlayer.Instance.FadeinMusic(MusicTrackPlayer.MusicGroup.Menu, "MainUI");

            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // On mobile the flow stops here until the terms popup reports agreement; the
                // stored flag is read here but not written.
                if (PlayerPrefs.GetInt("AgreeTermsAndConditions", 0) == 0)
                {
                    bool userAgreeTermsAndConditions = false;
                    StartCoroutine(ScreenStack.Instance.PushScreenNew<TermsAndConditionsPopup>("Screens/TermsAndConditionsPopup/Screen",
                        screen =>
                        {
                            screen.UserAgreeTermsAndConditions = () => { userAgreeTermsAndConditions = true; };
                        }, 
                        ScreenFade.FadeinTypes.ClassicPopup, true, true));

                    while (!userAgreeTermsAndConditions)
                    {
                        yield return null;
                    }
                }    
            }

            LoadingText.TextKey = "UI.StartupScreen.CheckingForUpdate";
            // The result arrives by callback; on network error a retry popup calls this again, so
            // the wait below keeps going until a check succeeds.
            CheckForUpdate();

            while (!OnlineUserDataAdapter.NeedUpdateChecked)
            {
                yield return null;
            }

            // A required update ends startup here; the popup has no close button and only opens
            // the store.
            if (_needUpdate)
            {
                LoadingText.gameObject.SetActive(false);
                yield return ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.NeedUpdate", "UI.Common.Update", () =>
                {
                    GoToAppStore();
                });
                yield break;
            }

            if (!Relogin)
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    LoadingText.TextKey = "UI.StartupScreen.AuthenticatingUser";
                    yield return StartCoroutine(AuthenticateGameCenterUser());
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    LoadingText.TextKey = "UI.StartupScreen.AuthenticatingUser";
                    yield return StartCoroutine(AuthenticateGooglePlayUser());
                }
            }

            // Login starts without waiting, so the config files below load while the request is in
            // flight.
            LoadingText.TextKey = "UI.StartupScreen.LoggingIn";
            StartLogin();

            global::Assets.Scripts.Client.Common.Helpers.CheatManager.Initialize();
            yield return HeroFactory.Initialize("ConfigFiles", "HeroFactory").Coroutine;
            yield return GamePlayConfigManager.Initialize("ConfigFiles", "GamePlayConfigs").Coroutine;
            yield return UserHeroExperienceManager.Initialize("ConfigFiles", "UserHeroExpTable").Coroutine;
            global::Scripts.Client.Common.GemBoardSettings.Initialize();
            global::Scripts.Client.Common.BattleSettings.Initialize();

            // Config data has been read by the managers above, so the bundle is released before
            // the game starts.
            ResourceManager.UnloadAssetBundle("Configfiles", true);

            // On a network error the retry popup calls StartLogin again, so this loop keeps
            // waiting until some attempt finishes.
            while (!OnlineUserDataAdapter.LoginFinished)
            {
                yield return null;
            }

            if (OnlineUserDataAdapter.LoginSuccess)
            {
                // App42 is initialized only after login, because it needs the server user id.
                App42ClientManager.Instance.Initialize(ClientUserDataManager.Instance.UserData.UserId);
                LoadingText.gameObject.SetActive(false);
                StartCoroutine(StartGame());
            }
            else
            {
                switch (OnlineUserDataAdapter.LoginFailedReason)
                {
                    case global::Common.Assets.Scripts.Common.HttpMessages.LoginMessage.LoginFailReason.ServerUnderMaintenance:
                        {
                            // Maintenance is a dead end: the popup's close button is hidden and
                            // startup stops.
                            yield return ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.ServerUnderMaintenance", "UI.Common.OK", null, popup =>
                            {
                                popup.ButtonClose.gameObject.SetActive(false);
                            });
                            yield break;
                        }
                    case global::Common.Assets.Scripts.Common.HttpMessages.LoginMessage.LoginFailReason.InvalidUserId:
                        throw new System.Exception("Invalid user id!");
                    default:
                        throw new System.ArgumentOutOfRangeException("reason");
                }
            }
        }

        private void GoToAppStore()
        {
            Application.OpenURL(Common.MyRemoteSettings.AppUrl_GooglePlayStore);
        }

        void OnProgressUpdated(float progress)
        {
            LoadingBar.Value = progress;
        }

        void StartLogin()
        {
            // -1 is the default when no user id is stored.
            int prefUserId = PlayerPrefs.GetInt("UserIdPlayerPref", -1);
            var loginMessageRequestData = new global::Common.Assets.Scripts.Common.HttpMessages.LoginMessage.LoginMessageRequestData()
            {
                UserId = prefUserId,
                Platform = Application.platform,
                PlatformSpecificUserId = PlatformSpecificUserId,
            };
            InGameDebugManager.Instance.Append(string.Format("In start login, relogin is {2}, the stored use id is {0}, the platform specific user id is {1}", prefUserId, PlatformSpecificUserId, Relogin));
            OnlineUserDataAdapter.Login(loginMessageRequestData, 
                response =>
                {
                    AnalyticsEventHelper.UserLoginSuccess(response.UserData.UserId);
                    InGameDebugManager.Instance.Append(string.Format("Login success, the user id is {0}, and the user campaign progress is {1} {2}", response.UserData.UserId, response.UserData.Campaign.Race, response.UserData.Campaign.LevelOrder));
                    // User data is replaced before the inventory refresh event fires, so listeners
                    // read the new data.
                    ClientUserDataManager.Instance.UserData = response.UserData;
                    ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();

                    _dailyBonus = response.DailyBonus;
                },
                (error, errorDetails) =>
                {
                    StartCoroutine(OnLoginNetworkError(error, errorDetails));
                });
        }

        void CheckForUpdate()
        {
            OnlineUserDataAdapter.CheckForUpdate(
                response =>
                {
                    _needUpdate = response.NeedUpdate;
                },
                (error, errorDetails) =>
                {
                    StartCoroutine(OnCheckForUpdateNetworkError(error, errorDetails));
                });
        }

        IEnumerator OnLoginNetworkError(string error, string errorDetails)
        {
            InGameDebugManager.Instance.Append("Login error: " + error);
            InGameDebugManager.Instance.Append("Login error details: " + errorDetails);
            yield return ScreenStack.Instance.PopupNoCloseButton(error + " " + errorDetails, "UI.Common.Retry", StartLogin);
        }

        IEnumerator OnCheckForUpdateNetworkError(string error, string errorDetails)
        {
            InGameDebugManager.Instance.Append("Error: " + error);
            InGameDebugManager.Instance.Append("Error details: " + errorDetails);
            yield return ScreenStack.Instance.PopupNoCloseButton(error + " " + errorDetails, "UI.Common.Retry", CheckForUpdate);
        }

        /// <summary>
        /// The campaign intro replaces the main screen only on the very first launch of a player
        /// still at Area1 level 1.
        /// </summary>
        IEnumerator StartGame()
        {
            if (FirstTimeEver() && ClientUserDataManager.Instance.UserData.Campaign.Race == CampaignRace.Area1
                    && ClientUserDataManager.Instance.UserData.Campaign.LevelOrder == 1)
            {
                yield return StartCoroutine(ScreenStack.Instance.PushScreenNew<CampaignIntroductionScreen>("Screens/CampaignIntroductionScreen/Screen",
                    null, ScreenFade.FadeinTypes.None, false, false));
            }
            else
            {
                yield return StartCoroutine(ScreenStack.Instance.PushScreenNew<MainScreen>("Screens/MainScreen/Screen", null, ScreenFade.FadeinTypes.None, false, false));    
            }
            
            if (_dailyBonus.Count > 0)
            {
                yield return StartCoroutine(ScreenStack.Instance.PushScreenNew<DailyBonusScreen>("Screens/DailyBonusScreen/Screen", screen =>
                {
                    screen.Setup(ClientUserDataManager.Instance.UserData.ConsequtiveLoginDayCount, _dailyBonus);
                }, ScreenFade.FadeinTypes.None, true, true));
            }

            // The first-launch flag is cleared only after the first screens have been pushed.
            SetFirstTimeEver(false);
            ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
        }

        /// <summary>
        /// The key is absent or 0 until SetFirstTimeEver(false) stores 1.
        /// </summary>
        bool FirstTimeEver()
        {
            return PlayerPrefs.GetInt("FirstTimeEver", 0) == 0;
        }

        public static void SetFirstTimeEver(bool firstTime)
        {
            PlayerPrefs.SetInt("FirstTimeEver", firstTime ? 0 : 1);
            PlayerPrefs.Save();
        }

        IEnumerator AuthenticateGameCenterUser()
        {
            if (Application.platform != RuntimePlatform.IPhonePlayer)
            {
                yield break;
            }

            Social.Active.localUser.Authenticate(GameCenterAuthenticated);
            while (!_userAuthenticated)
            {
                yield return null;
            }
        }

        IEnumerator AuthenticateGooglePlayUser()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                yield break;
            }

            // After one failed Google Play sign-in, later launches skip it and log in without a
            // platform id.
            if (PlayerPrefs.GetInt("AuthenticationFailedOnAndroid", 0) == 1)
            {
                yield break;
            }

            // Waits for the callback; both success and failure set _userAuthenticated, so the loop
            // ends either way.
            Social.Active.localUser.Authenticate(GooglePlayAuthenticated);
            while (!_userAuthenticated)
            {
                yield return null;
            }
        }

        void GameCenterAuthenticated(bool success)
        {
            if (success)
            {
                var localUser = Social.Active.localUser;
                InGameDebugManager.Instance.Append("Game center user authentication success!");
                InGameDebugManager.Instance.Append("Game center full player id is " + localUser.id);
                // The Game Center id is stored for login; failure leaves the id unchanged.
                PlatformSpecificUserId = localUser.id;
            }
            else
            {
                InGameDebugManager.Instance.Append("Game center user authentication failed");
            }
            _userAuthenticated = true;
        }

        void GooglePlayAuthenticated(bool success)
        {
            if (success)
            {
                var localUser = Social.Active.localUser;
                InGameDebugManager.Instance.Append("Google Play user authentication success!");
                InGameDebugManager.Instance.Append("Google Play full user id is " + localUser.id);
                InGameDebugManager.Instance.Append("Google Play user name is " + localUser.userName);
                InGameDebugManager.Instance.Append("Google Play user state is " + localUser.state);
                PlatformSpecificUserId = localUser.id;
            }
            else
            {
                // Saved right away so the skip holds on later launches even if the app quits
                // before exiting normally.
                PlayerPrefs.SetInt("AuthenticationFailedOnAndroid", 1);
                PlayerPrefs.Save();
                InGameDebugManager.Instance.Append("Google Play user authentication failed!");
            }
            _userAuthenticated = true;
        }
    }
}
