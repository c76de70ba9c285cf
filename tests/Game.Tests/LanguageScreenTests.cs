/*
 * Opens the language screen and checks that English is the saved default, then turns on the German
 * toggle and checks that the preference and a localized label change at once.
 */
using Assets.SmartLocalization.Scripts.uGUI;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class LanguageScreenTests : EngineTest
    {
        [Fact]
        public void LanguageScreenSwitchesTheLanguageAndSavesIt()
        {
            var label = Placeholders.Create("Label").GetComponent<LocalizedTmpText>();
            label.TextKey = "UI.Common.Cancel";
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<LanguageScreen>("Screens/LanguageScreen/Screen"));
            EngineLoop.Run(0.5f);
            Assert.Equal("en", PlayerPrefs.GetString("CurrentLanguage"));
            Assert.Equal("Cancel", label.Text.text);

            var german = ScreenStack.Instance.GetScreen<LanguageScreen>().transform.Find("_toggleGermany").GetComponent<Toggle>();
            // The toggle change is checked without a frame step, so both the preference and the
            // label update inside the toggle's handler.
            german.isOn = true;
            Assert.Equal("de-DE", PlayerPrefs.GetString("CurrentLanguage"));
            Assert.Equal("Abbrechen", label.Text.text);
        }
    }
}
