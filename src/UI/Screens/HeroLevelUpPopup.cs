using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.UI.BasicControls;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    /// <summary>
    /// Asks to level a hero up. Level Up raises the hero to the level its experience has reached,
    /// then shows HeroLevelUpFinishScreen.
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
                var level = UserHeroExperienceManager.Instance.GetLevel(Hero.Experience);
                if (level > Hero.HeroLevel)
                {
                    Hero.HeroLevel = level;
                    ClientUserDataManager.Instance.FireUserHeroDataRefreshedEvent();
                }
                ScreenStack.Instance.RemoveScreen(this);
                ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<HeroLevelUpFinishScreen>("Screens/HeroLevelUpFinishScreen/Screen"));
            });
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
