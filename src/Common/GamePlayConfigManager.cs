/*
 * Holds campaign level settings and per-level monster wave lists, keyed by race and then level
 * order, in one shared instance. Data comes in from a binary asset, which the asynchronous
 * Initialize overload reads through Deserialize, or from flat lists that the two Load methods
 * group. Serialize writes the same layout that Deserialize reads. The lookup methods index
 * straight into the two dictionaries, and ProceedToNextLevel uses the per-race level counts to
 * step through the campaign.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common.Configs;
using Common.Assets.Scripts.Common;
using Scripts.Client.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    public class GamePlayConfigManager : IBinarySerializable
    {
        /// <summary>
        /// Set only by the first call to either Initialize overload; later calls keep the existing
        /// instance.
        /// </summary>
        public static GamePlayConfigManager Instance { get; private set; }
        /// <summary>
        /// Maps race to a dictionary of level order to level settings; GetLevelCount returns the
        /// size of a race's inner dictionary, so its keys decide how many levels that race has.
        /// </summary>
        public readonly Dictionary<GlobalCommon.CampaignRace, Dictionary<int, CampaignLevelConfigData>>
            CampaignLevelConfigs = new Dictionary<GlobalCommon.CampaignRace, Dictionary<int, CampaignLevelConfigData>>();

        /// <summary>
        /// Maps race to a dictionary of level order to waves, where each wave is a list of monster
        /// entries and wave N is stored at index N - 1.
        /// </summary>
        public readonly Dictionary<GlobalCommon.CampaignRace, Dictionary<int, List<List<LevelMonsterData>>>>
            LevelMonsterConfigs = new Dictionary<GlobalCommon.CampaignRace, Dictionary<int, List<List<LevelMonsterData>>>>();

        public GamePlayConfigManager()
        {
            Ready = false;
        }

        /// <summary>
        /// Becomes true only at the end of Deserialize; the constructor sets it false and the two
        /// Load methods leave it unchanged.
        /// </summary>
        public bool Ready { get; private set; }
        public static void Initialize()
        {
            if (Instance == null)
                Instance = new GamePlayConfigManager();
        }

        /// <summary>
        /// Only the first call creates the instance and starts loading the asset, and the load
        /// callback deserializes the asset's bytes into Instance. Any later call returns an empty
        /// pending action and loads nothing, even if the arguments differ.
        /// </summary>
        public static PendingAction Initialize(string assetbundleName, string configFileName)
        {
            if (Instance == null)
            {
                Instance = new GamePlayConfigManager();
                return ResourceManager.LoadAssetAsync<TextAsset>(assetbundleName, configFileName, asset =>
                {
                    using (var reader = new BinaryReader(new MemoryStream(asset.bytes)))
                    {
                        Instance.Deserialize(reader);
                        reader.Close();
                    }
                });
            }

            return PendingAction.CreateEmpty(null);
        }


        public int GetLevelCount(GlobalCommon.CampaignRace race)
        {
            return CampaignLevelConfigs[race].Count;
        }

        /// <summary>
        /// Turns a level order within one race into a running number by adding a fixed offset per
        /// area; for example, Area2 level 3 gives 11 + 3 = 14. Any other race, including the daily
        /// ones, gives 0.
        /// </summary>
        public int GetTotalLevelOrder(GlobalCommon.CampaignRace race, int levelOrder)
        {
            switch (race)
            {
                case GlobalCommon.CampaignRace.Area1:
                    return levelOrder;
                case GlobalCommon.CampaignRace.Area2:
                    return 11 + levelOrder;
                case GlobalCommon.CampaignRace.Area3:
                    return 31 + levelOrder;
                    
                case GlobalCommon.CampaignRace.Area4:
                    return 51 + levelOrder;
                    
                case GlobalCommon.CampaignRace.Area5:
                    return 71 + levelOrder;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Rebuilds the wave table from a flat list. Every enum race gets an entry even when it has
        /// no data, so indexing by race does not miss. Level orders from 1 up to the race's highest
        /// order that have no entries get no key. Waves are built for every index from 1 to the
        /// level's highest wave index, so a gap leaves an empty list; for example, entries only in
        /// waves 1 and 3 give three lists, the middle one empty.
        /// </summary>
        public void LoadLevelMonsterConfigs(List<LevelMonsterData> configs)
        {
            LevelMonsterConfigs.Clear();
            foreach (var race in Enum.GetValues(typeof(GlobalCommon.CampaignRace)).Cast<GlobalCommon.CampaignRace>())
            {
                LevelMonsterConfigs.Add(race, new Dictionary<int, List<List<LevelMonsterData>>>());

                var raceConfigs = configs.Where(c => c.CampaignRace == race).ToList();
                if (raceConfigs.Count == 0)
                    continue;

                var maxLevelOrder = raceConfigs.Max(c => c.LevelOrder);
                for (var levelOrder = 1; levelOrder <= maxLevelOrder; levelOrder++)
                {
                    var levelMonsterGroups = new List<List<LevelMonsterData>>();
                    var monsterConfigsForCurrentLevel = raceConfigs.Where(c => c.LevelOrder == levelOrder).ToList();
                    if (monsterConfigsForCurrentLevel.Count == 0)
                        continue;
                    var maxWaveIndex = monsterConfigsForCurrentLevel.Max(c => c.WaveIndex);
                    for (var waveIndex = 1; waveIndex <= maxWaveIndex; waveIndex++)
                    {
                        var currentWaveConfigs =
                            monsterConfigsForCurrentLevel.Where(c => c.WaveIndex == waveIndex).ToList();
                        levelMonsterGroups.Add(currentWaveConfigs);
                    }
                        
                    LevelMonsterConfigs[race].Add(levelOrder, levelMonsterGroups);
                }
            }
        }
        
        /// <summary>
        /// Groups entries by race and order. A repeated race and order pair makes Dictionary.Add
        /// throw ArgumentException. A race with no entries gets no key, so GetLevelCount for that
        /// race throws KeyNotFoundException.
        /// </summary>
        public void LoadCampaignLevelConfigs(List<CampaignLevelConfigData> configs)
        {
            CampaignLevelConfigs.Clear();

            foreach (var config in configs)
            {
                if (CampaignLevelConfigs.ContainsKey(config.Race))
                {
                    CampaignLevelConfigs[config.Race].Add(config.Order, config);
                }
                else
                {
                    CampaignLevelConfigs.Add(config.Race, new Dictionary<int, CampaignLevelConfigData>());
                    CampaignLevelConfigs[config.Race].Add(config.Order, config);
                }
            }
        }

        /// <summary>
        /// Counts stored waves, including empty ones left by gaps in wave index; a race missing
        /// from the table throws KeyNotFoundException before the explicit level check runs.
        /// </summary>
        public int GetWaveCount(GlobalCommon.CampaignRace race, int levelOrder)
        {
            if (!LevelMonsterConfigs[race].ContainsKey(levelOrder))
                throw new UnityException(string.Format("Can't find the level config for {0} level {1}", race,
                    levelOrder));

            return LevelMonsterConfigs[race][levelOrder].Count;
        }

        public int GetMonsterCount(GlobalCommon.CampaignRace race, int levelOrder)
        {
            if (!LevelMonsterConfigs[race].ContainsKey(levelOrder))
                throw new UnityException(string.Format("Can't find the level config for {0} level {1}", race,
                    levelOrder));

            // Adds up the entries of every wave in the level.
            return LevelMonsterConfigs[race][levelOrder].Sum(w => w.Count);
        }

        /// <summary>
        /// waveIndex is 1-based, so wave 1 reads list 0; only entries whose front-row flag matches
        /// isFrontRow are kept.
        /// </summary>
        public List<LevelMonsterData> GetLevelMonsterConfigs(GlobalCommon.CampaignRace race, int levelOrder,
            int waveIndex, bool isFrontRow)
        {
            return LevelMonsterConfigs[race][levelOrder][waveIndex - 1].Where(cfg => cfg.IsFrontRow == isFrontRow)
                .ToList();
        }

        public List<LevelMonsterData> GetLevelMonsterConfigs(GlobalCommon.CampaignRace race, int levelOrder)
        {
            // Flattens all waves of the level into one list, in wave order.
            return LevelMonsterConfigs[race][levelOrder].SelectMany(mc => mc.ToArray()).ToList();
        }

        /// <summary>
        /// When the current order equals the race's level count, it moves to level 1 of the next
        /// area, or for a daily race it stays on that race with order 0. Otherwise it moves to the
        /// next order in the same race. It returns true only when it leaves Area5 or ends a daily
        /// race. An order past the count also just increments.
        /// </summary>
        public bool ProceedToNextLevel(GlobalCommon.CampaignRace currentRace, int currentLevelOrder,
            out GlobalCommon.CampaignRace nextRace, out int nextLevelOrder)
        {
            var levelCount = GetLevelCount(currentRace);
            if (currentLevelOrder == levelCount)
            {
                //switch race
                switch (currentRace)
                {
                    case GlobalCommon.CampaignRace.Area1:
                        nextRace = GlobalCommon.CampaignRace.Area2;
                        nextLevelOrder = 1;
                        return false;

                    case GlobalCommon.CampaignRace.Area2:
                        nextRace = GlobalCommon.CampaignRace.Area3;
                        nextLevelOrder = 1;
                        return false;

                    case GlobalCommon.CampaignRace.Area3:
                        nextRace = GlobalCommon.CampaignRace.Area4;
                        nextLevelOrder = 1;
                        return false;
                        
                    case GlobalCommon.CampaignRace.Area4:
                        nextRace = GlobalCommon.CampaignRace.Area5;
                        nextLevelOrder = 1;
                        return false;
                        
                    case GlobalCommon.CampaignRace.Area5:
                        nextRace = GlobalCommon.CampaignRace.Area6;
                        nextLevelOrder = 1;
                        return true;

                    case GlobalCommon.CampaignRace.DailyMonday:
                    case GlobalCommon.CampaignRace.DailyTuesday:
                    case GlobalCommon.CampaignRace.DailyWednesday:
                    case GlobalCommon.CampaignRace.DailyThursday:
                    case GlobalCommon.CampaignRace.DailyFriday:
                    case GlobalCommon.CampaignRace.DailySaturday:
                    case GlobalCommon.CampaignRace.DailySunday:
                        nextRace = currentRace;
                        nextLevelOrder = 0;
                        return true;

                    // Area6, or any race not listed, throws here when it is at its last level.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            nextLevelOrder = currentLevelOrder + 1;
            nextRace = currentRace;
            return false;
        }

        /// <summary>
        /// Writes the race count, then for each race its enum value as an int and its level count,
        /// then for each level the order followed by the entry's own data. The monster table
        /// follows with the same race and level framing, plus a wave count and a per-wave entry
        /// count. Deserialize reads fields in exactly this order, so both methods must change
        /// together.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(CampaignLevelConfigs.Count);
            foreach (var pair in CampaignLevelConfigs)
            {
                writer.Write((int) pair.Key);
                var levels = pair.Value;
                writer.Write(levels.Count);
                foreach (var levelPair in levels)
                {
                    writer.Write(levelPair.Key);
                    levelPair.Value.Serialize(writer);
                }
            }

            writer.Write(LevelMonsterConfigs.Count);
            foreach (var pair in LevelMonsterConfigs)
            {
                writer.Write((int) pair.Key);
                var levelMonsters = pair.Value;
                writer.Write(levelMonsters.Count);
                foreach (var levelPair in levelMonsters)
                {
                    writer.Write(levelPair.Key);

                    var waveMonsters = levelPair.Value;
                    writer.Write(waveMonsters.Count);
                    for (var i = 0; i < waveMonsters.Count; i++)
                    {
                        var monsters = waveMonsters[i];
                        writer.Write(monsters.Count);
                        for (var j = 0; j < monsters.Count; j++)
                        {
                            monsters[j].Serialize(writer);
                        }
                    }
                }
            }
        }

        public void Deserialize(BinaryReader reader)
        {
            // Clearing first makes a reload replace the tables rather than merge into them; a
            // repeated race or order inside the stream still makes Add throw.
            CampaignLevelConfigs.Clear();
            LevelMonsterConfigs.Clear();

            var campaignConfigCount = reader.ReadInt32();
            for (var c1 = 0; c1 < campaignConfigCount; c1++)
            {
                var race = (GlobalCommon.CampaignRace) reader.ReadInt32();
                var levelsCount = reader.ReadInt32();
                var raceDic = new Dictionary<int, CampaignLevelConfigData>();
                for (var c2 = 0; c2 < levelsCount; c2++)
                {
                    var order = reader.ReadInt32();
                    var config = new CampaignLevelConfigData();
                    config.Deserialize(reader);
                    raceDic.Add(order, config);
                }

                CampaignLevelConfigs.Add(race, raceDic);
            }

            var monsterConfigCount = reader.ReadInt32();
            for (var c1 = 0; c1 < monsterConfigCount; c1++)
            {
                var race = (GlobalCommon.CampaignRace) reader.ReadInt32();
                LevelMonsterConfigs.Add(race, new Dictionary<int, List<List<LevelMonsterData>>>());

                var levelCount = reader.ReadInt32();
                for (var c2 = 0; c2 < levelCount; c2++)
                {
                    var levelOrder = reader.ReadInt32();
                    var waveCount = reader.ReadInt32();
                    var waveMonsters = new List<List<LevelMonsterData>>();
                    for (int i = 0; i < waveCount; i++)
                    {
                        var monsterCountForCurrentWaveAndRow = reader.ReadInt32();
                        var monstersForCurrentWaveAndRow = new List<LevelMonsterData>();
                        for (int j = 0; j < monsterCountForCurrentWaveAndRow; j++)
                        {
                            var levelMonsterConfig = new LevelMonsterData();
                            levelMonsterConfig.Deserialize(reader);
                            monstersForCurrentWaveAndRow.Add(levelMonsterConfig);
                        }
                        waveMonsters.Add(monstersForCurrentWaveAndRow);
                    }

                    LevelMonsterConfigs[race].Add(levelOrder, waveMonsters);
                }
            }

            // Set last, so Ready is true only after both tables have been read in full.
            Ready = true;
        }
    }
}
