using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ETModel
{
    public interface IServerConfigCategory
    {
        AppType AppType { get; }

        AServerConfig Add(JObject entry);

        IEnumerable<AServerConfig> Configs { get; }

        void Initialize();
    }

    /// <summary>
    /// The servers of one role, in the order of the settings file; every entry whose app type
    /// has the role gets a config here.
    /// </summary>
    public abstract class AServerConfigCategory<T> : IServerConfigCategory where T : AServerConfig, new()
    {
        protected readonly List<T> m_Values = new List<T>();

        public abstract AppType AppType { get; }

        public int Count => this.m_Values.Count;

        public IReadOnlyList<T> Values => this.m_Values;

        public IEnumerable<AServerConfig> Configs => this.m_Values;

        /// <summary>
        /// The first server of the role, or null when there is none.
        /// </summary>
        public T Default => this.m_Values.Count > 0 ? this.m_Values[0] : null;

        public AServerConfig Add(JObject entry)
        {
            T config = new T();
            config.Initialize(entry);
            this.m_Values.Add(config);
            return config;
        }

        /// <summary>
        /// Runs once every config of every role is read, before they are bound.
        /// </summary>
        public virtual void Initialize()
        {
        }

        public T Get(int id)
        {
            foreach (T value in this.m_Values)
            {
                if (value.Id == id)
                {
                    return value;
                }
            }

            return null;
        }

        /// <summary>
        /// The server of this role paired with the id: the one with that Id, else one picked by
        /// the id among all; null when the role has none.
        /// </summary>
        public T Select(int id)
        {
            if (this.m_Values.Count == 0)
            {
                return null;
            }

            return this.Get(id) ?? this.m_Values[(id & int.MaxValue) % this.m_Values.Count];
        }

        /// <summary>
        /// A server of this role picked at random; null when the role has none.
        /// </summary>
        public T Select(RandomX random)
        {
            return this.m_Values.Count == 0 ? null : this.m_Values[random.Next(this.m_Values.Count)];
        }
    }
}
