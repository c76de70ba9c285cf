/*
 * Finishing this step picks battle formation 2 for the player. It fetches the card-selection panel
 * from the main screen's inventory sub-panel and turns that formation's toggle on. It makes sure
 * the toggle's change listeners run once with true, then queues the Formation2 step of the
 * formation-unlocked tutorial.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;
using eBottomPanelType = SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen.SubPanelTypes;
using eBattleFormationType = Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs.BattleFormationBuff.BattleFormationType;


namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialFormationUnlockedTouchFormation2 : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            // The toggle list is indexed by the formation enum cast to int, so its order must
            // match BattleFormationType.
            CardSelectionPanel panel = MainScreen.Instance.GetSubPanel<CardSelectionPanel>((int)eBottomPanelType.Inventory);
            // Setting isOn raises the change event only when the toggle was off, so it is
            // raised by hand next when the toggle was already on.
            var wasOn = panel.BattleFormationToggles[(int)eBattleFormationType.Formation2].isOn;
            panel.BattleFormationToggles[(int)eBattleFormationType.Formation2].isOn = true;
            if (wasOn)
                panel.BattleFormationToggles[(int)eBattleFormationType.Formation2].onValueChanged.Invoke(true);
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialFormationUnlocked_Formation2, 0.0f);
        }
    }
}
