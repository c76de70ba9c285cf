/*
 * A dismissible screen with two buttons, close and get. Get removes the screen, switches the shop
 * sub-panel's hero card pack toggle on and then brings the main screen's shop sub-panel into
 * focus.
 */
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class SpecialOfferScreen : ScreenLogic
    {
        [SerializeField]
        private Button _buttonClose;
        [SerializeField]
        private Button _buttonGet;
        [SerializeField]
        private Image _heroPortrait;
        [SerializeField]
        private TMP_Text _description;

        void Start()
        {
            _buttonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None));
            _buttonGet.onClick.AddListener(OnButtonGetClicked);
        }

        private void OnButtonGetClicked()
        {
            ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
            var onlineShopPanel = MainScreen.Instance.GetSubPanel<Controls.OnlineShopPanel>((int) MainScreen.SubPanelTypes.Shop);
            onlineShopPanel.HeroCardPackToggle.isOn = true;
            MainScreen.Instance.FocusOnSubPanel((int) MainScreen.SubPanelTypes.Shop);
        }
    }
}
