namespace ETModel
{
    /// <summary>
    /// An object of a server's world data (profiles), saved under its DataKey in the world's data.
    /// </summary>
    public abstract class AServerObject : DObject
    {
        protected AServerObject(DDomain domain, DData db, bool isDirty = false) : base(domain, db, isDirty, true)
        {
        }
    }
}
