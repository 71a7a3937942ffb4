/*
 * Builds, once for each contract type T, a table of writer and reader delegates from T's
 * [ProtoMember] properties, then streams T with it. The static constructor finds each tagged
 * property and calls Bind through reflection, closed over the property's type, so every delegate
 * calls the typed getter and setter directly. Write emits the fields in ascending tag order. Read
 * loops over field headers until the message ends and dispatches each one by its tag, so fields
 * may arrive in any order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ProtoBuf;
using ProtoBuf.Serializers;

namespace ETModel
{
    /// <summary>
    /// The protobuf serializer of a [ProtoContract(Serializer = ...)] class: writes and reads each of
    /// its [ProtoMember] properties under its tag (int, long, bool, string, int[] and nested
    /// contracts); a default value (0, false, empty) is not written, an unknown field is skipped.
    /// </summary>
    public abstract class ProtoFieldSerializer<T> : ISerializer<T> where T : class, new()
    {
        /// <summary>
        /// The tag is passed in, so one delegate shape serves every field.
        /// </summary>
        private delegate void Writer(ref ProtoWriter.State state, int tag, T value);

        private delegate void Reader(ref ProtoReader.State state, T value);

        /// <summary>
        /// Filled by Bind in property order, then sorted by tag; readers are keyed by tag for the
        /// lookup on each field header.
        /// </summary>
        private static readonly List<(int Tag, Writer Write)> writers = new List<(int, Writer)>();

        private static readonly Dictionary<int, Reader> readers = new Dictionary<int, Reader>();

        static ProtoFieldSerializer()
        {
            foreach (PropertyInfo property in typeof (T).GetProperties())
            {
                ProtoMemberAttribute member = property.GetCustomAttribute<ProtoMemberAttribute>();
                if (member == null)
                {
                    continue;
                }

                // Bind is generic, so it has to be closed over each property's type at run time
                // before it is invoked.
                MethodInfo method = typeof (ProtoFieldSerializer<T>).GetMethod(nameof (Bind), BindingFlags.NonPublic | BindingFlags.Static);
                method.MakeGenericMethod(property.PropertyType).Invoke(null, new object[] { member.Tag, property });
            }

            // The sort fixes the write order to ascending tags, whatever order the properties were
            // declared in.
            writers.Sort((a, b) => a.Tag.CompareTo(b.Tag));
        }

        private static void Bind<TField>(int tag, PropertyInfo property)
        {
            // These are open-instance delegates: the object comes in as the first argument, so one
            // pair serves every T instance.
            Func<T, TField> get = (Func<T, TField>)property.GetMethod.CreateDelegate(typeof (Func<T, TField>));
            Action<T, TField> set = (Action<T, TField>)property.SetMethod.CreateDelegate(typeof (Action<T, TField>));
            Writer write;
            Reader read;
            // The delegate's runtime type picks the wire form; any TField not listed here falls
            // through to the nested-message case.
            switch (get)
            {
                case Func<T, int> f:
                    // Zero is not written, so on read the property keeps whatever new T() gave it.
                    write = (ref ProtoWriter.State s, int t, T v) => { int x = f(v); if (x != 0) { s.WriteFieldHeader(t, WireType.Varint); s.WriteInt32(x); } };
                    // The cast through object turns set into the concrete Action type that this
                    // case proved TField to be.
                    read = (ref ProtoReader.State s, T v) => ((Action<T, int>)(object)set)(v, s.ReadInt32());
                    break;
                case Func<T, long> f:
                    write = (ref ProtoWriter.State s, int t, T v) => { long x = f(v); if (x != 0) { s.WriteFieldHeader(t, WireType.Varint); s.WriteInt64(x); } };
                    read = (ref ProtoReader.State s, T v) => ((Action<T, long>)(object)set)(v, s.ReadInt64());
                    break;
                case Func<T, bool> f:
                    // Only true is written; false is an absent field.
                    write = (ref ProtoWriter.State s, int t, T v) => { if (f(v)) { s.WriteFieldHeader(t, WireType.Varint); s.WriteBoolean(true); } };
                    read = (ref ProtoReader.State s, T v) => ((Action<T, bool>)(object)set)(v, s.ReadBoolean());
                    break;
                case Func<T, string> f:
                    // Null and empty are both left out, so either one reads back as the property's
                    // value after construction.
                    write = (ref ProtoWriter.State s, int t, T v) => { string x = f(v); if (!string.IsNullOrEmpty(x)) { s.WriteFieldHeader(t, WireType.String); s.WriteString(x); } };
                    read = (ref ProtoReader.State s, T v) => ((Action<T, string>)(object)set)(v, s.ReadString());
                    break;
                case Func<T, int[]> f:
                    // Packed on write; both forms on read, added to what the field holds.
                    write = (ref ProtoWriter.State s, int t, T v) =>
                    {
                        int[] x = f(v);
                        if (x == null || x.Length == 0)
                        {
                            return;
                        }

                        // Each value a varint (a negative one sign-extended to ten bytes), all in one
                        // length-delimited field.
                        List<byte> bytes = new List<byte>(x.Length);
                        foreach (int i in x)
                        {
                            // The value is widened to 64 bits first: -1 becomes all ones and takes
                            // ten 7-bit groups, while 300 becomes the bytes 0xAC 0x02.
                            ulong u = (ulong)(long)i;
                            do
                            {
                                // The high bit marks that more groups follow; the last group is
                                // written without it.
                                bytes.Add((byte)(u > 0x7F ? (u & 0x7F) | 0x80 : u));
                                u >>= 7;
                            }
                            while (u != 0);
                        }

                        s.WriteFieldHeader(t, WireType.String);
                        s.WriteBytes(bytes.ToArray());
                    };
                    read = (ref ProtoReader.State s, T v) =>
                    {
                        List<int> list = new List<int>();
                        // A length-delimited wire type means the packed form, read as varints
                        // until the sub-item ends; any other wire type is one unpacked element.
                        if (s.WireType == WireType.String)
                        {
                            SubItemToken token = s.StartSubItem();
                            while (s.HasSubValue(WireType.Varint))
                            {
                                list.Add(s.ReadInt32());
                            }

                            s.EndSubItem(token);
                        }
                        else
                        {
                            list.Add(s.ReadInt32());
                        }

                        // New elements are appended to what the property already holds, so
                        // repeated unpacked fields accumulate: [1,2] followed by a packed [3]
                        // gives [1,2,3].
                        int[] old = (int[])(object)get(v);
                        ((Action<T, int[]>)(object)set)(v, old == null ? list.ToArray() : [..old, ..list]);
                    };
                    break;
                default:
                    // Null nested objects are not written.
                    write = (ref ProtoWriter.State s, int t, T v) => { TField x = get(v); if (x != null) s.WriteMessage(t, SerializerFeatures.OptionSkipRecursionCheck, x); };
                    // Reads into the existing nested object, so a repeated message field merges
                    // into it before the result is stored back.
                    read = (ref ProtoReader.State s, T v) => set(v, s.ReadMessage(default, get(v)));
                    break;
            }

            writers.Add((tag, write));
            readers[tag] = read;
        }

        public SerializerFeatures Features => SerializerFeatures.CategoryMessage | SerializerFeatures.WireTypeString;

        public T Read(ref ProtoReader.State state, T value)
        {
            // A null value gets a fresh T; otherwise the fields are merged into the given object.
            value ??= new T();
            int tag;
            // ReadFieldHeader gives 0 at the end of the current message, which ends the loop.
            while ((tag = state.ReadFieldHeader()) > 0)
            {
                if (readers.TryGetValue(tag, out Reader read))
                {
                    read(ref state, value);
                }
                else
                {
                    // Tags that T does not declare are passed over, so extra fields do not stop
                    // the read.
                    state.SkipField();
                }
            }

            return value;
        }

        public void Write(ref ProtoWriter.State state, T value)
        {
            // Runs in the sorted tag order set up by the static constructor.
            foreach ((int tag, Writer write) in writers)
            {
                write(ref state, tag, value);
            }
        }
    }
}
