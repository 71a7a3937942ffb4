/*
 * Turns messages into protobuf bytes and back with the library's default runtime type model, which
 * follows each type's contract attributes.
 */
using System;
using System.IO;
using ProtoBuf.Meta;

namespace ETModel
{
    /// <summary>
    /// Packs messages in protobuf, as clients send and read them.
    /// </summary>
    public class ProtobufPacker : IMessagePacker
    {
        public byte[] SerializeTo(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Writes only the message body, with no length prefix or type marker.
                RuntimeTypeModel.Default.Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        public object DeserializeFrom(Type type, byte[] bytes, int index, int count)
        {
            // Reads just the count bytes from index, so a packet inside a larger buffer is read
            // where it lies.
            using (MemoryStream stream = new MemoryStream(bytes, index, count))
            {
                return RuntimeTypeModel.Default.Deserialize(type, stream);
            }
        }
    }
}
