/*
 * Shows one localization key, picked at random from a fixed list of tips, in the loading screen's
 * text box when it starts.
 */
using System.Collections.Generic;
using Assets.SmartLocalization.Scripts.uGUI;
using Random = Common.Assets.Scripts.Common.Random;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class LoadingScreen : MonoBehaviour
    {
        private static readonly List<string> Tips = new List<string>()
        {
            "Tips.AdjustLineup",
            "Tips.DailyRift1",
            "Tips.DailyRift2",
            "Tips.DontPanicIfLose",
            "Tips.ElementalAdvantage1",
            "Tips.ElementalAdvantage2",
            "Tips.FrontRowBackRow",
            "Tips.GetMythrils",
            "Tips.GetThreeStars",
            "Tips.HeroSkills",
            "Tips.MatchGemType",
            "Tips.ReplayCampaign"
        };

        public LocalizedTmpText TipsTextBox;

        private void Start()
        {
            // The chosen entry is a localization key, not display text, and it is assigned to
            // TextKey rather than to the visible text.
            var idx = Random.Next(0, Tips.Count);

            var randomTip = Tips[idx];

            TipsTextBox.TextKey = randomTip;
        }
    }
}
