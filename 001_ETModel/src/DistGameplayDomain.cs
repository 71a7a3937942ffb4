namespace ETModel
{
    /// <summary>
    /// The data of a play shared by one dist.
    /// </summary>
    public abstract class DistGameplayDomain : GameplayDomain
    {
        protected override RedisProxyComponent DB => Redis.DIST;

        protected DistGameplayDomain(string name) : base(name)
        {
        }
    }
}
