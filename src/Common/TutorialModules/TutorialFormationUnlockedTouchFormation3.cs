/*
 * Finishing this step picks battle formation 3 for the player. It fetches the card-selection panel
 * from the inventory sub-panel and switches that formation's toggle on. Its change listeners run
 * once with true either way, and then the Formation3 step of the formation-unlocked tutorial is
 * queued with zero.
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
    class TutorialFormationUnlockedTouchFormation3 : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            CardSelectionPanel panel = MainScreen.Instance.GetSubPanel<CardSelectionPanel>((int)eBottomPanelType.Inventory);
            // Read before the assignment, because afterwards isOn is always true and could no
            // longer show whether the setter raised the event itself.
            var wasOn = panel.BattleFormationToggles[(int)eBattleFormationType.Formation3].isOn;
            panel.BattleFormationToggles[(int)eBattleFormationType.Formation3].isOn = true;
            // Raised by hand when the toggle was already on, so the panel reacts as it would to a
            // real tap; otherwise setting isOn has raised it.
            if (wasOn)
                panel.BattleFormationToggles[(int)eBattleFormationType.Formation3].onValueChanged.Invoke(true);
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialFormationUnlocked_Formation3, 0.0f);
        }
    }
}
