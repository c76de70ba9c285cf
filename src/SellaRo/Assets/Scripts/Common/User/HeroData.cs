/*
 * Reads and writes a hero's fields as binary in one fixed order: occupation name, level, tier as
 * an int, then a count-prefixed list of ability levels. Deserialize must read exactly what
 * Serialize writes.
 */
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common.User
{
    /// <summary>
    /// A hero's occupation, level, tier and ability levels (one per ability slot).
    /// </summary>
    public class HeroData : IBinarySerializable
    {
        public string OccupationName { get; set; }
        public int HeroLevel { get; set; }
        public HeroTier Tier { get; set; }
        public List<int> AbilityLevels { get; set; } = new List<int>();

        public virtual void Serialize(BinaryWriter writer)
        {
            writer.Write(OccupationName);
            writer.Write(HeroLevel);
            writer.Write((int) Tier);
            // The count goes first so reading knows how many ints follow: levels [1, 3, 2] are
            // written as 3, 1, 3, 2.
            writer.Write(AbilityLevels.Count);
            foreach (var level in AbilityLevels)
                writer.Write(level);
        }

        public virtual void Deserialize(BinaryReader reader)
        {
            OccupationName = reader.ReadString();
            HeroLevel = reader.ReadInt32();
            Tier = (HeroTier) reader.ReadInt32();
            var count = reader.ReadInt32();
            AbilityLevels = new List<int>();
            for (var i = 0; i < count; i++)
                AbilityLevels.Add(reader.ReadInt32());
        }
    }
}
