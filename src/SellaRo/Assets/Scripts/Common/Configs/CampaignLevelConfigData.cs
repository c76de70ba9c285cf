/*
 * Defines the binary records for a campaign level, its loot drops and the monsters placed in its
 * waves. Each type writes and reads its own fields through BinaryWriter and BinaryReader in one
 * fixed order. The two orders must stay identical, because the stream carries no field names or
 * tags. A level record nests its loot records behind two count prefixes, and a monster record
 * appends its fields after whatever HeroData writes.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.Configs
{
    /// <summary>
    /// Name, Description and SceneName must be non-null before Serialize, because
    /// BinaryWriter.Write(string) throws on null.
    /// </summary>
    public class CampaignLevelConfigData : IBinarySerializable
    {
        public int LevelId { get; set; }
        public GlobalCommon.CampaignRace Race { get; set; }
        public int Order { get; set;}
        public string Name { get; set; }
        public string Description { get; set; }
        public string SceneName { get; set; }
        /// <summary>
        /// Deserialize adds to these lists rather than replacing them, so read into a fresh
        /// instance or the loaded drops stack on top of existing ones.
        /// </summary>
        public List<LootDropItemData> LootDropsFirstTime = new List<LootDropItemData>();
        public List<LootDropItemData> LootDropsAfterwards = new List<LootDropItemData>();

        public byte MythrilDrop { get; set; }
        /// <summary>
        /// Kept as short (Int16), so the stored values are limited to the range -32768..32767.
        /// </summary>
        public short ElementShardDropRateOf10000 { get; set; }
        public short FirstTimeElementShardDropRateOf10000 { get; set; }
        public GlobalCommon.GemElement ElementShardDropElement { get; set; }

        /// <summary>
        /// Layout: three ints, three length-prefixed strings, a byte, two shorts, a byte, then each
        /// loot list as an Int32 count followed by that many LootDropItemData records.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(LevelId);
            writer.Write((int)Race);
            writer.Write(Order);
            writer.Write(Name);
            writer.Write(Description);
            writer.Write(SceneName);

            // The scalar drop fields go before both loot lists, and Deserialize must keep that
            // same position.
            writer.Write(MythrilDrop);
            writer.Write(ElementShardDropRateOf10000);
            writer.Write(FirstTimeElementShardDropRateOf10000);
            // Narrowed to a byte, so GemElement values above 255 would not survive the round trip.
            writer.Write((byte)ElementShardDropElement);


            // The count prefix tells Deserialize how many records to read, because loot records
            // have variable length from their string field.
            writer.Write(LootDropsFirstTime.Count);

            foreach (var ld in LootDropsFirstTime)
            {
                ld.Serialize(writer);
            }

            writer.Write(LootDropsAfterwards.Count);

            foreach (var ld in LootDropsAfterwards)
            {
                ld.Serialize(writer);
            }
        }

        /// <summary>
        /// Reads in exactly the Serialize order; any mismatch shifts every later field and yields
        /// garbage values or an EndOfStreamException.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            this.LevelId = reader.ReadInt32();
            // The enum is widened to Int32 on write, so four bytes are read back here, unlike the
            // single byte used for the element.
            this.Race = (GlobalCommon.CampaignRace)reader.ReadInt32();
            this.Order = reader.ReadInt32();
            this.Name = reader.ReadString();
            this.Description = reader.ReadString();
            this.SceneName = reader.ReadString();

            this.MythrilDrop = reader.ReadByte();
            this.ElementShardDropRateOf10000 = reader.ReadInt16();
            this.FirstTimeElementShardDropRateOf10000 = reader.ReadInt16();
            this.ElementShardDropElement = (GlobalCommon.GemElement)reader.ReadByte();

            // A count of zero skips the loop and leaves the list as it was.
            int countFT = reader.ReadInt32();

            for (int i = 0; i < countFT; i++)
            {
                LootDropItemData ld = new LootDropItemData();
                ld.Deserialize(reader);
                this.LootDropsFirstTime.Add(ld);
            }

            int count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                LootDropItemData ld = new LootDropItemData();
                ld.Deserialize(reader);
                this.LootDropsAfterwards.Add(ld);
            }
        }
    }


    /// <summary>
    /// The monster's own fields follow the bytes written by HeroData, so a reader must use this
    /// type to consume the whole record.
    /// </summary>
    public class LevelMonsterData : HeroData
    {
        public GlobalCommon.CampaignRace CampaignRace { get; set; }
        public int LevelOrder { get; set; }
        public int WaveIndex { get; set; }
        public bool IsFrontRow { get; set; }
        public int InitialAbilityChargePercentage { get; set; }
        public bool IsBoss { get; set; }
        public byte AIAbilityTendencyStupidityPercent { get; set; }
        public byte AIEvaluationStupidityPercent { get; set; }


        public override void Serialize(BinaryWriter writer)
        {
            // The base fields are written first, and Deserialize reads them first for the same
            // reason.
            base.Serialize(writer);

            writer.Write((int)CampaignRace);
            writer.Write(LevelOrder);
            writer.Write(WaveIndex);
            writer.Write(IsFrontRow);
            writer.Write(InitialAbilityChargePercentage);
            writer.Write(IsBoss);
            writer.Write(AIAbilityTendencyStupidityPercent);
            writer.Write(AIEvaluationStupidityPercent);
        }

        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);
            CampaignRace = (GlobalCommon.CampaignRace)reader.ReadInt32();
            LevelOrder = reader.ReadInt32();
            WaveIndex = reader.ReadInt32();
            IsFrontRow = reader.ReadBoolean();
            InitialAbilityChargePercentage = reader.ReadInt32();
            IsBoss = reader.ReadBoolean();
            AIAbilityTendencyStupidityPercent = reader.ReadByte();
            AIEvaluationStupidityPercent = reader.ReadByte();
        }


        /// <summary>
        /// Builds a new monster from the listed properties and gives it a freshly filled
        /// AbilityLevels list, so later edits to the clone's list leave the original's list
        /// unchanged.
        /// </summary>
        public LevelMonsterData Clone()
        {
            LevelMonsterData clone = new LevelMonsterData
            {
                OccupationName = OccupationName,
                HeroLevel = HeroLevel,
                Tier = Tier,
                CampaignRace = CampaignRace,
                LevelOrder = LevelOrder,
                WaveIndex = WaveIndex,
                IsFrontRow = IsFrontRow,
                AbilityLevels = new List<int>(),
                InitialAbilityChargePercentage = InitialAbilityChargePercentage,
                IsBoss = IsBoss,
                AIAbilityTendencyStupidityPercent = this.AIAbilityTendencyStupidityPercent,
                AIEvaluationStupidityPercent = this.AIEvaluationStupidityPercent,
            };

            // Copies the level values one by one into the new list created in the initializer,
            // rather than sharing the original's list.
            foreach (int lvl in this.AbilityLevels)
            {
                clone.AbilityLevels.Add(lvl);
            }

            return clone;
        }
    } // class

    /// <summary>
    /// One entry in a loot table, serialized as 2 + 1 + string + 4 + 4 bytes.
    /// </summary>
    public class LootDropItemData : IBinarySerializable
    {
        public short ProbabilityPercentage;
        public GlobalCommon.LootDropType LootType;
        public string LootTypeStringArg;
        public int MinDropCount;
        public int MaxDropCount;

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(ProbabilityPercentage);
            // LootDropType is stored in one byte, matching the ReadByte below.
            writer.Write((byte)LootType);
            writer.Write(LootTypeStringArg);
            writer.Write(MinDropCount);
            writer.Write(MaxDropCount);
        }

        public void Deserialize(BinaryReader reader)
        {
            ProbabilityPercentage = reader.ReadInt16();
            LootType = (GlobalCommon.LootDropType)reader.ReadByte();
            LootTypeStringArg = reader.ReadString();
            MinDropCount = reader.ReadInt32();
            MaxDropCount = reader.ReadInt32();
        }
    }
}
