/*
 * Popup describing a hero's background and the area where that hero drops, both looked up by
 * occupation in the HeroFactory's OccupationMap. OK closes it through the shared ScreenStack.
 */
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class HeroBackgroundInfoPopup : EscapableScreen
    {
        public Button ButtonOk;

        public TMP_Text BackgroundInfo;
        public TMP_Text AreaInfo;

        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        private void Start()
        {
            ButtonOk.onClick.AddListener(
                () =>
                {
                    ScreenStack.Instance.RemoveScreen(this);
                });
        }

        /// <summary>
        /// Looks up the same occupation entry twice, once for the background text and once for its
        /// drop area.
        /// </summary>
        public void Setup(string heroOccupation)
        {
            BackgroundInfo.text = HeroFactory.Instance.OccupationMap[heroOccupation].BackgroundInfo;
            AreaInfo.text = string.Format("This hero can be found in {0}", HeroFactory.Instance.OccupationMap[heroOccupation].DropArea);
        }
    }
}
