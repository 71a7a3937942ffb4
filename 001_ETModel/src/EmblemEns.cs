namespace ETModel
{
    /// <summary>
    /// 纹章: an emblem of the role, an item kept under its IID (locked emblems are no material).
    /// </summary>
    public class EmblemEns : ItemEns
    {
        public EmblemEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }
    }
}
