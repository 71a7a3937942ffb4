using System;

namespace ETModel
{
    /// <summary>
    /// The data of one play (a camp war, a training, a red packet pool...): a domain whose objects
    /// are kept in one Redis hash, each object under its DataKey field. The hash is named after the
    /// domain, with the service id when there is one ("AreaTrain:11001"), in the Redis of the
    /// servers that share the play (Area: the region's, Zone: the cross server's, Dist: the dist's).
    /// </summary>
    public abstract class GameplayDomain : DDomain, IDisposable
    {
        public int Id { get; private set; }

        public string Key => this.Id == 0? this.Name : $"{this.Name}:{this.Id}";

        protected virtual RedisProxyComponent DB => Redis.COMMON;

        protected GameplayDomain(string name) : base(name)
        {
        }

        /// <summary>
        /// Builds the domain of the id from what its hash holds (empty when there is none yet).
        /// </summary>
        public static async ETTask<T> Create<T>(int id = 0) where T : GameplayDomain, new()
        {
            T domain = new T { Id = id };
            domain.Load(await domain.DB.LoadDDataAsync(domain.Key));
            return domain;
        }

        /// <summary>
        /// Writes the objects back to the hash when any changed since the last save.
        /// </summary>
        public async ETTask SaveAsync()
        {
            if (!this.IsDirty)
            {
                return;
            }

            this.ExportToUpdate();
            this.TakeRemoved(); // each object is saved whole, its removed keys with it
            await this.DB.SaveDDataAsync(this.Key, this.ExportToDbase());
        }

        /// <summary>
        /// Drops the objects the domain holds (its owner is going away).
        /// </summary>
        public void Dispose()
        {
            this.Clear();
        }
    }
}
