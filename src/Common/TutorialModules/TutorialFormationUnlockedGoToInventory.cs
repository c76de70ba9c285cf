/*
 * When tapped, this step switches the main screen to its inventory sub-panel. It then queues the
 * TouchFormation2 step with zero, but only if the tutorial manager has no record of that step
 * being viewed.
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
    class TutorialFormationUnlockedGoToInventory : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            MainScreen ms = MainScreen.Instance;
            ms.FocusOnSubPanel((int)eBottomPanelType.Inventory);

            // The viewed check keeps a repeat run of this step from showing TouchFormation2 a
            // second time, while the panel switch above still happens.
            if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialFormationUnlocked_TouchFormation2))
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialFormationUnlocked_TouchFormation2, 0.0f);
            }
        }
    }
}
