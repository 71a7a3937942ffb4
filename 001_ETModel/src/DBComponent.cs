using MongoDB.Driver;

namespace ETModel
{
    [ObjectSystem]
    public class DBComponentAwakeSystem : AwakeSystem<DBComponent, string>
    {
        public override void Awake(DBComponent self, string connectionString)
        {
            self.Awake(connectionString);
        }
    }

    /// <summary>
    /// The DB server's MongoDB client. Every call goes through Executor, sized by the client's
    /// connection pool, so Unload can wait until no call is running or waiting.
    /// </summary>
    public class DBComponent : SingleComponent<DBComponent>
    {
        public MongoClient Client;
        public CorExecutor Executor;

        public void Awake(string connectionString)
        {
            MongoClientSettings settings = MongoClientSettings.FromConnectionString(connectionString);
            this.Client = new MongoClient(settings);
            this.Executor = new CorExecutor(settings.MaxConnectionPoolSize);
            Mongo.Client = this;
        }

        public IMongoCollection<T> GetCollection<T>(string database, string collection)
        {
            return this.Client.GetDatabase(database).GetCollection<T>(collection);
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            this.Client?.Dispose();
            this.Client = null;
            if (Mongo.Client == this)
            {
                Mongo.Client = null;
            }
        }
    }
}
