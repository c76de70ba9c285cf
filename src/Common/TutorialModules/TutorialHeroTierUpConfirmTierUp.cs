/*
 * Hides this step's content through a serialized canvas group when it starts and shows it half a
 * second later. Finishing adds nothing beyond the base behaviour.
 */
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialHeroTierUpConfirmTierUp : TutorialOneScreen
    {
        [SerializeField]
        CanvasGroup _parent;

        protected override void Start()
        {
            base.Start();
            _parent.alpha = 0;
            // Invoke by method name calls Display after 0.5 seconds of scaled time, so renaming
            // Display would stop it from running.
            Invoke("Display", 0.5f);
        }

        void Display()
        {
            _parent.alpha = 1;
        }

        protected override void OnUserFinished()
        {
            base.OnUserFinished();
        }
    }
}
