/*
 * When tapped, this step opens the info view of the hero in the first inventory slot by calling
 * that item's info-button handler. It then queues the step that points at the level-up button on
 * the popup, passing 0.5.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;
using eBottomPanelType = SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen.SubPanelTypes;


namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialHeroLevelUpClickLevelUpOnCard : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            MainScreen ms = MainScreen.Instance;
            CardSelectionPanel cardSelectionPanel = ms.GetSubPanel<CardSelectionPanel>((int)eBottomPanelType.Inventory);
            // Slot 0 is always used, so the hero this tutorial targets must be in the first
            // inventory slot.
            cardSelectionPanel.InventoryPanel.Slots[0].ItemHero.OnButtonInfoClicked();
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroLevelUp_ClickLevelUpOnPopup, 0.5f);
        }
    }
}
