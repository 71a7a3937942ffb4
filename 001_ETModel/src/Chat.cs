/*
 * Defines four protobuf-net contract types, Chat, LegionFigure, PlayerFigure and BulletChat, that
 * share one serialization scheme. Each instance writes itself into a BufferWriter as a single
 * length-prefixed message and reads itself back the same way. Byte-array and Base64 text forms are
 * built on top of that. Static helpers encode whole arrays or lists without a per-object prefix,
 * so their output must be read with the matching static ToArray or ToList and not with an instance
 * Deserialize. Chat and BulletChat also keep the unfiltered message beside the word-filtered one
 * for logging.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;
using ProtoBuf.Meta;

namespace ETModel
{
    /// <summary>
    /// The ProtoMember tag numbers below define the wire format: renumbering or reusing a tag makes
    /// previously stored bytes, including Base64 text from ToRedisText, decode into the wrong
    /// members.
    /// </summary>
    [JsonBinary(3)]
    [ProtoContract(Serializer = typeof(ChatSerializer))]
    public class Chat : Serializer.IProtobuf, Serializer.IBufferFormatter, Serializer.IRedisText
    {
        [ProtoMember(1)]
        public long Id { get; set; }

        [ProtoMember(2)]
        public int Channel { get; set; }

        [ProtoMember(3)]
        public int Type { get; set; }

        /// <summary>
        /// Bit flags read by IsRemoved (8) and IsRead (16); no other bit is interpreted in this
        /// class.
        /// </summary>
        [ProtoMember(4)]
        public int State { get; set; }

        [ProtoMember(5)]
        public int Time { get; set; }

        /// <summary>
        /// The initializer keeps a new Chat's Message non-null, and DefaultValue("") marks empty as
        /// the protobuf-net default for this member.
        /// </summary>
        [ProtoMember(6)]
        [DefaultValue("")]
        public string Message { get; set; } = "";

        [ProtoMember(7)]
        public int Payload { get; set; }

        /// <summary>
        /// OverwriteList makes deserializing into an existing instance replace the array instead of
        /// appending to it; IsPacked writes the ints as one packed block.
        /// </summary>
        [ProtoMember(8, OverwriteList = true, IsPacked = true)]
        public int[] Payloads { get; set; }

        [ProtoMember(9)]
        public long ActorId { get; set; }

        [ProtoMember(10)]
        [DefaultValue("")]
        public string Name { get; set; } = "";

        [ProtoMember(11)]
        public int Icon { get; set; }

        [ProtoMember(12)]
        public long HeadFrame { get; set; }

        [ProtoMember(13)]
        public long Title { get; set; }

        [ProtoMember(14)]
        public long ChatFrame { get; set; }

        [ProtoMember(15)]
        public int Dist { get; set; }
        
        /// <summary>
        /// A nested LegionFigure, encoded as a sub-message under tag 16.
        /// </summary>
        [ProtoMember(16)]
        public LegionFigure Legion { get; set; }

        /// <summary>
        /// Gets the same packed, overwriting treatment as Payloads.
        /// </summary>
        [ProtoMember(17, OverwriteList = true, IsPacked = true)]
        public int[] Relics { get; set; }

        /// <summary>
        /// Type is compared with exact values, so any Type other than 1 or 2 makes both IsSystem
        /// and IsNormal false.
        /// </summary>
        public bool IsSystem => Type == 1;
        public bool IsNormal => Type == 2;

        /// <summary>
        /// Example: State 24 (8 + 16) makes IsRemoved and IsRead both true; State 8 makes only
        /// IsRemoved true.
        /// </summary>
        public bool IsRemoved => (State & 8) != 0;
        public bool IsRead => (State & 16) != 0;

        /// <summary>
        /// Writes a varint length and then the message; field number 0 puts no field tag before the
        /// length, so several messages can sit back to back in one stream and be read one at a
        /// time.
        /// </summary>
        public void Serialize(BufferWriter writer)
        {
            var stream = writer.GetStream();
            RuntimeTypeModel.Default.SerializeWithLengthPrefix(stream, this, typeof(Chat), PrefixStyle.Base128, 0);
        }

        /// <summary>
        /// Reads exactly one length-prefixed message into this instance, so it needs bytes from the
        /// instance Serialize, not from the static ToBytes helpers.
        /// </summary>
        public void Deserialize(BufferReader reader)
        {
            var stream = reader.GetStream();
            RuntimeTypeModel.Default.DeserializeWithLengthPrefix(stream, this, typeof(Chat), PrefixStyle.Base128, 0);
        }

        public byte[] Serialize()
        {
            // Takes the writer from BufferWriter.Current, writes this message into it and returns
            // writer.ToArray().
            var writer = BufferWriter.Current;
            Serialize(writer);
            return writer.ToArray();
        }

        public void Deserialize(byte[] bytes)
        {
            // The using declaration disposes the reader when the method returns, after the message
            // has been read into this instance.
            using var reader = BufferReader.GetInstance(bytes);
            Deserialize(reader);
        }

        public string ToRedisText()
        {
            // Base64 of the length-prefixed bytes, so the text form carries the prefix as well;
            // FromRedisText reverses both steps.
            return Convert.ToBase64String(Serialize());
        }

        public void FromRedisText(string text)
        {
            // Convert.FromBase64String throws FormatException on text that is not valid Base64.
            Deserialize(Convert.FromBase64String(text));
        }

        #region ToXXX / ToXXXsubservice

        //string
        public static string ToString(Chat[] array)
        {
            // Base64 of ToBytes(array): one unprefixed encoding of the whole array.
            return Convert.ToBase64String(ToBytes(array));
        }

        //string
        public static string ToString(List<Chat> list)
        {
            return Convert.ToBase64String(ToBytes(list));
        }

        //to array
        public static Chat[] ToArray(string text)
        {
            // Reverses ToString(Chat[]) by decoding the Base64 and then handing the bytes to
            // ToArray(byte[]).
            return ToArray(Convert.FromBase64String(text));
        }

        //to list
        public static List<Chat> ToList(string text)
        {
            return ToList(Convert.FromBase64String(text));
        }

        //bytes

        public static byte[] ToBytes(Chat[] array)
        {
            // Serializes the array as a root collection without a length prefix, then returns
            // writer.ToArray().
            var writer = BufferWriter.Current;
            RuntimeTypeModel.Default.Serialize<Chat[]>(writer.GetStream(), array);
            return writer.ToArray();
        }

        public static byte[] ToBytes(List<Chat> list)
        {
            var writer = BufferWriter.Current;
            RuntimeTypeModel.Default.Serialize<List<Chat>>(writer.GetStream(), list);
            return writer.ToArray();
        }

        //from bytes
        public static Chat[] ToArray(byte[] bytes)
        {
            using var reader = BufferReader.GetInstance(bytes);
            // Reads the whole stream as a Chat[] root; the reader is disposed on return, after the
            // array is built.
            return RuntimeTypeModel.Default.Deserialize<Chat[]>(reader.GetStream());
        }

        //from bytes
        public static List<Chat> ToList(byte[] bytes)
        {
            using var reader = BufferReader.GetInstance(bytes);
            // Same as the array form, but the result is a List<Chat>.
            return RuntimeTypeModel.Default.Deserialize<List<Chat>>(reader.GetStream());
        }
        #endregion

        /// <summary>
        /// Holds the text from before Filter ran; like TargetGuid and TargetName, it has no
        /// ProtoMember attribute.
        /// </summary>
        public string FilterMessage;

        public void Filter()
        {
            // The original must be saved before Message is overwritten. A second call to Filter
            // stores the already filtered Message here.
            FilterMessage = Message;
            Message = WordFilter.I.Filter(Message);
        }

        public string GetLogMessage()
        {
            // A null or empty FilterMessage means Filter has not run or the original was empty, so
            // the current Message is returned; otherwise the unfiltered original is returned.
            if (string.IsNullOrEmpty(FilterMessage))
            {
                return Message;
            }

            return FilterMessage;
        }

        public string TargetGuid;
        public string TargetName;
    }

    /// <summary>
    /// Uses the same encoding scheme as Chat: the instance methods handle one length-prefixed
    /// message, and the static helpers handle whole arrays or lists without a prefix.
    /// </summary>
    [JsonBinary(4)]
    [ProtoContract(Serializer = typeof(LegionFigureSerializer))]
    public class LegionFigure : Serializer.IProtobuf, Serializer.IBufferFormatter, Serializer.IRedisText
    {
        [ProtoMember(1)]
        [DefaultValue("")]
        public string Guid { get; set; } = "";

        [ProtoMember(2)]
        [DefaultValue("")]
        public string Name { get; set; } = "";

        [ProtoMember(3)]
        public int Icon { get; set; }

        [ProtoMember(4)]
        public int Level { get; set; }

        [ProtoMember(5)]
        public int Exp { get; set; }

        [ProtoMember(6)]
        public int Count { get; set; }

        [ProtoMember(7)]
        [DefaultValue("")]
        public string Slogan { get; set; } = "";

        [ProtoMember(8)]
        public bool NeedAuth { get; set; }

        [ProtoMember(9)]
        public int AuthPower { get; set; }

        [ProtoMember(10)]
        public int State { get; set; }

        [ProtoMember(11)]
        public int Dist { get; set; }

        public void Serialize(BufferWriter writer)
        {
            var stream = writer.GetStream();
            // The type is passed explicitly, with the same Base128 varint prefix and field number
            // 0 as in Chat.
            RuntimeTypeModel.Default.SerializeWithLengthPrefix(stream, this, typeof(LegionFigure), PrefixStyle.Base128, 0);
        }

        public void Deserialize(BufferReader reader)
        {
            var stream = reader.GetStream();
            RuntimeTypeModel.Default.DeserializeWithLengthPrefix(stream, this, typeof(LegionFigure), PrefixStyle.Base128, 0);
        }

        public byte[] Serialize()
        {
            var writer = BufferWriter.Current;
            Serialize(writer);
            return writer.ToArray();
        }

        public void Deserialize(byte[] bytes)
        {
            // The reader lives only until the method returns, so the message must be fully read by
            // then.
            using var reader = BufferReader.GetInstance(bytes);
            Deserialize(reader);
        }

        public string ToRedisText()
        {
            // The text output holds the length prefix too, so it must be read back with
            // FromRedisText and not with ToArray(string).
            return Convert.ToBase64String(Serialize());
        }

        public void FromRedisText(string text)
        {
            Deserialize(Convert.FromBase64String(text));
        }

        #region ToXXX / ToXXXsubservice

        //string
        public static string ToString(LegionFigure[] array)
        {
            return Convert.ToBase64String(ToBytes(array));
        }

        //string
        public static string ToString(List<LegionFigure> list)
        {
            return Convert.ToBase64String(ToBytes(list));
        }

        //to array
        public static LegionFigure[] ToArray(string text)
        {
            // Decodes Base64 produced by ToString(LegionFigure[]) and passes the bytes to
            // ToArray(byte[]).
            return ToArray(Convert.FromBase64String(text));
        }

        //to list
        public static List<LegionFigure> ToList(string text)
        {
            return ToList(Convert.FromBase64String(text));
        }

        //bytes

        public static byte[] ToBytes(LegionFigure[] array)
        {
            var writer = BufferWriter.Current;
            // The whole array is written with no per-item length prefix.
            RuntimeTypeModel.Default.Serialize<LegionFigure[]>(writer.GetStream(), array);
            return writer.ToArray();
        }

        public static byte[] ToBytes(List<LegionFigure> list)
        {
            var writer = BufferWriter.Current;
            RuntimeTypeModel.Default.Serialize<List<LegionFigure>>(writer.GetStream(), list);
            return writer.ToArray();
        }

        //from bytes
        public static LegionFigure[] ToArray(byte[] bytes)
        {
            using var reader = BufferReader.GetInstance(bytes);
            return RuntimeTypeModel.Default.Deserialize<LegionFigure[]>(reader.GetStream());
        }

        //from bytes
        public static List<LegionFigure> ToList(byte[] bytes)
        {
            using var reader = BufferReader.GetInstance(bytes);
            return RuntimeTypeModel.Default.Deserialize<List<LegionFigure>>(reader.GetStream());
        }
        #endregion
    }

    /// <summary>
    /// Another contract on the same scheme, with tags 1 to 9; Guid and Name start as empty strings.
    /// </summary>
    [JsonBinary(5)]
    [ProtoContract(Serializer = typeof(PlayerFigureSerializer))]
    public class PlayerFigure : Serializer.IProtobuf, Serializer.IBufferFormatter, Serializer.IRedisText
    {
        [ProtoMember(1)]
        [DefaultValue("")]
        public string Guid { get; set; } = "";

        [ProtoMember(2)]
        [DefaultValue("")]
        public string Name { get; set; } = "";

        [ProtoMember(3)]
        public int Dist { get; set; }

        [ProtoMember(4)]
        public int Icon { get; set; }

        [ProtoMember(5)]
        public long Frame { get; set; }

        [ProtoMember(6)]
        public long Title { get; set; }

        [ProtoMember(7)]
        public int Level { get; set; }

        [ProtoMember(8)]
        public long Power { get; set; }
        
        [ProtoMember(9)]
        public int Payload { get; set; }

        public void Serialize(BufferWriter writer)
        {
            var stream = writer.GetStream();
            // One varint-length-prefixed message with no field tag, matching the other three
            // types.
            RuntimeTypeModel.Default.SerializeWithLengthPrefix(stream, this, typeof(PlayerFigure), PrefixStyle.Base128, 0);
        }

        public void Deserialize(BufferReader reader)
        {
            var stream = reader.GetStream();
            RuntimeTypeModel.Default.DeserializeWithLengthPrefix(stream, this, typeof(PlayerFigure), PrefixStyle.Base128, 0);
        }

        public byte[] Serialize()
        {
            var writer = BufferWriter.Current;
            Serialize(writer);
            return writer.ToArray();
        }

        public void Deserialize(byte[] bytes)
        {
            using var reader = BufferReader.GetInstance(bytes);
            Deserialize(reader);
        }

        public string ToRedisText()
        {
            // Carries the length prefix inside the Base64, so it pairs only with FromRedisText.
            return Convert.ToBase64String(Serialize());
        }

        public void FromRedisText(string text)
        {
            Deserialize(Convert.FromBase64String(text));
        }

        #region ToXXX / ToXXXsubservice

        //string
        public static string ToString(PlayerFigure[] array)
        {
            return Convert.ToBase64String(ToBytes(array));
        }

        //string
        public static string ToString(List<PlayerFigure> list)
        {
            return Convert.ToBase64String(ToBytes(list));
        }

        //to array
        public static PlayerFigure[] ToArray(string text)
        {
            return ToArray(Convert.FromBase64String(text));
        }

        //to list
        public static List<PlayerFigure> ToList(string text)
        {
            return ToList(Convert.FromBase64String(text));
        }

        //bytes

        public static byte[] ToBytes(PlayerFigure[] array)
        {
            var writer = BufferWriter.Current;
            // The array is encoded as one unprefixed root collection; it is read back by
            // ToArray(byte[]).
            RuntimeTypeModel.Default.Serialize<PlayerFigure[]>(writer.GetStream(), array);
            return writer.ToArray();
        }

        public static byte[] ToBytes(List<PlayerFigure> list)
        {
            var writer = BufferWriter.Current;
            RuntimeTypeModel.Default.Serialize<List<PlayerFigure>>(writer.GetStream(), list);
            return writer.ToArray();
        }

        //from bytes
        public static PlayerFigure[] ToArray(byte[] bytes)
        {
            using var reader = BufferReader.GetInstance(bytes);
            // Reads the entire stream as a PlayerFigure[]; the reader is disposed when the method
            // returns.
            return RuntimeTypeModel.Default.Deserialize<PlayerFigure[]>(reader.GetStream());
        }

        //from bytes
        public static List<PlayerFigure> ToList(byte[] bytes)
        {
            using var reader = BufferReader.GetInstance(bytes);
            return RuntimeTypeModel.Default.Deserialize<List<PlayerFigure>>(reader.GetStream());
        }
        #endregion
    }

    /// <summary>
    /// Laid out like Chat, but its tags jump from 7 to 10. New members can take 8 or 9 only if no
    /// stored bytes carry those tags.
    /// </summary>
    [JsonBinary(6)]
    [ProtoContract(Serializer = typeof(BulletChatSerializer))]
    public class BulletChat : Serializer.IProtobuf, Serializer.IBufferFormatter, Serializer.IRedisText
    {
        [ProtoMember(1)]
        public long Id { get; set; }

        [ProtoMember(2)]
        public int Room { get; set; }

        [ProtoMember(3)]
        public int Screen { get; set; }

        [ProtoMember(4)]
        public int Type { get; set; }

        [ProtoMember(5)]
        public int State { get; set; }

        /// <summary>
        /// An empty Message is the declared default and also the initial value.
        /// </summary>
        [ProtoMember(6)]
        [DefaultValue("")]
        public string Message { get; set; } = "";

        [ProtoMember(7)]
        public int Payload { get; set; }

        [ProtoMember(10)]
        public int Dist { get; set; }

        [ProtoMember(11)]
        public long ActorId { get; set; }

        [ProtoMember(12)]
        [DefaultValue("")]
        public string Name { get; set; } = "";

        public void Serialize(BufferWriter writer)
        {
            var stream = writer.GetStream();
            // Length-prefixed single message, so several BulletChat values can follow one another
            // in one stream.
            RuntimeTypeModel.Default.SerializeWithLengthPrefix(stream, this, typeof(BulletChat), PrefixStyle.Base128, 0);
        }

        public void Deserialize(BufferReader reader)
        {
            var stream = reader.GetStream();
            RuntimeTypeModel.Default.DeserializeWithLengthPrefix(stream, this, typeof(BulletChat), PrefixStyle.Base128, 0);
        }

        public byte[] Serialize()
        {
            var writer = BufferWriter.Current;
            Serialize(writer);
            return writer.ToArray();
        }

        public void Deserialize(byte[] bytes)
        {
            using var reader = BufferReader.GetInstance(bytes);
            Deserialize(reader);
        }

        public string ToRedisText()
        {
            // Base64 of the prefixed bytes; FromRedisText undoes it.
            return Convert.ToBase64String(Serialize());
        }

        public void FromRedisText(string text)
        {
            Deserialize(Convert.FromBase64String(text));
        }

        #region ToXXX / ToXXXsubservice

        //string
        public static string ToString(BulletChat[] array)
        {
            return Convert.ToBase64String(ToBytes(array));
        }

        //string
        public static string ToString(List<BulletChat> list)
        {
            return Convert.ToBase64String(ToBytes(list));
        }

        //to array
        public static BulletChat[] ToArray(string text)
        {
            return ToArray(Convert.FromBase64String(text));
        }

        //to list
        public static List<BulletChat> ToList(string text)
        {
            return ToList(Convert.FromBase64String(text));
        }
        //bytes

        public static byte[] ToBytes(BulletChat[] array)
        {
            var writer = BufferWriter.Current;
            // Unprefixed array encoding, to be read only by ToArray(byte[]) or ToArray(string).
            RuntimeTypeModel.Default.Serialize<BulletChat[]>(writer.GetStream(), array);
            return writer.ToArray();
        }

        public static byte[] ToBytes(List<BulletChat> list)
        {
            var writer = BufferWriter.Current;
            RuntimeTypeModel.Default.Serialize<List<BulletChat>>(writer.GetStream(), list);
            return writer.ToArray();
        }

        //from bytes
        public static BulletChat[] ToArray(byte[] bytes)
        {
            using var reader = BufferReader.GetInstance(bytes);
            return RuntimeTypeModel.Default.Deserialize<BulletChat[]>(reader.GetStream());
        }

        //from bytes
        public static List<BulletChat> ToList(byte[] bytes)
        {
            using var reader = BufferReader.GetInstance(bytes);
            return RuntimeTypeModel.Default.Deserialize<List<BulletChat>>(reader.GetStream());
        }
        #endregion
        
        /// <summary>
        /// Keeps the pre-filter text and, like Chat.FilterMessage, has no ProtoMember attribute.
        /// </summary>
        public string FilterMessage;
        public void Filter()
        {
            // Saves the original before Message is replaced with WordFilter.I.Filter's output;
            // calling Filter again would save already filtered text.
            FilterMessage = Message;
            Message = WordFilter.I.Filter(Message);
        }

        public string GetLogMessage()
        {
            // Returns the unfiltered original once Filter has run on a non-empty message, and the
            // current Message otherwise.
            if (string.IsNullOrEmpty(FilterMessage))
            {
                return Message;
            }

            return FilterMessage;
        }
    }
}
