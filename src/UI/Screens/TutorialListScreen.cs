/*
 * Lists a fixed set of tutorials as buttons, each of which asks TutorialManager to show its
 * tutorial again. Start wires the close button to take the screen off the ScreenStack and adds
 * seven panels under TutorialsParent.
 */
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens {
    public class TutorialListScreen : EscapableScreen {
        public GameObject TutorialPanelPrefab;
        public GameObject TutorialsParent;
        public Button ButtonClose;
        protected override void OnAfterFadein()
        {
            // Escape can close the screen only once the fade-in has ended.
            CanEscape = true;
        }

        private void Start() {

            ButtonClose.onClick.AddListener(()=> {
                    ScreenStack.Instance.RemoveScreen(this);
                }
           );
            // Panels appear in the order of these calls; the second argument is a localization key
            // that AddTutorialPanel looks up, not the displayed text.
            AddTutorialPanel(TutorialManager.TutorialType.Tutorial_1_1, "UI.Tutorials.BasicMatch3GamePlay");
            AddTutorialPanel(TutorialManager.TutorialType.Tutorial_1_2, "UI.Tutorials.ElementTypes");
            AddTutorialPanel(TutorialManager.TutorialType.Tutorial_1_3, "UI.Tutorials.CharingAndSkills");
            AddTutorialPanel(TutorialManager.TutorialType.Tutorial_1_4, "UI.Tutorials.Targets");
            AddTutorialPanel(TutorialManager.TutorialType.TutorialLongPressOnHeroCard, "UI.Tutorials.ViewCardDetails");
            AddTutorialPanel(TutorialManager.TutorialType.TutorialMythril, "UI.Tutorials.Mythrils");
            AddTutorialPanel(TutorialManager.TutorialType.Tutorial_1_7_ElementShard, "UI.Tutorials.ElementShards");
        }

        private void AddTutorialPanel(TutorialManager.TutorialType type, string description)
        {
            var go = Instantiate(TutorialPanelPrefab, TutorialsParent.transform);
            // Resets position and scale after parenting so every panel sits at the parent's origin
            // at unit scale, whatever offset or scale the prefab carries.
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            // Only the first TMP_Text found in the panel's children gets the localized text.
            go.GetComponentInChildren<TMP_Text>().text = LanguageManager.Instance.GetTextValue(description);
            // The lambda captures this call's type, so each button opens its own tutorial.
            go.GetComponent<Button>().onClick.AddListener(() => {TutorialManager.Instance.DisplayTutorial(type); });
        }
    }
}
