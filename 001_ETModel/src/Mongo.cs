using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;

namespace ETModel
{
    /// <summary>
    /// Where the Mongo side is reached: Client on the DB server, DBProxy and the databases behind it
    /// everywhere else. ToJson turns driver definitions into the JSON the DB messages carry (null
    /// stays null).
    /// </summary>
    public static class Mongo
    {
        public static DBComponent Client;
        public static DBProxyComponent DBProxy;

        public static IMongoDBProxy Log;
        public static IMongoDBProxy Admin;
        public static IMongoDBProxy Common;
        public static IMongoDBProxy Charge;

        public static FilterDefinitionBuilder<T> Filter<T>() => Builders<T>.Filter;

        public static string ToJson<T>(FilterDefinition<T> filter) => filter == null ? null : ToJson(filter.Render(Args<T>()));

        public static string ToJson<T>(UpdateDefinition<T> update) => update == null ? null : ToJson(update.Render(Args<T>()));

        public static string ToJson<T>(SortDefinition<T> sort) => sort == null ? null : ToJson(sort.Render(Args<T>()));

        public static string ToJson<T>(ProjectionDefinition<T> project) => project == null ? null : ToJson(project.Render(Args<T>()));

        private static RenderArgs<T> Args<T>() => new RenderArgs<T>(BsonSerializer.SerializerRegistry.GetSerializer<T>(), BsonSerializer.SerializerRegistry);

        /// <summary>
        /// Canonical extended JSON keeps every BSON type (a long stays a long) on its way to the DB server.
        /// </summary>
        private static string ToJson(BsonValue value) => value.ToJson(new JsonWriterSettings { OutputMode = JsonOutputMode.CanonicalExtendedJson });
    }
}
