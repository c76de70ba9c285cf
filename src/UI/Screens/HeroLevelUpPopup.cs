using System;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    /// <summary>
    /// Asks to level a hero up. Level Up raises the hero, on the server and here, to the level its
    /// experience has reached, then shows HeroLevelUpFinishScreen.
    /// </summary>
    public class HeroLevelUpPopup : BasicControls.EscapableScreen
    {
        public Button ButtonLevelUp;
        public Button ButtonClose;

        public UserHeroData Hero;

        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        private void Start()
        {
            ButtonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));
            ButtonLevelUp.onClick.AddListener(() =>
            {
                if (UserHeroExperienceManager.Instance.GetLevel(Hero.Experience) > Hero.HeroLevel)
                {
                    Upgrade(Hero, false, Finish);
                }
                else
                {
                    Finish();
                }
            });
        }

        private void Finish()
        {
            ScreenStack.Instance.RemoveScreen(this);
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<HeroLevelUpFinishScreen>("Screens/HeroLevelUpFinishScreen/Screen"));
        }

        /// <summary>
        /// Asks the server to level the hero up, or to move it up a tier; once it has, the hero
        /// takes the level and tier the server holds and onUpgraded runs. A refusal is logged.
        /// </summary>
        public static void Upgrade(UserHeroData hero, bool upgradeTier, Action onUpgraded)
        {
            var request = new UpgradeHeroMessage(new UpgradeHeroMessage.RequestData {UserId = ClientUserDataManager.Instance.UserData.UserId, HeroId = hero.HeroId, UpgradeTier = upgradeTier});
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", HttpMessageManager.SendHttpMessage(request, response =>
            {
                if (!response.Result)
                {
                    Debug.LogError(response.ErrorMessage);
                    return;
                }
                hero.HeroLevel = response.HeroLevel;
                hero.Tier = response.Tier;
                ClientUserDataManager.Instance.FireUserHeroDataRefreshedEvent();
                onUpgraded();
            }));
        }
    }

    /// <summary>
    /// Asks to move a hero up a tier, by MainScreen's rule: never from Brass or Legendary, and at
    /// HeroTierUpLevelMap's level for its tier. Tier Up, shown only then, moves it to the next tier;
    /// RequiredHeroLevelText shows that level, or "not available" for Brass and Legendary.
    /// </summary>
    public class HeroTierUpPopup : BasicControls.EscapableScreen
    {
        public Button ButtonTierUp;
        public Button ButtonClose;
        public TMP_Text RequiredHeroLevelText;

        public UserHeroData Hero;

        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        private void Start()
        {
            var tierUpNotAvailable = Hero.Tier == HeroTier.Brass || Hero.Tier == HeroTier.Legendary;
            RequiredHeroLevelText.text = tierUpNotAvailable ? LanguageManager.Instance.GetTextValue("UI.Common.NotAvailable") : HeroConstants.HeroTierUpLevelMap[Hero.Tier].ToString();
            ButtonTierUp.gameObject.SetActive(!tierUpNotAvailable && Hero.HeroLevel >= HeroConstants.HeroTierUpLevelMap[Hero.Tier]);
            ButtonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));
            ButtonTierUp.onClick.AddListener(() => HeroLevelUpPopup.Upgrade(Hero, true, () => ScreenStack.Instance.RemoveScreen(this)));
        }
    }

    /// <summary>Shows the hero's new level; closing it goes on with the level-up tutorial when asked to.</summary>
    public class HeroLevelUpFinishScreen : BasicControls.EscapableScreen
    {
        public static bool ShowTutorialAfterClose { get; set; }

        public Button ButtonClose;

        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        private void Start()
        {
            ButtonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));
        }

        private void OnDestroy()
        {
            if (ShowTutorialAfterClose)
            {
                ShowTutorialAfterClose = false;
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroLevelUp_ClosePopup);
            }
        }
    }
}
