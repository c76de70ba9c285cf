/*
 * Holds the one shared HeroFactory and fills it from a binary config asset. The asynchronous
 * Initialize sets Instance at once and deserializes only when the asset arrives. Until then
 * Instance exists but its maps are empty. The binary layout is the occupation count and
 * occupations, followed by the ability section that HeroFactory.Abilities handles.
 */
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common.Hero;
using Scripts.Client.Common;
using UnityEngine;

namespace Scripts.Client.GamePlay.Hero
{
    /// <summary>
    /// The hero occupations by name, read from the "HeroFactory" config file.
    /// </summary>
    public partial class HeroFactory : IBinarySerializable
    {
        public static HeroFactory Instance { get; private set; }

        public readonly Dictionary<string, HeroOccupation> OccupationMap = new Dictionary<string, HeroOccupation>();

        /// <summary>
        /// Creates an empty factory without loading anything. A later asynchronous Initialize then
        /// finds Instance set and loads nothing.
        /// </summary>
        public static void Initialize()
        {
            if (Instance == null)
                Instance = new HeroFactory();
        }

        /// <summary>
        /// Only the first call loads the file; later calls get an empty pending action.
        /// </summary>
        public static PendingAction Initialize(string assetbundleName, string configFileName)
        {
            if (Instance == null)
            {
                Instance = new HeroFactory();
                // Instance is read inside the callback, so the data lands in whatever Instance
                // holds when the asset finishes loading.
                return ResourceManager.LoadAssetAsync<TextAsset>(assetbundleName, configFileName, asset =>
                {
                    using (var reader = new BinaryReader(new MemoryStream(asset.bytes)))
                    {
                        Instance.Deserialize(reader);
                    }
                });
            }

            // The already-complete action lets callers wait the same way whether or not a load was
            // started.
            return PendingAction.CreateEmpty(null);
        }

        public HeroOccupation GetHeroOccupation(string occupationName)
        {
            return OccupationMap[occupationName];
        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(OccupationMap.Count);
            foreach (var occupation in OccupationMap.Values)
                occupation.Serialize(writer);
            SerializeAbilities(writer);
        }

        public void Deserialize(BinaryReader reader)
        {
            OccupationMap.Clear();
            var count = reader.ReadInt32();
            for (var i = 0; i < count; i++)
            {
                var occupation = new HeroOccupation();
                occupation.Deserialize(reader);
                OccupationMap.Add(occupation.OccupationName, occupation);
            }
            // The ability section follows the occupations in the stream, so it must be read after
            // them.
            DeserializeAbilities(reader);
        }
    }
}
