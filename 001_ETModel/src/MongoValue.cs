using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;

namespace ETModel
{
    /// <summary>
    /// A value in BSON form for the DB messages: the value is wrapped in a document, so any T
    /// (a document, an entity; null is left out) makes the trip and comes back as the same type.
    /// </summary>
    public class MongoValue<T>
    {
        [BsonIgnoreIfNull]
        public T Value;

        public static byte[] ToBson(T value) => new MongoValue<T> { Value = value }.ToBson();

        public static T FromBson(byte[] bytes) => BsonSerializer.Deserialize<MongoValue<T>>(bytes).Value;
    }

    /// <summary>
    /// A list of values in BSON form for the DB messages, wrapped like MongoValue.
    /// </summary>
    public class MongoList<T>
    {
        public List<T> Values;

        public static byte[] ToBson(List<T> values) => new MongoList<T> { Values = values }.ToBson();

        public static List<T> FromBson(byte[] bytes) => BsonSerializer.Deserialize<MongoList<T>>(bytes).Values;
    }
}
