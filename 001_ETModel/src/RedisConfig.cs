/*
 * Holds the host, port, database number, password, type and pool size for one Redis connection.
 * Two configs are equal when their host, port and database number match, and GetPoolSize decides
 * how large the pool should be.
 */
using System;

namespace ETModel
{
    // Redis配置信息。
    public class RedisConfig
    {
        public string Type;
        public string Host;
        public int Port;
        public int DbNo;
        public string Password;
        public int PoolSize;

        public override bool Equals(object obj)
        {
            if (null == obj)
                return false;
            if (obj is RedisConfig other)
            {
                // Type, Password and PoolSize do not affect equality, so two configs that differ
                // only in those fields compare equal.
                return this.Host == other.Host &&
                    this.Port == other.Port &&
                    this.DbNo == other.DbNo;
            }
            return false;
        }

        public override int GetHashCode() => Host.GetHashCode() ^ Port.GetHashCode() ^ DbNo.GetHashCode();

        public override string ToString() => $"{Password}@{Host}:{Port}#{DbNo}";

        public int GetPoolSize()
        {
            // The pool size comes from the first positive source: this config's PoolSize, then
            // App.Options.RedisPoolSize, then a fixed size for the Type. For example, a Dist
            // config with both sizes at 0 gets 256.
            if (this.PoolSize > 0)
                return this.PoolSize;
            int poolSize = App.Options.RedisPoolSize;
            if (poolSize > 0)
                return poolSize;

            // A null Type, Account, Region or any other unmatched string gets 100.
            switch (this.Type)
            {
                default: poolSize = 100; break;
                case RedisConst.DB_TYPE_COMMON:
                case RedisConst.DB_TYPE_USER: poolSize = 150; break;
                case RedisConst.DB_TYPE_DIST:
                case RedisConst.DB_TYPE_LOGIN:
                case RedisConst.DB_TYPE_GLOBAL: poolSize = 256; break;
                case RedisConst.DB_TYPE_CROSS: poolSize = 128; break;
            }
            return poolSize;
        }
    }
}
