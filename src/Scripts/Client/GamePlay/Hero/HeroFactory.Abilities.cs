/*
 * Reads and writes the ability and attribute half of the config file, and derives a hero's stats
 * and ability names from it. Deserialize in the other part of HeroFactory reads the occupations,
 * then calls DeserializeAbilities on the same reader. The abilities, attributes and occupations
 * must therefore be read in the same order SerializeAbilities and Serialize write them. Lookups
 * index the dictionaries directly, so an unknown name throws KeyNotFoundException rather than
 * returning null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Common.User;

namespace Scripts.Client.GamePlay.Hero
{
    /// <summary>A hero's hit points and attack.</summary>
    public class HeroStatus
    {
        public int Hp { get; set; }
        public int Attack { get; set; }
    }

    /// <summary>
    /// The ability configs by name and each occupation's attributes at level 1 and their gain per
    /// level, stored after the occupations in the config file.
    /// </summary>
    public partial class HeroFactory
    {
        /// <summary>Each tier above Common adds this share of the attributes.</summary>
        public const float TierAttributeBonus = 0.5f;

        public readonly Dictionary<string, BattleAbilityConfiguration> BattleAbilityMap = new Dictionary<string, BattleAbilityConfiguration>();
        public readonly Dictionary<string, PassiveAbilityConfiguration> PassiveAbilityMap = new Dictionary<string, PassiveAbilityConfiguration>();
        public readonly Dictionary<string, HeroStatus[]> AttributeMap = new Dictionary<string, HeroStatus[]>();

        public BattleAbilityConfiguration GetBattleAbilityConfig(string abilityName)
        {
            return BattleAbilityMap[abilityName];
        }

        public PassiveAbilityConfiguration GetPassiveAbilityConfig(string abilityName)
        {
            return PassiveAbilityMap[abilityName];
        }

        public HeroStatus GetHeroAttributes(string occupationName, int heroLevel, HeroTier tier)
        {
            var attributes = AttributeMap[occupationName];
            // The tier's enum value scales every stat. A tier of value 2 gives 1 + 2 * 0.5 = 2.
            // With a level-1 Hp of 100, a gain of 10 and level 5, Hp is (100 + 10 * 4) * 2 = 280.
            // At level 1 only the base counts. The int cast drops any fraction.
            var factor = 1 + (int) tier * TierAttributeBonus;
            return new HeroStatus
            {
                Hp = (int) ((attributes[0].Hp + attributes[1].Hp * (heroLevel - 1)) * factor),
                Attack = (int) ((attributes[0].Attack + attributes[1].Attack * (heroLevel - 1)) * factor)
            };
        }

        /// <summary>The ability of each slot at the hero's level in it.</summary>
        public List<string> GetHeroAbilityNames(HeroData hero)
        {
            var slots = GetHeroOccupation(hero.OccupationName).AbilitySlots;
            // AbilityLevels is 1-based and parallel to the slots. For slot i, level 1 picks
            // Abilities[0]. A level of 0, or one past the slot's list, is out of range.
            return slots.Select((slot, i) => slot.Abilities[hero.AbilityLevels[i] - 1].AbilityName).ToList();
        }

        /// <summary>
        /// Each occupation's array is written as Hp, Attack pairs. DeserializeAbilities reads
        /// exactly two pairs per occupation, so each written array must hold two entries: level 1
        /// first, then the gain per level.
        /// </summary>
        private void SerializeAbilities(BinaryWriter writer)
        {
            Write(writer, BattleAbilityMap.Values);
            Write(writer, PassiveAbilityMap.Values);
            writer.Write(AttributeMap.Count);
            foreach (var pair in AttributeMap)
            {
                writer.Write(pair.Key);
                foreach (var status in pair.Value)
                {
                    writer.Write(status.Hp);
                    writer.Write(status.Attack);
                }
            }
        }

        private void DeserializeAbilities(BinaryReader reader)
        {
            Read(reader, BattleAbilityMap);
            Read(reader, PassiveAbilityMap);
            AttributeMap.Clear();
            var count = reader.ReadInt32();
            for (var i = 0; i < count; i++)
            {
                // The array initializer runs left to right, so the four reads take Hp then Attack
                // for level 1, then Hp then Attack for the per-level gain.
                AttributeMap.Add(reader.ReadString(), new[]
                {
                    new HeroStatus {Hp = reader.ReadInt32(), Attack = reader.ReadInt32()},
                    new HeroStatus {Hp = reader.ReadInt32(), Attack = reader.ReadInt32()}
                });
            }
        }

        private static void Write<T>(BinaryWriter writer, ICollection<T> configs) where T : HeroAbilityConfiguration
        {
            writer.Write(configs.Count);
            foreach (var config in configs)
                config.Serialize(writer);
        }

        /// <summary>
        /// The map is cleared first, so a second load replaces the old configs instead of merging
        /// with them. Dictionary.Add throws if two configs share an AbilityName.
        /// </summary>
        private static void Read<T>(BinaryReader reader, Dictionary<string, T> map) where T : HeroAbilityConfiguration, new()
        {
            map.Clear();
            var count = reader.ReadInt32();
            for (var i = 0; i < count; i++)
            {
                var config = new T();
                config.Deserialize(reader);
                map.Add(config.AbilityName, config);
            }
        }
    }
}
