/*
 * Resolves a portrait id to its sprite name through two fixed tables, one for hero portraits and
 * one for monster portraits, and falls back to a caller-given default when neither table has the
 * id.
 */
using System;
using System.Collections.Generic;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// Player portraits by id: hero portraits unlock with the hero (Item1 = occupation), monster
    /// portraits once the campaign reaches the area (Item1). Item2 is the sprite name.
    /// </summary>
    public static class UserPortraitCommon
    {
        public static readonly Dictionary<int, Tuple<string, string>> UserHeroPortraitMap = new Dictionary<int, Tuple<string, string>>
        {
            {1, Tuple.Create("Player Hero Odin", "Odin")},
            {2, Tuple.Create("Player Hero Freya", "Freya")},
            {3, Tuple.Create("Player Hero HW2GO Robot", "HW2GO Robot")},
        };

        /// <summary>
        /// Monster ids (101–103) don't overlap the hero ids (1–3), so each id resolves through one
        /// table only.
        /// </summary>
        public static readonly Dictionary<int, Tuple<GlobalCommon.CampaignRace, string>> MonsterPortraitMap = new Dictionary<int, Tuple<GlobalCommon.CampaignRace, string>>
        {
            {101, Tuple.Create(GlobalCommon.CampaignRace.Area1, "Goblin")},
            {102, Tuple.Create(GlobalCommon.CampaignRace.Area2, "Troll")},
            {103, Tuple.Create(GlobalCommon.CampaignRace.Area3, "Dragon")},
        };

        public static string GetUserPortraitName(int portraitId, string defaultName = null)
        {
            // The hero table is checked first. For example, id 2 gives "Freya", id 102 gives
            // "Troll", and id 7 falls through to defaultName.
            if (UserHeroPortraitMap.ContainsKey(portraitId))
                return UserHeroPortraitMap[portraitId].Item2;
            if (MonsterPortraitMap.ContainsKey(portraitId))
                return MonsterPortraitMap[portraitId].Item2;
            // When the caller omits defaultName, an unknown id returns null.
            return defaultName;
        }
    }
}
