namespace ETModel
{
    /// <summary>
    /// The data of a play shared by a region's area servers.
    /// </summary>
    public abstract class AreaGameplayDomain : GameplayDomain
    {
        protected override RedisProxyComponent DB => Redis.REGION;

        protected AreaGameplayDomain(string name) : base(name)
        {
        }
    }
}
