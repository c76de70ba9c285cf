/*
 * Describes one hero kind and writes it to, or reads it from, a binary stream. Serialize writes
 * the five strings and the slot count, then each slot's entry count and every entry's name and
 * passive flag. Deserialize reads the same fields in the same order. The two methods must change
 * together, because one field out of step makes every later read wrong.
 */
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common.Hero
{
    /// <summary>
    /// A kind of hero: its names, texts, portrait and ability slots. Each slot lists the ability
    /// of each ability level, level 1 first.
    /// </summary>
    public class HeroOccupation : IBinarySerializable
    {
        public string OccupationName { get; set; }
        public string ClientDisplayName { get; set; }
        public string PortriatSpritePath { get; set; }
        public string BackgroundInfo { get; set; }
        public string DropArea { get; set; }
        /// <summary>
        /// Starts empty, so an occupation with no slots writes a count of 0 and reads back with an
        /// empty list.
        /// </summary>
        public List<AbilitySlot> AbilitySlots { get; set; } = new List<AbilitySlot>();

        public void Serialize(BinaryWriter writer)
        {
            // BinaryWriter.Write(string) throws on null, so all five strings must be set before
            // serializing.
            writer.Write(OccupationName);
            writer.Write(ClientDisplayName);
            writer.Write(PortriatSpritePath);
            writer.Write(BackgroundInfo);
            writer.Write(DropArea);
            writer.Write(AbilitySlots.Count);
            foreach (var slot in AbilitySlots)
            {
                writer.Write(slot.Abilities.Count);
                foreach (var entry in slot.Abilities)
                {
                    writer.Write(entry.AbilityName);
                    writer.Write(entry.IsPassiveAbility);
                }
            }
        }

        public void Deserialize(BinaryReader reader)
        {
            OccupationName = reader.ReadString();
            ClientDisplayName = reader.ReadString();
            PortriatSpritePath = reader.ReadString();
            BackgroundInfo = reader.ReadString();
            DropArea = reader.ReadString();
            // A fresh list replaces any slots already held, so reading into a used object does not
            // append to them.
            AbilitySlots = new List<AbilitySlot>();
            var slotCount = reader.ReadInt32();
            for (var i = 0; i < slotCount; i++)
            {
                var slot = new AbilitySlot();
                var entryCount = reader.ReadInt32();
                for (var j = 0; j < entryCount; j++)
                    slot.Abilities.Add(new AbilitySlotEntry {AbilityName = reader.ReadString(), IsPassiveAbility = reader.ReadBoolean()});
                AbilitySlots.Add(slot);
            }
        }
    }

    public class AbilitySlot
    {
        public List<AbilitySlotEntry> Abilities { get; set; } = new List<AbilitySlotEntry>();
    }

    public class AbilitySlotEntry
    {
        public string AbilityName { get; set; }
        public bool IsPassiveAbility { get; set; }
    }
}
