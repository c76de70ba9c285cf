using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.BasicControls;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    /// <summary>Asks whether to watch an ad for the free gift; No closes it.</summary>
    public class WatchAdsConfirmScreen : EscapableScreen
    {
        public Button ButtonNo;

        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        private void Start()
        {
            ButtonNo.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));
        }
    }
}
