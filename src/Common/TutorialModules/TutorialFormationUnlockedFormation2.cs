/*
 * When it finishes, this step moves straight to the TouchFormation3 step of the formation-unlocked
 * tutorial, passing zero. It drives no UI itself, so the two steps run back to back.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;


namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialFormationUnlockedFormation2 : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialFormationUnlocked_TouchFormation3, 0.0f);
        }
    }
}
