/*
 * Turns values into three forms and back. Text lends out StringBuilders from a locked pool that
 * Take and Recycle share. JsonText writes through Newtonsoft.Json with write-only converters for
 * Fix64 and Fix3, and reads JSON token by token into DData, object[], int, long, double, string
 * and bool values. JsonBinary writes a one-byte type code and then the body; containers name their
 * element types and recurse through Write and WriteItem, while ReadType and ReadBody mirror every
 * step in the same order. Custom classes are found by their [JsonBinary] id in two lock-guarded
 * maps, refilled by a scan when a Hotfix reload brings a new class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace ETModel
{
    /// <summary>
    /// The data forms: JsonBinary (the typed binary form of DData and message values), JsonText (JSON)
    /// and Text (pooled StringBuilders).
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// A class that writes and reads its own fields; with a [JsonBinary] id it can travel inside
        /// the binary form.
        /// </summary>
        public interface IBufferFormatter
        {
            /// <summary>
            /// Serialize and Deserialize must write and read the same fields in the same order:
            /// JsonBinary puts no length around the body, so a mismatch misreads every value that
            /// follows it.
            /// </summary>
            void Serialize(BufferWriter writer);
            void Deserialize(BufferReader reader);
        }

        public interface IProtobuf
        {
            byte[] Serialize();
            void Deserialize(byte[] bytes);
        }

        public interface IRedisText
        {
            string ToRedisText();
            void FromRedisText(string text);
        }

        /// <summary>
        /// The lock guards only the stack; a builder that has been taken belongs to its caller
        /// alone until it is recycled, and must not be used after that.
        /// </summary>
        public static class Text
        {
            private static readonly Stack<StringBuilder> s_Idle = new Stack<StringBuilder>();

            /// <summary>
            /// Pops an idle builder, or makes a new one with room for 256 chars when none is idle;
            /// the new one is made outside the lock.
            /// </summary>
            public static StringBuilder Take()
            {
                lock (s_Idle)
                {
                    if (s_Idle.Count > 0)
                    {
                        return s_Idle.Pop();
                    }
                }

                return new StringBuilder(256);
            }

            /// <summary>
            /// The builder is cleared before pooling, so a taken builder always starts empty; it is
            /// pushed only while fewer than Pools.PoolSize are idle, otherwise it is left for the
            /// garbage collector.
            /// </summary>
            public static void Recycle(StringBuilder builder)
            {
                builder.Clear();
                lock (s_Idle)
                {
                    if (s_Idle.Count < Pools.PoolSize)
                    {
                        s_Idle.Push(builder);
                    }
                }
            }

            /// <summary>
            /// The text, with the builder given back to the pool.
            /// </summary>
            public static string ToString(StringBuilder builder)
            {
                // The text is taken before Recycle, which clears the builder.
                string text = builder.ToString();
                Recycle(builder);
                return text;
            }

            /// <summary>
            /// The text, with the builder given back to the pool and the reference cleared.
            /// </summary>
            public static string ToString(ref StringBuilder builder)
            {
                string text = ToString(builder);
                // Nulling the caller's variable keeps it from touching a builder the pool may
                // already have handed to someone else.
                builder = null;
                return text;
            }
        }

        public static class JsonText
        {
            /// <summary>
            /// Shared by Serialize; these converters only write, so reading a Fix64 or Fix3 through
            /// them throws NotSupportedException. Deserialize below does not use them.
            /// </summary>
            private static readonly List<JsonConverter> Converters = new List<JsonConverter> { new Fix64Converter(), new Fix3Converter() };

            /// <summary>
            /// A Fix64 is written as its number.
            /// </summary>
            private class Fix64Converter : JsonConverter<Fix64>
            {
                public override void WriteJson(JsonWriter writer, Fix64 value, JsonSerializer serializer)
                {
                    // Cast to double, so the JSON number carries a double's precision.
                    writer.WriteValue((double) value);
                }

                public override Fix64 ReadJson(JsonReader reader, Type objectType, Fix64 existingValue, bool hasExistingValue, JsonSerializer serializer)
                {
                    throw new NotSupportedException();
                }
            }

            /// <summary>
            /// A Fix3 is written as [x, y, z].
            /// </summary>
            private class Fix3Converter : JsonConverter<Fix3>
            {
                public override void WriteJson(JsonWriter writer, Fix3 value, JsonSerializer serializer)
                {
                    // Three numbers in x, y, z order.
                    writer.WriteStartArray();
                    writer.WriteValue((double) value.x);
                    writer.WriteValue((double) value.y);
                    writer.WriteValue((double) value.z);
                    writer.WriteEndArray();
                }

                public override Fix3 ReadJson(JsonReader reader, Type objectType, Fix3 existingValue, bool hasExistingValue, JsonSerializer serializer)
                {
                    throw new NotSupportedException();
                }
            }

            /// <summary>
            /// The Fix converters come before ObjectTextConverter, which would also accept Fix64
            /// and Fix3; Newtonsoft.Json uses the first converter that accepts a type, so those two
            /// still come out as numbers.
            /// </summary>
            private static readonly List<JsonConverter> TextConverters = new List<JsonConverter> { new Fix64Converter(), new Fix3Converter(), new ObjectTextConverter() };

            public static string Serialize(object value, bool indented = false)
            {
                // Indented gives a multi-line text; the default gives one line.
                return JsonConvert.SerializeObject(value, new JsonSerializerSettings
                {
                    Formatting = indented ? Formatting.Indented : Formatting.None,
                    Converters = Converters,
                });
            }

            /// <summary>
            /// The log form: data values as JSON, any other object (a unit, a delegate...) as its text.
            /// </summary>
            public static string SerializeText(object value)
            {
                return JsonConvert.SerializeObject(value, new JsonSerializerSettings { Converters = TextConverters });
            }

            private class ObjectTextConverter : JsonConverter
            {
                /// <summary>
                /// Accepts every type except primitives, enums, string, decimal, collections,
                /// IBufferFormatter classes and nullables. A plain class or struct is written as
                /// one string, e.g. a List of units becomes an array of their ToString texts; a
                /// DateTime, not primitive, is written through ToString as well.
                /// </summary>
                public override bool CanConvert(Type type)
                {
                    return !(type.IsPrimitive || type.IsEnum || type == typeof (string) || type == typeof (decimal) || typeof (IEnumerable).IsAssignableFrom(type)
                        || typeof (IBufferFormatter).IsAssignableFrom(type) || Nullable.GetUnderlyingType(type) != null);
                }

                public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                {
                    writer.WriteValue(value.ToString());
                }

                public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                {
                    throw new NotSupportedException();
                }
            }

            /// <summary>
            /// The file form: indented, with a closing line break.
            /// </summary>
            public static string SerializeWithSuffix(object value)
            {
                // Environment.NewLine, so the ending follows the platform the text is written on.
                return Serialize(value, true) + Environment.NewLine;
            }

            /// <summary>
            /// JSON objects become DData, arrays object[], whole numbers int (or long when larger),
            /// other numbers double.
            /// </summary>
            public static object Deserialize(string json)
            {
                using JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
                // No first token (an empty or all-space text) gives null. Dates stay strings,
                // since date parsing was turned off on the reader.
                if (!reader.Read())
                {
                    return null;
                }

                object value = ReadValue(reader);
                // After the one value only a comment may follow; any further value is rejected
                // with a JsonReaderException.
                if (reader.Read() && reader.TokenType != JsonToken.Comment)
                {
                    throw new JsonReaderException("text after the JSON value");
                }

                return value;
            }

            /// <summary>
            /// Called with the reader on a value's first token; it returns with the reader on that
            /// value's last token (EndObject, EndArray or the scalar itself), which is what lets
            /// the loops below call Read to reach the next item.
            /// </summary>
            private static object ReadValue(JsonTextReader reader)
            {
                switch (reader.TokenType)
                {
                    case JsonToken.StartObject:
                        DData data = new DData();
                        while (reader.Read() && reader.TokenType != JsonToken.EndObject)
                        {
                            string key = (string) reader.Value;
                            // Steps from the property name onto the value's first token.
                            reader.Read();
                            data[key] = ReadValue(reader);
                        }

                        return data;
                    case JsonToken.StartArray:
                        List<object> list = new List<object>();
                        while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                        {
                            list.Add(ReadValue(reader));
                        }

                        // Arrays come back as object[] whatever their contents, e.g. [1, "a"]
                        // gives object[] { 1, "a" }.
                        return list.ToArray();
                    case JsonToken.Integer:
                        // Newtonsoft.Json gives whole numbers as long (or BigInteger beyond long);
                        // those in int range become int, e.g. 5 gives the int 5 and 3000000000
                        // stays a long.
                        return reader.Value is long number && number >= int.MinValue && number <= int.MaxValue ? (int) number : reader.Value;
                    case JsonToken.Float:
                    case JsonToken.String:
                    case JsonToken.Boolean:
                    case JsonToken.Null:
                        // A float token is a double, a string a string, a boolean a bool and null
                        // a null.
                        return reader.Value;
                    default:
                        // Any other token, e.g. a comment inside an array or object, fails.
                        throw new JsonReaderException($"unexpected {reader.TokenType}");
                }
            }
        }

        /// <summary>
        /// Every value starts with its type code. Arrays, lists and dictionaries carry their element
        /// types, so an int[] comes back an int[] and a List&lt;DData&gt; a List&lt;DData&gt;; enums travel as
        /// their number. Elements of a plain type (bool, numbers, string) are written bare, the others
        /// as whole values.
        /// </summary>
        public static class JsonBinary
        {
            /// <summary>
            /// One-byte type codes written before each value and, for containers, before each
            /// element type; they are the stored form, so a code must keep its number once data has
            /// been written with it.
            /// </summary>
            private const byte Null = 0, Object = 1, Bool = 2, Int = 3, Long = 4, Float = 5, Double = 6, String = 7,
                    Data = 8, ArrayOf = 9, ListOf = 10, DictOf = 11, Custom = 12, Byte = 13, Short = 14, UShort = 15,
                    UInt = 16, ULong = 17, SByte = 18, Fixed = 19, Fixed3 = 20;

            /// <summary>
            /// Types whose elements are written bare, without a code, once the container has named
            /// them (see WriteItem); Fix64 and Fix3 count as plain here.
            /// </summary>
            private static readonly Dictionary<Type, byte> s_Plain = new Dictionary<Type, byte>
            {
                { typeof (bool), Bool }, { typeof (int), Int }, { typeof (long), Long }, { typeof (float), Float },
                { typeof (double), Double }, { typeof (string), String }, { typeof (byte), Byte }, { typeof (short), Short },
                { typeof (ushort), UShort }, { typeof (uint), UInt }, { typeof (ulong), ULong }, { typeof (sbyte), SByte },
                { typeof (Fix64), Fixed }, { typeof (Fix3), Fixed3 },
            };

            /// <summary>
            /// The reverse map, for reading a plain code back into its type.
            /// </summary>
            private static readonly Dictionary<byte, Type> s_PlainTypes = s_Plain.ToDictionary(p => p.Value, p => p.Key);

            /// <summary>
            /// Id to class and class to id, filled lazily by GetId on writing and by GetCustomType
            /// on reading, both under the s_Ids lock.
            /// </summary>
            private static Dictionary<int, Type> s_Types = new Dictionary<int, Type>();
            private static Dictionary<Type, int> s_Ids = new Dictionary<Type, int>();

            /// <summary>
            /// The whole value, code first, e.g. an int gives the byte 3 and then its var-len
            /// number, and null gives the single byte 0.
            /// </summary>
            public static byte[] Serialize(object value)
            {
                BufferWriter writer = new BufferWriter();
                Write(writer, value);
                return writer.ToArray();
            }

            public static object Deserialize(byte[] bytes)
            {
                using BufferReader reader = BufferReader.GetInstance(bytes);
                return Read(reader);
            }

            public static T Deserialize<T>(byte[] bytes)
            {
                // The stored type decides what is read; DData.Convert is then asked to turn it
                // into T, with default(T) passed as its default.
                return (T) DData.Convert(Deserialize(bytes), typeof (T), default(T));
            }

            public static void Write(BufferWriter writer, object value)
            {
                // Null is the single byte 0 with no body; Read turns it back into null.
                if (value == null)
                {
                    writer.WriteByte(Null);
                    return;
                }

                // The runtime type, not the declared one, picks the code, e.g. an object field
                // holding a List<int> is written as ListOf Int.
                Type type = value.GetType();
                WriteType(writer, type);
                WriteBody(writer, type, value);
            }

            public static object Read(BufferReader reader)
            {
                // ReadType gives null only for the Null code, and then no body follows.
                Type type = ReadType(reader);
                return type == null ? null : ReadBody(reader, type);
            }

            /// <summary>
            /// Writes the code and, for containers, their element types recursively, e.g.
            /// Dictionary&lt;string, int[]&gt; becomes DictOf String ArrayOf Int. The first
            /// matching case wins, so a dictionary, which is also an ICollection of pairs, is
            /// written as DictOf.
            /// </summary>
            private static void WriteType(BufferWriter writer, Type type)
            {
                if (type.IsEnum)
                {
                    // An enum is written under its underlying type's code, so it comes back as
                    // that number, not as the enum.
                    type = Enum.GetUnderlyingType(type);
                }

                if (s_Plain.TryGetValue(type, out byte code))
                {
                    writer.WriteByte(code);
                }
                else if (type == typeof (object))
                {
                    // As an element type, as in List<object> or object[], object marks elements
                    // written as whole values with their own codes.
                    writer.WriteByte(Object);
                }
                else if (typeof (DData).IsAssignableFrom(type))
                {
                    // Any DData subclass is written as Data and comes back as a plain DData.
                    writer.WriteByte(Data);
                }
                else if (type.IsArray && type.GetArrayRank() == 1)
                {
                    // Only one-dimensional arrays get ArrayOf.
                    writer.WriteByte(ArrayOf);
                    WriteType(writer, type.GetElementType());
                }
                else if (GetGeneric(type, typeof (IDictionary<,>)) is Type[] pair)
                {
                    // Any IDictionary<K,V> is read back as a Dictionary<K,V>.
                    writer.WriteByte(DictOf);
                    WriteType(writer, pair[0]);
                    WriteType(writer, pair[1]);
                }
                else if (GetListItem(type) is Type[] item)
                {
                    // Any IList<T> or ICollection<T>, e.g. a HashSet<int>, is announced as ListOf
                    // and read back as a List<T>.
                    writer.WriteByte(ListOf);
                    WriteType(writer, item[0]);
                }
                else if (typeof (IList).IsAssignableFrom(type))
                {
                    // A non-generic IList holds whole values and is read back as a List<object>.
                    writer.WriteByte(ListOf);
                    writer.WriteByte(Object);
                }
                else if (typeof (IBufferFormatter).IsAssignableFrom(type) && GetId(type) is int id)
                {
                    // A custom class needs both IBufferFormatter and a [JsonBinary] id; the id,
                    // not the class name, is stored.
                    writer.WriteByte(Custom);
                    writer.WriteVarLenInt32(id);
                }
                else
                {
                    // Anything else throws; the writer may already hold the codes of outer
                    // containers.
                    throw new NotSupportedException($"{type.FullName} has no binary form");
                }
            }

            private static Type ReadType(BufferReader reader)
            {
                byte code = reader.ReadByte();
                switch (code)
                {
                    case Null:
                        return null;
                    case Object:
                        return typeof (object);
                    case Data:
                        return typeof (DData);
                    case ArrayOf:
                        // Element types are read recursively in the order WriteType wrote them,
                        // e.g. ArrayOf Int gives int[].
                        return ReadType(reader).MakeArrayType();
                    case ListOf:
                        return typeof (List<>).MakeGenericType(ReadType(reader));
                    case DictOf:
                        Type key = ReadType(reader);
                        // The key type is read before the value type, as written.
                        return typeof (Dictionary<,>).MakeGenericType(key, ReadType(reader));
                    case Custom:
                        int id = reader.ReadVarLenInt32();
                        // An id no known class carries stops the read with InvalidDataException.
                        return GetCustomType(id) ?? throw new InvalidDataException($"no [JsonBinary({id})] class");
                    default:
                        return s_PlainTypes.TryGetValue(code, out Type type) ? type : throw new InvalidDataException($"type code {code}");
                }
            }

            private static void WriteBody(BufferWriter writer, Type type, object value)
            {
                if (type.IsEnum)
                {
                    type = Enum.GetUnderlyingType(type);
                    // The enum becomes its underlying number so the switch below matches it, e.g.
                    // a byte-backed enum with value 2 is written as the byte 2.
                    value = System.Convert.ChangeType(value, type);
                }

                switch (value)
                {
                    case bool flag:
                        writer.WriteBool(flag);
                        return;
                    case int number:
                        // Sizes must mirror ReadBody: int and short as var-len Int32, long as
                        // var-len Int64 and the unsigned ones as var-len UInt64.
                        writer.WriteVarLenInt32(number);
                        return;
                    case long number:
                        writer.WriteVarLenInt64(number);
                        return;
                    case float number:
                        writer.WriteFloat(number);
                        return;
                    case double number:
                        writer.WriteDouble(number);
                        return;
                    case string text:
                        writer.WriteString(text);
                        return;
                    case byte number:
                        writer.WriteByte(number);
                        return;
                    case sbyte number:
                        writer.WriteInt8(number);
                        return;
                    case short number:
                        writer.WriteVarLenInt32(number);
                        return;
                    case ushort number:
                        // ushort and uint widen to ulong here; ReadBody casts them back down.
                        writer.WriteVarLenUInt64(number);
                        return;
                    case uint number:
                        writer.WriteVarLenUInt64(number);
                        return;
                    case ulong number:
                        writer.WriteVarLenUInt64(number);
                        return;
                    case Fix64 number:
                        // Fix64 travels as its raw internal_value, which ReadBody hands back to
                        // Fix64.New.
                        writer.WriteVarLenInt64(number.internal_value);
                        return;
                    case Fix3 vector:
                        writer.WriteVarLenInt64(vector.x.internal_value);
                        writer.WriteVarLenInt64(vector.y.internal_value);
                        writer.WriteVarLenInt64(vector.z.internal_value);
                        return;
                    case DData data:
                        // The count, then each key and its value as a whole value, so every value
                        // keeps its own type code.
                        writer.WriteVarLenInt32(data.Count);
                        foreach (KeyValuePair<string, object> pair in data)
                        {
                            writer.WriteString(pair.Key);
                            Write(writer, pair.Value);
                        }

                        return;
                    case IDictionary dictionary:
                        // Element types come from the IDictionary<,> interface, the same ones
                        // WriteType wrote; plain keys or values are written bare.
                        Type[] types = GetGeneric(type, typeof (IDictionary<,>));
                        writer.WriteVarLenInt32(dictionary.Count);
                        foreach (DictionaryEntry entry in dictionary)
                        {
                            WriteItem(writer, types[0], entry.Key);
                            WriteItem(writer, types[1], entry.Value);
                        }

                        return;
                    case IList list:
                        // The same element type WriteType announced: the array's element, the
                        // list's T, or object for a non-generic IList; e.g. a List<long> writes
                        // each long bare.
                        Type itemType = type.IsArray ? type.GetElementType() : GetListItem(type)?[0] ?? typeof (object);
                        writer.WriteVarLenInt32(list.Count);
                        foreach (object item in list)
                        {
                            WriteItem(writer, itemType, item);
                        }

                        return;
                    case IEnumerable items when GetListItem(type) != null:
                        // A list only as IList<T> or ICollection<T> (a LINQ grouping, a set, a dictionary's keys): its items, as WriteType announced.
                        WriteBody(writer, type, new List<object>(items.Cast<object>()));
                        return;
                    case IBufferFormatter formatter:
                        // No count or length surrounds the body; the class writes its own fields.
                        formatter.Serialize(writer);
                        return;
                }
            }

            private static object ReadBody(BufferReader reader, Type type)
            {
                // Plain types are picked by TypeCode and read with the same method WriteBody used
                // for each.
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.Boolean: return reader.ReadBool();
                    case TypeCode.Int32: return reader.ReadVarLenInt32();
                    case TypeCode.Int64: return reader.ReadVarLenInt64();
                    case TypeCode.Single: return reader.ReadFloat();
                    case TypeCode.Double: return reader.ReadDouble();
                    case TypeCode.String: return reader.ReadString();
                    case TypeCode.Byte: return reader.ReadByte();
                    case TypeCode.SByte: return reader.ReadInt8();
                    // short, ushort and uint come back through wider readers and are cast down.
                    case TypeCode.Int16: return (short) reader.ReadVarLenInt32();
                    case TypeCode.UInt16: return (ushort) reader.ReadVarLenUInt64();
                    case TypeCode.UInt32: return (uint) reader.ReadVarLenUInt64();
                    case TypeCode.UInt64: return reader.ReadVarLenUInt64();
                }

                if (type == typeof (Fix64))
                {
                    return Fix64.New(reader.ReadVarLenInt64());
                }

                if (type == typeof (Fix3))
                {
                    Fix64 x = Fix64.New(reader.ReadVarLenInt64());
                    Fix64 y = Fix64.New(reader.ReadVarLenInt64());
                    // x, y, then z, the order WriteBody wrote them.
                    return Fix3.New(x, y, Fix64.New(reader.ReadVarLenInt64()));
                }

                if (type == typeof (DData))
                {
                    int count = reader.ReadVarLenInt32();
                    // Sized by the written count; each value carries its own type code.
                    DData data = new DData(count);
                    for (int i = 0; i < count; i++)
                    {
                        string key = reader.ReadString();
                        data[key] = Read(reader);
                    }

                    return data;
                }

                if (type.IsArray)
                {
                    Type itemType = type.GetElementType();
                    // Made at the written length and filled in order; plain elements are read
                    // bare, the others as whole values.
                    Array array = Array.CreateInstance(itemType, reader.ReadVarLenInt32());
                    for (int i = 0; i < array.Length; i++)
                    {
                        array.SetValue(ReadItem(reader, itemType), i);
                    }

                    return array;
                }

                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof (List<>))
                {
                    Type itemType = type.GetGenericArguments()[0];
                    int count = reader.ReadVarLenInt32();
                    IList list = (IList) Activator.CreateInstance(type, count);
                    for (int i = 0; i < count; i++)
                    {
                        list.Add(ReadItem(reader, itemType));
                    }

                    return list;
                }

                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof (Dictionary<,>))
                {
                    Type[] types = type.GetGenericArguments();
                    int count = reader.ReadVarLenInt32();
                    IDictionary dictionary = (IDictionary) Activator.CreateInstance(type, count);
                    for (int i = 0; i < count; i++)
                    {
                        object key = ReadItem(reader, types[0]);
                        // A repeated key keeps its last value.
                        dictionary[key] = ReadItem(reader, types[1]);
                    }

                    return dictionary;
                }

                // A Custom class is made with its parameterless constructor and then reads its own
                // fields, in the order its Serialize wrote them.
                IBufferFormatter formatter = (IBufferFormatter) Activator.CreateInstance(type);
                formatter.Deserialize(reader);
                return formatter;
            }

            private static void WriteItem(BufferWriter writer, Type itemType, object item)
            {
                // An enum element counts as plain when its underlying type does, matching
                // WriteType, which announced that underlying type.
                if (itemType.IsEnum)
                {
                    itemType = Enum.GetUnderlyingType(itemType);
                }

                // Plain elements go bare, since the container already named their type; the others
                // get their own code, e.g. a List<DData> writes Data before each element.
                if (s_Plain.ContainsKey(itemType))
                {
                    WriteBody(writer, itemType, item);
                }
                else
                {
                    Write(writer, item);
                }
            }

            private static object ReadItem(BufferReader reader, Type itemType)
            {
                // Mirrors WriteItem: non-plain elements are read whole and converted to the
                // element type through DData.Convert.
                return s_Plain.ContainsKey(itemType) ? ReadBody(reader, itemType) : DData.Convert(Read(reader), itemType, null);
            }

            /// <summary>The item type of a list, or of a collection (a set, a dictionary's keys) written as one.</summary>
            private static Type[] GetListItem(Type type)
            {
                // IList<T> is tried first, then ICollection<T>; a List<T> matches the first.
                return GetGeneric(type, typeof (IList<>)) ?? GetGeneric(type, typeof (ICollection<>));
            }

            private static Type[] GetGeneric(Type type, Type definition)
            {
                // The type itself when it is the definition, e.g. IList<int>, since GetInterfaces
                // lists the interfaces a type implements, not the type itself.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == definition)
                {
                    return type.GetGenericArguments();
                }

                // The first matching interface wins, in the order GetInterfaces gives.
                foreach (Type face in type.GetInterfaces())
                {
                    if (face.IsGenericType && face.GetGenericTypeDefinition() == definition)
                    {
                        return face.GetGenericArguments();
                    }
                }

                return null;
            }

            private static int? GetId(Type type)
            {
                // The id is cached both ways; a type without the attribute is not cached and is
                // looked up again on each write.
                lock (s_Ids)
                {
                    if (!s_Ids.TryGetValue(type, out int id))
                    {
                        // inherit is false, so a subclass needs its own attribute and is never
                        // written under its base's id.
                        JsonBinaryAttribute attribute = (JsonBinaryAttribute) Attribute.GetCustomAttribute(type, typeof (JsonBinaryAttribute), false);
                        if (attribute == null)
                        {
                            return null;
                        }

                        id = attribute.Id;
                        s_Ids[type] = id;
                        // Filled for reading too, so a class written once is found by its id
                        // without a scan.
                        s_Types[id] = type;
                    }

                    return id;
                }
            }

            /// <summary>
            /// Looks the id up among the Model's classes and those of the assemblies the EventSystem
            /// holds (the Hotfix), taking the newest Hotfix after a reload.
            /// </summary>
            private static Type GetCustomType(int id)
            {
                lock (s_Ids)
                {
                    // A cached class is used only if it is in this assembly or still among the
                    // EventSystem's [JsonBinary] types; a class from an older Hotfix fails this
                    // test and the scan below finds the current one.
                    if (s_Types.TryGetValue(id, out Type type) && (type.Assembly == typeof (Serializer).Assembly || Game.EventSystem.GetTypes(typeof (JsonBinaryAttribute)).Contains(type)))
                    {
                        return type;
                    }

                    // This assembly's types come first, then the EventSystem's, and the first
                    // class with the id is taken, so a Model class wins over a Hotfix class with
                    // the same id.
                    foreach (Type candidate in typeof (Serializer).Assembly.GetTypes().Concat(Game.EventSystem.GetTypes(typeof (JsonBinaryAttribute))))
                    {
                        JsonBinaryAttribute attribute = (JsonBinaryAttribute) Attribute.GetCustomAttribute(candidate, typeof (JsonBinaryAttribute), false);
                        if (attribute != null && attribute.Id == id)
                        {
                            s_Types[id] = candidate;
                            s_Ids[candidate] = id;
                            return candidate;
                        }
                    }

                    // Null makes ReadType throw InvalidDataException.
                    return null;
                }
            }
        }
    }
}
