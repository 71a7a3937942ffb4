using System;
using System.IO;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace ETModel
{
    /// <summary>
    /// Packs messages as BSON documents; the servers talk to each other in it.
    /// </summary>
    public class MongoPacker : IMessagePacker
    {
        public byte[] SerializeTo(object obj)
        {
            return obj.ToBson(obj.GetType());
        }

        public object DeserializeFrom(Type type, byte[] bytes, int index, int count)
        {
            using (MemoryStream stream = new MemoryStream(bytes, index, count))
            {
                return BsonSerializer.Deserialize(stream, type);
            }
        }
    }
}
