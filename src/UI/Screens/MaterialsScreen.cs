/*
 * Pop-up listing mythril and the five element shard counts from the user's inventory. The values
 * are read once in Start, and the close button removes the screen from ScreenStack with no
 * fade-out.
 */
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class MaterialsScreen : EscapableScreen
    {
        public Button ButtonClose;
        public TMP_Text MythrilCount;
        public TMP_Text ShardGoldCount;
        public TMP_Text ShardWoodCount;
        public TMP_Text ShardWaterCount;
        public TMP_Text ShardFireCount;
        public TMP_Text ShardEarthCount;

        protected override void OnAfterFadein()
        {
            // Escape is allowed only after the fade-in has finished.
            CanEscape = true;
        }

        private void Start()
        {
            SetInventoryData(ClientUserDataManager.Instance.UserData.InventoryData);
            ButtonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None));
        }

        /// <summary>
        /// Public, so callers can push newer inventory data; the screen subscribes to no refresh
        /// events itself.
        /// </summary>
        public void SetInventoryData(UserInventoryData data)
        {
            MythrilCount.text = data.Mythril.ToString();
            ShardGoldCount.text = data.ElementShardGold.ToString();
            ShardWoodCount.text = data.ElementShardWood.ToString();
            ShardWaterCount.text = data.ElementShardWater.ToString();
            ShardFireCount.text = data.ElementShardFire.ToString();
            ShardEarthCount.text = data.ElementShardEarth.ToString();
        }
    }
}
