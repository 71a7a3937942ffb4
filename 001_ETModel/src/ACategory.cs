using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// One config table. The loader calls BeginInit on every table (reading its rows), then
    /// EndInit on every table (building each table's indexes, through Initialize), then Validate.
    /// </summary>
    public abstract class ACategory
    {
        /// <summary>
        /// The row class; its name is the table's name in ConfigComponent.
        /// </summary>
        public abstract Type ConfigType { get; }

        /// <summary>
        /// The data file, under the Config folder, without its extension.
        /// </summary>
        public virtual string ConfigFile => ConfigType.Name;

        public int MaxId { get; protected set; }

        public abstract void BeginInit();

        public abstract void EndInit();

        /// <summary>
        /// Builds the table's indexes the first time; returns the number of rows.
        /// </summary>
        public abstract int Initialize();

        /// <summary>
        /// Checks the loaded rows against other tables; runs once every table has ended its init.
        /// </summary>
        public virtual void Validate()
        {
        }

        public abstract IConfig TryGet(int id);

        public abstract IConfig[] GetAll();
    }

    /// <summary>
    /// A table whose rows are T, or the subclass of T that ConfigType names, keyed by Id.
    /// </summary>
    public abstract class ACategory<T> : ACategory where T : IConfig
    {
        protected Dictionary<int, T> dict = new Dictionary<int, T>();

        private bool initialized;

        public override Type ConfigType => typeof (T);

        public int Count => dict.Count;

        public ICollection<int> Keys => dict.Keys;

        public ICollection<T> Values => dict.Values;

        /// <summary>
        /// The Ids in load order, as a new array.
        /// </summary>
        public int[] GetKeys()
        {
            int[] keys = new int[dict.Count];
            dict.Keys.CopyTo(keys, 0);
            return keys;
        }

        /// <summary>
        /// The rows in load order, as a new array.
        /// </summary>
        public T[] GetValues()
        {
            T[] values = new T[dict.Count];
            dict.Values.CopyTo(values, 0);
            return values;
        }

        /// <summary>
        /// A missing data file leaves the table empty; a repeated Id throws.
        /// </summary>
        public override void BeginInit()
        {
            dict = new Dictionary<int, T>();
            MaxId = 0;
            initialized = false;
            DData[] datas = ConfigHelper.GetDatas(ConfigFile);
            if (datas == null)
            {
                return;
            }

            foreach (DData data in datas)
            {
                T config = (T) Activator.CreateInstance(ConfigType);
                config.Import(data);
                dict.Add(config.Id, config);
                MaxId = Math.Max(MaxId, config.Id);
            }
        }

        public override void EndInit()
        {
            Initialize();
        }

        public override int Initialize()
        {
            if (!initialized)
            {
                initialized = true;
                OnInitialized();
            }

            return dict.Count;
        }

        /// <summary>
        /// Builds a table's own indexes over the loaded rows.
        /// </summary>
        protected virtual void OnInitialized()
        {
        }

        /// <summary>
        /// Null for an id the table doesn't hold.
        /// </summary>
        public T Get(int id)
        {
            return dict.TryGetValue(id, out T config) ? config : null;
        }

        public bool Contains(int id)
        {
            return dict.ContainsKey(id);
        }

        /// <summary>
        /// The row with the highest Id, or null for an empty table.
        /// </summary>
        public T GetMax()
        {
            return Get(MaxId);
        }

        public override IConfig TryGet(int id)
        {
            return Get(id);
        }

        public override IConfig[] GetAll()
        {
            IConfig[] configs = new IConfig[dict.Count];
            int i = 0;
            foreach (T config in dict.Values)
            {
                configs[i++] = config;
            }

            return configs;
        }
    }
}
