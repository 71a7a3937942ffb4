using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ETModel
{
    /// <summary>
    /// The keyed data bag of every command's arguments and replies, and of the saved data of domains,
    /// containers and entities. A missing key reads as the default the caller gives (0, false, null).
    /// Values keep the type they were set with; a value restored from JSON (int, long, double, object[])
    /// is converted on query, and the list and array queries write the converted value back unless
    /// cache is false.
    /// </summary>
    public partial class DData : Pool<DData>, IDictionary<string, object>
    {
        /// <summary>
        /// Shared empty bag for calls that carry no arguments; never write into it.
        /// </summary>
        public static readonly DData Empty = new DData();

        private readonly Dictionary<string, object> m_Values;

        public DData()
        {
            this.m_Values = new Dictionary<string, object>();
        }

        public DData(int capacity)
        {
            this.m_Values = new Dictionary<string, object>(capacity);
        }

        public DData(DData source)
        {
            this.m_Values = new Dictionary<string, object>(source?.m_Values ?? Empty.m_Values);
        }

        /// <summary>
        /// Parses JSON text (a Redis value, an HTTP reply, a config column).
        /// </summary>
        public DData(string json) : this()
        {
            this.ImportJson(json);
        }

        /// <summary>
        /// Key, value, key, value...
        /// </summary>
        public DData(params object[] pairs) : this(pairs.Length / 2)
        {
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                this[pairs[i].ToString()] = pairs[i + 1];
            }
        }

        /// <summary>
        /// Empties the bag; one taken from the pool goes back to it.
        /// </summary>
        public override void Dispose()
        {
            this.m_Values.Clear();
            base.Dispose();
        }

        #region IDictionary

        public object this[string key]
        {
            get => this.m_Values[key];
            set => this.m_Values[key] = value;
        }

        public int Count => this.m_Values.Count;
        public Dictionary<string, object>.KeyCollection Keys => this.m_Values.Keys;
        public Dictionary<string, object>.ValueCollection Values => this.m_Values.Values;
        ICollection<string> IDictionary<string, object>.Keys => this.m_Values.Keys;
        ICollection<object> IDictionary<string, object>.Values => this.m_Values.Values;
        bool ICollection<KeyValuePair<string, object>>.IsReadOnly => false;

        public void Add(string key, object value) => this.m_Values.Add(key, value);
        public bool ContainsKey(string key) => this.m_Values.ContainsKey(key);
        public bool Remove(string key) => this.m_Values.Remove(key);
        public bool TryGetValue(string key, out object value) => this.m_Values.TryGetValue(key, out value);
        public void Clear() => this.m_Values.Clear();
        public Dictionary<string, object>.Enumerator GetEnumerator() => this.m_Values.GetEnumerator();
        IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator() => this.m_Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => this.m_Values.GetEnumerator();
        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => this.m_Values.Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>) this.m_Values).Contains(item);
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int index) => ((ICollection<KeyValuePair<string, object>>) this.m_Values).CopyTo(array, index);
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>) this.m_Values).Remove(item);

        #endregion

        public static string KEY(int index)
        {
            return index.ToString();
        }

        #region Query

        public object Query(string key)
        {
            return key != null && this.TryGetValue(key, out object value) ? value : null;
        }

        public T Query<T>(string key)
        {
            return this.Query(key) is T value ? value : default;
        }

        public DData QueryData(string key)
        {
            return this.Query(key) as DData;
        }

        public int QueryInt(string key, int defaultValue = 0)
        {
            object value = this.Query(key);
            return value == null ? defaultValue : (int) Convert(value, typeof (int), defaultValue);
        }

        public long QueryLong(string key, long defaultValue = 0)
        {
            object value = this.Query(key);
            return value == null ? defaultValue : (long) Convert(value, typeof (long), defaultValue);
        }

        public ushort QueryUShort(string key, ushort defaultValue = 0)
        {
            object value = this.Query(key);
            return value == null ? defaultValue : (ushort) Convert(value, typeof (ushort), defaultValue);
        }

        public float QueryFloat(string key, float defaultValue = 0)
        {
            object value = this.Query(key);
            return value == null ? defaultValue : (float) Convert(value, typeof (float), defaultValue);
        }

        public double QueryDouble(string key, double defaultValue = 0)
        {
            object value = this.Query(key);
            return value == null ? defaultValue : (double) Convert(value, typeof (double), defaultValue);
        }

        public bool QueryBoolean(string key, bool defaultValue = false)
        {
            object value = this.Query(key);
            return value == null ? defaultValue : (bool) Convert(value, typeof (bool), defaultValue);
        }

        public Fix64 QueryFix64(string key, Fix64 defaultValue = default)
        {
            object value = this.Query(key);
            return value == null ? defaultValue : (Fix64) Convert(value, typeof (Fix64), defaultValue);
        }

        public Fix3 QueryFix3(string key)
        {
            return (Fix3) Convert(this.Query(key), typeof (Fix3), Fix3.zero);
        }

        public string QueryString(string key, string defaultValue = null)
        {
            object value = this.Query(key);
            return value == null ? defaultValue : (string) Convert(value, typeof (string), defaultValue);
        }

        /// <summary>
        /// Reads a number or a member name (case ignored).
        /// </summary>
        public T QueryEnum<T>(string key, bool cache = true) where T : struct, Enum
        {
            object value = this.Query(key);
            if (value == null)
            {
                return default;
            }

            T result = (T) Convert(value, typeof (T), default(T));
            if (cache && !(value is T))
            {
                this[key] = result;
            }

            return result;
        }

        public T[] QueryArray<T>(string key, bool cache = true)
        {
            return (T[]) this.QueryConverted(key, typeof (T[]), cache);
        }

        public List<T> QueryList<T>(string key, bool cache = true)
        {
            return (List<T>) this.QueryConverted(key, typeof (List<T>), cache);
        }

        public DData[] QueryDataArray(string key, bool cache = true) => this.QueryArray<DData>(key, cache);
        public List<DData> QueryDataList(string key, bool cache = true) => this.QueryList<DData>(key, cache);
        public int[] QueryIntArray(string key, bool cache = true) => this.QueryArray<int>(key, cache);
        public List<int> QueryIntList(string key, bool cache = true) => this.QueryList<int>(key, cache);
        public long[] QueryLongArray(string key, bool cache = true) => this.QueryArray<long>(key, cache);
        public List<long> QueryLongList(string key, bool cache = true) => this.QueryList<long>(key, cache);
        public string[] QueryStringArray(string key, bool cache = true) => this.QueryArray<string>(key, cache);
        public List<string> QueryStringList(string key, bool cache = true) => this.QueryList<string>(key, cache);
        public List<bool> QueryBooleanList(string key, bool cache = true) => this.QueryList<bool>(key, cache);
        public Fix64[] QueryFix64Array(string key, bool cache = true) => this.QueryArray<Fix64>(key, cache);

        /// <summary>
        /// A byte array, or a base64 string of one.
        /// </summary>
        public byte[] QueryByteArray(string key, bool cache = true)
        {
            if (this.Query(key) is string text)
            {
                return System.Convert.FromBase64String(text);
            }

            return this.QueryArray<byte>(key, cache);
        }

        /// <summary>
        /// Null when the key is missing or holds no list; the list keeps its element count, an element
        /// that can't be read becomes the element type's default.
        /// </summary>
        private object QueryConverted(string key, Type type, bool cache)
        {
            object value = this.Query(key);
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }

            if (!(value is IList))
            {
                return null;
            }

            object result = Convert(value, type, null);
            if (cache && result != null)
            {
                this[key] = result;
            }

            return result;
        }

        public void Foreach(Action<string> action)
        {
            foreach (string key in new List<string>(this.Keys))
            {
                action(key);
            }
        }

        #endregion

        #region Set

        public void Set(string key, object value)
        {
            this[key] = value;
        }

        /// <summary>
        /// SetInt and SetLong give this bag back, so sets can be chained (the battle args fill a new bag that way).
        /// </summary>
        public DData SetInt(string key, int value)
        {
            this[key] = value;
            return this;
        }

        public DData SetLong(string key, long value)
        {
            this[key] = value;
            return this;
        }

        public void SetFloat(string key, float value) => this[key] = value;
        public void SetBoolean(string key, bool value) => this[key] = value;
        public void SetString(string key, string value) => this[key] = value;
        public void SetData(string key, DData value) => this[key] = value;
        public void SetFix64(string key, Fix64 value) => this[key] = value;
        public void SetByte(string key, byte value) => this[key] = value;

        public void AddInt(string key, int value = 1)
        {
            this[key] = this.QueryInt(key) + value;
        }

        public void AddLong(string key, long value)
        {
            this[key] = this.QueryLong(key) + value;
        }

        public void AddFix64(string key, Fix64 value)
        {
            this[key] = this.QueryFix64(key) + value;
        }

        /// <summary>
        /// Adds to the stored number, as AddFix64.
        /// </summary>
        public void PlusFix64(string key, Fix64 value)
        {
            this.AddFix64(key, value);
        }

        /// <summary>
        /// Sets every key of the source here; nested values are shared.
        /// </summary>
        public void Copy(DData source)
        {
            if (source == null)
            {
                return;
            }

            foreach (KeyValuePair<string, object> pair in source)
            {
                this[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Sets every key of the source here with nested bags cloned, merging into a bag already here
        /// under the same key. With deepArray, arrays and lists are copied too (their bags cloned).
        /// </summary>
        public void CopyDeeply(DData source, bool deepArray = false)
        {
            if (source == null)
            {
                return;
            }

            foreach (KeyValuePair<string, object> pair in source)
            {
                if (pair.Value is DData data)
                {
                    if (!(this.Query(pair.Key) is DData target) || ReferenceEquals(target, data))
                    {
                        target = new DData(data.Count);
                        this[pair.Key] = target;
                    }

                    target.CopyDeeply(data, deepArray);
                }
                else
                {
                    this[pair.Key] = deepArray ? CloneValue(pair.Value) : pair.Value;
                }
            }
        }

        /// <summary>
        /// A full deep copy of the source: nothing in this bag is shared with it afterwards.
        /// </summary>
        public void CopyEx(DData source)
        {
            this.CopyDeeply(source, true);
        }

        private static object CloneValue(object value)
        {
            switch (value)
            {
                case DData data:
                    DData copy = new DData(data.Count);
                    copy.CopyDeeply(data, true);
                    return copy;
                case Array array:
                    Array arrayCopy = (Array) array.Clone();
                    for (int i = 0; i < arrayCopy.Length; i++)
                    {
                        arrayCopy.SetValue(CloneValue(arrayCopy.GetValue(i)), i);
                    }
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    IList listCopy = (IList) Activator.CreateInstance(value.GetType(), list.Count);
                    foreach (object item in list)
                    {
                        listCopy.Add(CloneValue(item));
                    }
                    return listCopy;
                default:
                    return value;
            }
        }

        #endregion

        #region Forms

        public byte[] ToBytes()
        {
            return Serializer.JsonBinary.Serialize(this);
        }

        public static DData FromBytes(byte[] bytes)
        {
            return bytes == null || bytes.Length == 0 ? null : Serializer.JsonBinary.Deserialize(bytes) as DData;
        }

        /// <summary>
        /// The form a bag travels in inside the client messages' Data field: the binary form.
        /// </summary>
        public byte[] ToProtoBytes()
        {
            return this.ToBytes();
        }

        public static DData FromProtoBytes(byte[] bytes)
        {
            return FromBytes(bytes);
        }

        /// <summary>
        /// The Redis value of a bag: its JSON text.
        /// </summary>
        public string ToRedis()
        {
            return SaveJson(this);
        }

        public static DData FromRedis(string text)
        {
            return string.IsNullOrEmpty(text) ? null : RestoreJson(text);
        }

        /// <summary>
        /// The compact Redis value: the binary form, deflated, in base64. It keeps every value's type.
        /// </summary>
        public string ToRedisX()
        {
            using MemoryStream stream = new MemoryStream();
            using (DeflateStream deflate = new DeflateStream(stream, CompressionLevel.Fastest, true))
            {
                deflate.Write(this.ToBytes());
            }

            return System.Convert.ToBase64String(stream.ToArray());
        }

        public static DData FromRedisX(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            using MemoryStream output = new MemoryStream();
            using (DeflateStream deflate = new DeflateStream(new MemoryStream(System.Convert.FromBase64String(text)), CompressionMode.Decompress))
            {
                deflate.CopyTo(output);
            }

            return FromBytes(output.ToArray());
        }

        public static string SaveJson(DData data)
        {
            return Serializer.JsonText.Serialize(data);
        }

        /// <summary>
        /// Null when the text is not a JSON object.
        /// </summary>
        public static DData RestoreJson(string json, int index = 0)
        {
            try
            {
                DData data = new DData();
                data.ImportJson(json, index);
                return data;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds the keys of the JSON object that starts at index of the text.
        /// </summary>
        public void ImportJson(string json, int index = 0)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            if (!(Serializer.JsonText.Deserialize(index > 0 ? json.Substring(index) : json) is DData data))
            {
                throw new FormatException("not a JSON object");
            }

            this.Copy(data);
        }

        /// <summary>
        /// key=value pairs joined by '&amp;', keys in ordinal order (the form the payment signs use).
        /// </summary>
        public string ToHttpParam()
        {
            return this.JoinParams(false);
        }

        public string BuilHttpUrl(string url)
        {
            return url + (url.Contains('?') ? "&" : "?") + this.JoinParams(true);
        }

        private string JoinParams(bool escape)
        {
            List<string> keys = new List<string>(this.Keys);
            keys.Sort(string.CompareOrdinal);
            StringBuilder builder = Serializer.Text.Take();
            foreach (string key in keys)
            {
                if (builder.Length > 0)
                {
                    builder.Append('&');
                }

                string value = this.QueryString(key, string.Empty);
                builder.Append(key).Append('=').Append(escape ? Uri.EscapeDataString(value) : value);
            }

            return Serializer.Text.ToString(ref builder);
        }

        public override string ToString()
        {
            return Serializer.JsonText.SerializeText(this);
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Converts a stored value to the asked type: numbers between number types, bool from a number,
        /// a string, a member name or number to an enum, lists and arrays element by element. Gives
        /// fallback when the value can't be read as that type.
        /// </summary>
        public static object Convert(object value, Type type, object fallback)
        {
            if (value == null)
            {
                return fallback;
            }

            if (type.IsInstanceOfType(value))
            {
                return value;
            }

            try
            {
                if (type == typeof (string))
                {
                    return value is IFormattable formattable? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
                }

                if (type.IsEnum)
                {
                    return value is string name ? Enum.Parse(type, name, true) : Enum.ToObject(type, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }

                if (type == typeof (bool) && value is string text)
                {
                    return bool.TryParse(text, out bool flag) ? flag : System.Convert.ToInt64(text, CultureInfo.InvariantCulture) != 0;
                }

                if (type.IsArray && value is IList items)
                {
                    Type elementType = type.GetElementType();
                    Array array = Array.CreateInstance(elementType, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        array.SetValue(Convert(items[i], elementType, Default(elementType)), i);
                    }

                    return array;
                }

                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof (List<>) && value is IList source)
                {
                    Type elementType = type.GetGenericArguments()[0];
                    IList list = (IList) Activator.CreateInstance(type, source.Count);
                    foreach (object item in source)
                    {
                        list.Add(Convert(item, elementType, Default(elementType)));
                    }

                    return list;
                }

                if (value is IConvertible && typeof (IConvertible).IsAssignableFrom(type))
                {
                    return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }

                return ConvertOther(value, type, fallback);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return fallback;
            }
        }

        /// <summary>
        /// Fix64 from and to numbers and text; Fix3 from a bag of x, y, z or a list of them.
        /// </summary>
        private static object ConvertOther(object value, Type type, object fallback)
        {
            if (type == typeof (Fix64))
            {
                return value is string text ? Fix64.New(double.Parse(text, CultureInfo.InvariantCulture)) : Fix64.New(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }

            if (value is Fix64 number && typeof (IConvertible).IsAssignableFrom(type))
            {
                return System.Convert.ChangeType(type == typeof (double) || type == typeof (float) ? (double) number : (long) number, type, CultureInfo.InvariantCulture);
            }

            if (type == typeof (Fix3))
            {
                if (value is DData data)
                {
                    return Fix3.New(data.QueryFix64("x"), data.QueryFix64("y"), data.QueryFix64("z"));
                }

                if (value is IList list && list.Count >= 2)
                {
                    return Fix3.New((Fix64) Convert(list[0], typeof (Fix64), Fix64.zero), (Fix64) Convert(list[1], typeof (Fix64), Fix64.zero),
                        list.Count > 2 ? (Fix64) Convert(list[2], typeof (Fix64), Fix64.zero) : Fix64.zero);
                }
            }

            return fallback;
        }

        private static object Default(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        #endregion
    }
}
