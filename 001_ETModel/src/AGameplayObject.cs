namespace ETModel
{
    /// <summary>
    /// An object of a play's domain, saved under its DataKey in the domain's data.
    /// </summary>
    public abstract class AGameplayObject : DObject
    {
        protected AGameplayObject(DDomain domain, DData db) : base(domain, db, false, true)
        {
        }
    }
}
