using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Common.Assets.Scripts.Common;
using Scripts.Client.GamePlay.Hero;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities
{
    /// <summary>
    /// One level of an ability, as the HeroFactory config file holds it: its texts (localization
    /// keys), icon, and its strength as a share of a hero attribute.
    /// </summary>
    public class HeroAbilityConfiguration : IBinarySerializable
    {
        public string AbilityName { get; set; }
        public string ClientDisplayName { get; set; }
        public string GeneralDescription { get; set; }
        public string IconName { get; set; }
        public float AttributeRatio { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(AbilityName);
            writer.Write(ClientDisplayName);
            writer.Write(GeneralDescription);
            writer.Write(IconName);
            writer.Write(AttributeRatio);
        }

        public void Deserialize(BinaryReader reader)
        {
            AbilityName = reader.ReadString();
            ClientDisplayName = reader.ReadString();
            GeneralDescription = reader.ReadString();
            IconName = reader.ReadString();
            AttributeRatio = reader.ReadSingle();
        }
    }

    /// <summary>An ability used in battle; its strength scales with the hero's attack.</summary>
    public class BattleAbilityConfiguration : HeroAbilityConfiguration
    {
    }

    /// <summary>An ability that always works; its strength scales with the hero's hit points.</summary>
    public class PassiveAbilityConfiguration : HeroAbilityConfiguration
    {
    }

    public class HeroAbility
    {
        /// <summary>The ability's strength for the hero, e.g. "(45)" for ratio 1.5 and attack 30.</summary>
        public static string GetDetailDescription(HeroAbilityConfiguration config, HeroStatus status, List<string> abilityNames, List<UnitBuff> buffs)
        {
            var attribute = config is PassiveAbilityConfiguration ? status.Hp : status.Attack;
            return $"({Mathf.RoundToInt(attribute * config.AttributeRatio)})";
        }
    }
}
