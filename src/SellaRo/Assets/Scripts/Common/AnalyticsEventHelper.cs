/*
 * Sends custom Unity Analytics events with fixed event and parameter names. Enum values are sent
 * as their names, for example "Diamond" rather than its number.
 */
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using UnityEngine.Analytics;

namespace SellaRo.Assets.Scripts.Common
{
    public static class AnalyticsEventHelper
    {
        /// <summary>
        /// A currency gained (positive amount) or spent (negative) through a source or sink.
        /// </summary>
        public static void CurrencyEvent(GlobalCommon.SourceAndSinks sourceOrSink, GlobalCommon.CurrencyType currency, int amount)
        {
            // Amount keeps its sign, so a gain of 50 is sent as 50 and a spend of 50 as -50.
            Analytics.CustomEvent("Currency", new Dictionary<string, object>
            {
                {"SourceOrSink", sourceOrSink.ToString()},
                {"Currency", currency.ToString()},
                {"Amount", amount},
            });
        }

        public static void LevelQuit(GlobalCommon.CampaignRace race, int levelOrder, bool isActiveStage)
        {
            Analytics.CustomEvent("LevelQuit", new Dictionary<string, object>
            {
                {"Race", race.ToString()},
                {"LevelOrder", levelOrder},
                {"IsActiveStage", isActiveStage},
            });
        }

        /// <summary>
        /// The user id is sent as a plain int parameter under "UserId".
        /// </summary>
        public static void UserLoginSuccess(int userId)
        {
            Analytics.CustomEvent("UserLoginSuccess", new Dictionary<string, object> {{"UserId", userId}});
        }
    }
}
