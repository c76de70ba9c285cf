/*
 * Keeps a table per hero tier that maps a level to an experience value. It is filled either by
 * binary deserialization of a config asset or by handing in a ready dictionary. The lookups read
 * only the Common tier: GetRequiredExpForLevel returns the value stored for a level, and GetLevel
 * turns an exp total into a level by finding the first level whose value is above it. Either
 * Initialize overload creates Instance once. The asset overload fills the table only when its
 * pending load completes, so lookups must wait for that.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Client.Common;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using UnityEngine;

namespace Assets.Scripts.Client.Common
{
    public class UserHeroExperienceManager : IBinarySerializable
    {
        public static UserHeroExperienceManager Instance { get; private set; } = null;

        public Dictionary<HeroTier, Dictionary<int, int>> UserHeroExpTable = new Dictionary<HeroTier, Dictionary<int, int>>();

        public static void Initialize()
        {
            if (Instance == null)
            {
                Instance = new UserHeroExperienceManager();
            }
        }

        /// <summary>
        /// Returns the real load only when this call creates Instance; if an instance already
        /// exists from either overload, an empty action comes back and nothing is loaded.
        /// </summary>
        public static PendingAction Initialize(string assetbundleName, string configFileName)
        {
            if (Instance == null)
            {
                Instance = new UserHeroExperienceManager();
                return ResourceManager.LoadAssetAsync<TextAsset>(assetbundleName, configFileName, (asset) =>
                {
                    // The asset's bytes are read in exactly the layout that Serialize writes.
                    using (var reader = new BinaryReader(new MemoryStream(asset.bytes)))
                    {
                        Instance.Deserialize(reader);
                        reader.Close();
                    }
                });
            }

            return PendingAction.CreateEmpty();
        }

        public void LoadUserHeroExpKvps(Dictionary<HeroTier, Dictionary<int, int>> userHeroExpTable)
        {
            UserHeroExpTable.Clear();
            // The given dictionary becomes the table by reference, so later changes the caller
            // makes to it show up here.
            UserHeroExpTable = userHeroExpTable;
        }

        #region Serialization

        /// <summary>
        /// Layout: tier count, then for each tier its int value, its level count and that many
        /// level/exp int pairs; one tier with 1→0 and 2→100 writes 1, tier, 2, 1, 0, 2, 100.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(UserHeroExpTable.Count);
            foreach (var kvp in UserHeroExpTable)
            {
                var key = kvp.Key;
                var valueTable = kvp.Value;

                writer.Write((int)key);
                writer.Write(valueTable.Count);
                foreach (var valueKvp in valueTable)
                {
                    writer.Write(valueKvp.Key);
                    writer.Write(valueKvp.Value);
                }
            }
        }

        public void Deserialize(BinaryReader reader)
        {
            UserHeroExpTable.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                HeroTier key = (HeroTier) reader.ReadInt32();
                int valueTableCount = reader.ReadInt32();
                var valueTable = new Dictionary<int, int>();
                for (int j = 0; j < valueTableCount; ++j)
                {
                    int level = reader.ReadInt32();
                    int exp = reader.ReadInt32();
                    // Add throws on a repeated level within a tier, as it does at the tier level
                    // below for a repeated tier.
                    valueTable.Add(level, exp);
                }

                UserHeroExpTable.Add(key, valueTable);
            }
        }
        #endregion

        /// <summary>
        /// Return the exp number required for upgrae from current level + 1
        /// </summary>
        public int GetRequiredExpForLevel(int level)
        {
            // Only the Common tier is consulted, whatever the hero's real tier.
            if (!UserHeroExpTable.ContainsKey(HeroTier.Common) || !UserHeroExpTable[HeroTier.Common].ContainsKey(level))
            {
                throw new Exception(String.Format("Can't find exp data for level {0} hero!", level));
            }

            return UserHeroExpTable[HeroTier.Common][level];
        }

        public int GetLevel(int heroExp)
        {
            // Example with {1:0, 2:100, 3:250}: exp 300 is at least 250 and returns 3; exp 150
            // passes levels 1 and 2 and stops at 3 because 250 > 150, returning 2.
            int maxLevel = UserHeroExpTable[HeroTier.Common].Keys.Max();
            if (heroExp >= UserHeroExpTable[HeroTier.Common][maxLevel])
            {
                return maxLevel;
            }

            //The keys are supposed to be a sequence, so no sorting is needed
            for (int i = 1; i <= maxLevel; i++)
            {
                // Exp below the level-1 value returns 0.
                if (UserHeroExpTable[HeroTier.Common][i] > heroExp)
                {
                    return i - 1;
                }
            }

            throw new Exception(String.Format("Hero's exp exceeds the max exp {0} for level {1} hero!", UserHeroExpTable[HeroTier.Common][maxLevel], maxLevel));
        }
    }
}
