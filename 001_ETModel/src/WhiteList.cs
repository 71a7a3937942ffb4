/*
 * Records for the block and allow lists: blocked IPs, allowed IPs, blocked accounts, allowed
 * accounts and accounts banned from chat. Each record is stored as a Bson document whose id is its
 * address or account, so there is at most one record per key in a collection. Each type also has a
 * binary form, and its Deserialize must read the fields in exactly the order its Serialize writes
 * them. IPAddressSerializer lets an IPAddress serve as the Bson id by storing it as text.
 */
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
    [JsonBinary(107)]
    public class BlackIp : AJsonBinary<BlackIp>
    {
        /// <summary>
        /// With the address as the id, a second block of the same IP replaces the first record
        /// instead of adding another. The address is stored as text by IPAddressSerializer.
        /// </summary>
        [BsonId, BsonSerializer(typeof (IPAddressSerializer))]
        public IPAddress Address;

        public int Time;

        public string Reason;

        public override void Serialize(BufferWriter writer)
        {
            // Address must be set before serializing, since its text is written. On reading,
            // IPAddress.Parse throws FormatException on text that is not an address.
            writer.WriteString(this.Address.ToString());
            // Time is written as a variable-length int, after the address and before the reason.
            // Deserialize reads it back in the same position.
            writer.WriteVarLenInt32(this.Time);
            writer.WriteString(this.Reason);
        }

        public override void Deserialize(BufferReader reader)
        {
            this.Address = IPAddress.Parse(reader.ReadString());
            this.Time = reader.ReadVarLenInt32();
            this.Reason = reader.ReadString();
        }
    }

    /// <summary>
    /// An allowed IP with a free-text memo, keyed by the address as BlackIp is.
    /// </summary>
    [BsonIgnoreExtraElements]
    [JsonBinary(108)]
    public class WhiteIp : AJsonBinary<WhiteIp>
    {
        [BsonId, BsonSerializer(typeof (IPAddressSerializer))]
        public IPAddress Address;

        public string Memo;

        public override void Serialize(BufferWriter writer)
        {
            writer.WriteString(this.Address.ToString());
            writer.WriteString(this.Memo);
        }

        public override void Deserialize(BufferReader reader)
        {
            this.Address = IPAddress.Parse(reader.ReadString());
            this.Memo = reader.ReadString();
        }
    }

    /// <summary>
    /// A blocked account; Time is when the block ends (negative: never).
    /// </summary>
    [BsonIgnoreExtraElements]
    [JsonBinary(109)]
    public class BlackUser : AJsonBinary<BlackUser>
    {
        /// <summary>
        /// The account string is the document id, so there is one block record per account.
        /// </summary>
        [BsonId]
        public string Account;

        public int Time;

        public string Reason;

        public override void Serialize(BufferWriter writer)
        {
            writer.WriteString(this.Account);
            writer.WriteVarLenInt32(this.Time);
            writer.WriteString(this.Reason);
        }

        public override void Deserialize(BufferReader reader)
        {
            this.Account = reader.ReadString();
            this.Time = reader.ReadVarLenInt32();
            this.Reason = reader.ReadString();
        }
    }

    /// <summary>
    /// An allowed account with a free-text memo, keyed by the account.
    /// </summary>
    [BsonIgnoreExtraElements]
    [JsonBinary(110)]
    public class WhiteUser : AJsonBinary<WhiteUser>
    {
        [BsonId]
        public string Account;

        public string Memo;

        public override void Serialize(BufferWriter writer)
        {
            writer.WriteString(this.Account);
            writer.WriteString(this.Memo);
        }

        public override void Deserialize(BufferReader reader)
        {
            this.Account = reader.ReadString();
            this.Memo = reader.ReadString();
        }
    }

    /// <summary>
    /// An account banned from chat; Time is when the ban ends (negative: never).
    /// </summary>
    [BsonIgnoreExtraElements]
    [JsonBinary(127)]
    public class BlackChat : AJsonBinary<BlackChat>
    {
        /// <summary>
        /// Same layout and field order as BlackUser, but used for chat bans.
        /// </summary>
        [BsonId]
        public string Account;

        public int Time;

        public string Reason;

        public override void Serialize(BufferWriter writer)
        {
            writer.WriteString(this.Account);
            writer.WriteVarLenInt32(this.Time);
            writer.WriteString(this.Reason);
        }

        public override void Deserialize(BufferReader reader)
        {
            this.Account = reader.ReadString();
            this.Time = reader.ReadVarLenInt32();
            this.Reason = reader.ReadString();
        }
    }

    /// <summary>
    /// An IP address stored as its text.
    /// </summary>
    public class IPAddressSerializer : SerializerBase<IPAddress>
    {
        /// <summary>
        /// Expects a Bson string. A value of another Bson type makes ReadString throw, and text
        /// that is not an address makes Parse throw.
        /// </summary>
        public override IPAddress Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
        {
            return IPAddress.Parse(context.Reader.ReadString());
        }

        public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, IPAddress value)
        {
            // ToString gives dotted text for IPv4 and standard text for IPv6, both of which
            // Deserialize parses back.
            context.Writer.WriteString(value.ToString());
        }
    }
}
