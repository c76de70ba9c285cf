/*
 * When tapped, this step selects the hero in the first inventory slot through its click handler.
 * It then queues the ClickLevelUpOnCard step with zero, so the walkthrough moves from the card to
 * its level-up control.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;
using eBottomPanelType = SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen.SubPanelTypes;


namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialHeroLevelUpClickOnCard : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            MainScreen ms = MainScreen.Instance;
            CardSelectionPanel cardSelectionPanel = ms.GetSubPanel<CardSelectionPanel>((int)eBottomPanelType.Inventory);
            // Here OnClicked is used, while the next step calls OnButtonInfoClicked on the same
            // slot 0 hero.
            cardSelectionPanel.InventoryPanel.Slots[0].ItemHero.OnClicked();
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroLevelUp_ClickLevelUpOnCard, 0.0f);
        }
    }
}
