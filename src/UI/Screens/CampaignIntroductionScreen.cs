using Scripts.Client.UI.BasicControls;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    /// <summary>The story introduction shown on the very first launch; Continue goes on to MainScreen.</summary>
    public class CampaignIntroductionScreen : ScreenLogic
    {
        public Button ButtonContinue;

        private void Start()
        {
            ButtonContinue.onClick.AddListener(() =>
            {
                ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<MainScreen>("Screens/MainScreen/Screen", null, ScreenFade.FadeinTypes.None, false, false));
                ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
            });
        }
    }
}
