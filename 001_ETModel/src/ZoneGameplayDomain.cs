namespace ETModel
{
    /// <summary>
    /// The data of a play shared by a cross-server zone.
    /// </summary>
    public abstract class ZoneGameplayDomain : GameplayDomain
    {
        protected override RedisProxyComponent DB => Redis.CROSS;

        protected ZoneGameplayDomain(string name) : base(name)
        {
        }
    }
}
