using System.Net;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.Serializers;

namespace ETModel
{
    /// <summary>
    /// A blocked IP; Time is when the block ends (negative: never).
    /// </summary>
    [BsonIgnoreExtraElements]
    public class BlackIp
    {
        [BsonId, BsonSerializer(typeof (IPAddressSerializer))]
        public IPAddress Address;

        public int Time;

        public string Reason;
    }

    [BsonIgnoreExtraElements]
    public class WhiteIp
    {
        [BsonId, BsonSerializer(typeof (IPAddressSerializer))]
        public IPAddress Address;

        public string Memo;
    }

    /// <summary>
    /// A blocked account; Time is when the block ends (negative: never).
    /// </summary>
    [BsonIgnoreExtraElements]
    public class BlackUser
    {
        [BsonId]
        public string Account;

        public int Time;

        public string Reason;
    }

    [BsonIgnoreExtraElements]
    public class WhiteUser
    {
        [BsonId]
        public string Account;

        public string Memo;
    }

    /// <summary>
    /// An account banned from chat; Time is when the ban ends (negative: never).
    /// </summary>
    [BsonIgnoreExtraElements]
    public class BlackChat
    {
        [BsonId]
        public string Account;

        public int Time;

        public string Reason;
    }

    /// <summary>
    /// An IP address stored as its text.
    /// </summary>
    public class IPAddressSerializer : SerializerBase<IPAddress>
    {
        public override IPAddress Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
        {
            return IPAddress.Parse(context.Reader.ReadString());
        }

        public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, IPAddress value)
        {
            context.Writer.WriteString(value.ToString());
        }
    }
}
