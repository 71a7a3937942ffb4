namespace ETModel
{
    /// <summary>
    /// One entry of a play's container.
    /// </summary>
    public abstract class AGameplayEntity : DEntity
    {
        protected AGameplayEntity(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }
    }
}
