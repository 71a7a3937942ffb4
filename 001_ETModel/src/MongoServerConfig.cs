namespace ETModel
{
    /// <summary>
    /// The DB servers; each reaches its MongoDB through Connection.
    /// </summary>
    public class MongoServerConfigCategory : AServerConfigCategory<MongoServerConfig>
    {
        public override AppType AppType => AppType.Mongo;
    }

    public class MongoServerConfig : AServerConfig
    {
        /// <summary>
        /// The MongoDB connection string.
        /// </summary>
        public string Connection { get; private set; }

        public override MongoServerConfig MongoServer => this;

        protected override void OnInitialized()
        {
            this.Connection = (string) this.Entry["Connection"];
        }
    }
}
