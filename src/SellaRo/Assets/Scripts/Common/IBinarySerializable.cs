/*
 * Binary write and read; Deserialize must mirror Serialize's field order.
 */
using System.IO;

namespace Common.Assets.Scripts.Common
{
    public interface IBinarySerializable
    {
        void Serialize(BinaryWriter writer);
        void Deserialize(BinaryReader reader);
    }
}
