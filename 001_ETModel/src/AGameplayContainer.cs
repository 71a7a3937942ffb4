namespace ETModel
{
    /// <summary>
    /// A container of a play's domain (members, cities, orders...), saved under its DataKey.
    /// </summary>
    public abstract class AGameplayContainer : DContainer
    {
        protected AGameplayContainer(DDomain domain, DData db) : base(domain, db, false, true)
        {
        }
    }
}
