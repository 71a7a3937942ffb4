namespace ETModel
{
    /// <summary>
    /// The data of one play (a camp war, a training, a red packet pool...): a domain whose objects
    /// are kept in one Redis hash, each object under its DataKey field. The hash is named after the
    /// domain, with the service id when there is one ("AreaTrain:11001").
    /// </summary>
    public abstract class GameplayDomain : DDomain
    {
        public int Id { get; private set; }

        public string Key => this.Id == 0? this.Name : $"{this.Name}:{this.Id}";

        protected GameplayDomain(string name) : base(name)
        {
        }

        /// <summary>
        /// Builds the domain of the id from what its hash holds (empty when there is none yet).
        /// </summary>
        public static async ETTask<T> Create<T>(int id = 0) where T : GameplayDomain, new()
        {
            T domain = new T { Id = id };
            domain.Load(await Redis.COMMON.LoadDDataAsync(domain.Key));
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
            await Redis.COMMON.SaveDDataAsync(this.Key, this.ExportToDbase());
        }
    }
}
