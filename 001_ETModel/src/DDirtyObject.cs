using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// An object kept in a DData bag under an index: typed reads with defaults, and writes that mark
    /// it dirty when they change something, so its owner knows what to save and send.
    /// CompareSet stores only values other than the default and removes the key for the default.
    /// </summary>
    public class DDirtyObject
    {
        protected string m_Index;
        protected DData m_Data;
        private HashSet<string> m_Removed;

        public string Index => this.m_Index;

        public bool IsDirty { get; private set; }

        public DDirtyObject(string index, DData db, bool isDirty)
        {
            this.m_Index = index;
            this.m_Data = db ?? new DData();
            this.IsDirty = isDirty;
        }

        public static string KEY(int index)
        {
            return DData.KEY(index);
        }

        /// <summary>
        /// Runs at the end of construction, once the bag is in place.
        /// </summary>
        protected virtual void OnCreated()
        {
        }

        /// <summary>
        /// Takes new data: merged key by key when incremental, else replacing the bag's content.
        /// </summary>
        public virtual void Refresh(DData data, bool incremental = false)
        {
            if (!incremental)
            {
                this.m_Data.Clear();
            }

            this.m_Data.Copy(data);
            this.OnRefresh(data, incremental);
        }

        protected virtual void OnRefresh(DData data, bool incremental)
        {
        }

        public virtual void SetDirty()
        {
            this.IsDirty = true;
        }

        /// <summary>
        /// Called once the changes are saved and sent.
        /// </summary>
        public virtual void ClearDirty()
        {
            this.IsDirty = false;
        }

        /// <summary>
        /// The live bag; change it only through the setters.
        /// </summary>
        public DData GetReadOnlyData()
        {
            return this.m_Data;
        }

        /// <summary>
        /// A copy of the bag (nested values shared).
        /// </summary>
        public DData Export()
        {
            return new DData(this.m_Data);
        }

        /// <summary>
        /// A copy of the bag with room for extraSize more fields (the caller adds them).
        /// </summary>
        public DData Dump(int extraSize)
        {
            DData data = new DData(this.m_Data.Count + extraSize);
            foreach (var pair in this.m_Data) data[pair.Key] = pair.Value;
            return data;
        }

        public bool ContainsKey(string key) => this.m_Data.ContainsKey(key);
        public object Get(string key) => this.m_Data.Query(key);
        public int GetInt(string key, int defaultValue = 0) => this.m_Data.QueryInt(key, defaultValue);
        public long GetLong(string key, long defaultValue = 0) => this.m_Data.QueryLong(key, defaultValue);
        public bool GetBoolean(string key, bool defaultValue = false) => this.m_Data.QueryBoolean(key, defaultValue);
        public string GetString(string key, string defaultValue = null) => this.m_Data.QueryString(key, defaultValue);
        public DData GetData(string key) => this.m_Data.QueryData(key);

        /// <summary>
        /// A number kept as a whole number scale times larger (100 keeps two decimals).
        /// </summary>
        public Fix64 GetFix64(string key, int scale = 1) => Fix64.New((double) this.m_Data.QueryLong(key) / scale);
        public List<int> GetIntList(string key) => this.m_Data.QueryIntList(key);
        public int[] GetIntArray(string key) => this.m_Data.QueryIntArray(key);
        public List<long> GetLongList(string key) => this.m_Data.QueryLongList(key);
        public long[] GetLongArray(string key) => this.m_Data.QueryLongArray(key);
        public List<string> GetStringList(string key) => this.m_Data.QueryStringList(key);
        public string[] GetStringArray(string key) => this.m_Data.QueryStringArray(key);
        public List<DData> GetDataList(string key) => this.m_Data.QueryDataList(key);
        public List<byte> GetByteList(string key) => this.m_Data.QueryList<byte>(key);
        public T[] GetArray<T>(string key) => this.m_Data.QueryArray<T>(key);
        public DData[] GetDataArray(string key) => this.m_Data.QueryDataArray(key);

        /// <summary>
        /// Null removes the key.
        /// </summary>
        public void Set(string key, object value)
        {
            if (value == null)
            {
                this.TryRemove(key);
                return;
            }

            this.m_Data[key] = value;
            this.SetDirty();
        }

        public void SetInt(string key, int value)
        {
            if (!(this.m_Data.Query(key) is int old) || old != value)
            {
                this.Set(key, value);
            }
        }

        public void SetLong(string key, long value)
        {
            if (!(this.m_Data.Query(key) is long old) || old != value)
            {
                this.Set(key, value);
            }
        }

        public void SetBoolean(string key, bool value)
        {
            if (!(this.m_Data.Query(key) is bool old) || old != value)
            {
                this.Set(key, value);
            }
        }

        public void SetString(string key, string value)
        {
            if (this.m_Data.Query(key) as string != value || (value != null && !this.m_Data.ContainsKey(key)))
            {
                this.Set(key, value);
            }
        }

        public void SetData(string key, DData value)
        {
            this.Set(key, value);
        }

        public void SetFix64(string key, Fix64 value, int scale = 1)
        {
            this.SetLong(key, (long) (value * scale));
        }

        public void CompareSetInt(string key, int value, int defaultValue = 0)
        {
            if (value == defaultValue) this.TryRemove(key);
            else this.SetInt(key, value);
        }

        public void CompareSetLong(string key, long value, long defaultValue = 0)
        {
            if (value == defaultValue) this.TryRemove(key);
            else this.SetLong(key, value);
        }

        public void CompareSetBoolean(string key, bool value, bool defaultValue = false)
        {
            if (value == defaultValue) this.TryRemove(key);
            else this.SetBoolean(key, value);
        }

        public void CompareSetString(string key, string value, string defaultValue = null)
        {
            if (value == defaultValue) this.TryRemove(key);
            else this.SetString(key, value);
        }

        public void Remove(string key)
        {
            this.TryRemove(key);
        }

        public bool TryRemove(string key)
        {
            if (!this.m_Data.Remove(key))
            {
                return false;
            }

            (this.m_Removed ??= new HashSet<string>()).Add(key);
            this.SetDirty();
            return true;
        }

        /// <summary>
        /// The keys removed since the last call and not set again (a save merges the bag into its
        /// stored hash, so the saver deletes these apart); null when none was removed.
        /// </summary>
        public List<string> TakeRemoved()
        {
            List<string> keys = this.m_Removed?.Where(key => !this.m_Data.ContainsKey(key)).ToList();
            this.m_Removed = null;
            return keys;
        }
    }
}
