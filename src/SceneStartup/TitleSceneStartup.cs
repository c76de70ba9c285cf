using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using SellaRo.Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.FacebookUtils;
using SellaRo.Assets.Scripts.Client.UI;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.SceneStartup
{
    /// <summary>
    /// The title scene's start. The first time it creates the objects that live across scenes,
    /// then it pushes StartupScreen, which loads the assets only that first time.
    /// </summary>
    public class TitleSceneStartup : MonoBehaviour
    {
        /// <summary>Set before the title scene is loaded again to log in again without platform sign-in.</summary>
        public static bool Relogin { get; set; }

        private void Start()
        {
            bool firstStart = ClientUserDataManager.Instance == null;
            if (firstStart)
            {
                CreatePersistentObjects();
            }

            StartCoroutine(ScreenStack.Instance.PushScreenNew<StartupScreen>("Screens/StartupScreen/Screen", screen =>
            {
                screen.Relogin = Relogin;
                screen.NeedLoadAssets = firstStart;
            }));
        }

        private static void CreatePersistentObjects()
        {
            Create<ClientUserDataManager>();
            Create<TutorialManager>();
            Create<DialogueManager>();
            Create<UserStaminaManager>();
            Create<UserFreeGiftManager>();
            Create<UserDailyCampaignManager>();
            Create<HandleBackButtonOnAndroid>();
            Create<TapjoyOfferWallManager>();
            Create<AppsFlyerObject>();
            Create<MyFacebookManagerAndroid>();
            LanguageManager.Instance.ChangeLanguage(PlayerPrefs.GetString("CurrentLanguage", LanguageManager.DefaultLanguage));
            Create<SystemMessageBar>();
            Create<LogPanel>();
        }

        /// <summary>Instantiates the object's prefab from Resources/Persistent and keeps it across scene loads.</summary>
        private static T Create<T>() where T : Component
        {
            var instance = Instantiate(Resources.Load<GameObject>("Persistent/" + typeof(T).Name));
            instance.name = typeof(T).Name;
            DontDestroyOnLoad(instance);
            return instance.GetComponent<T>();
        }
    }
}
