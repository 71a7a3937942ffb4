namespace ETModel
{
    /// <summary>
    /// 好友: one friend of a role, indexed by the friend's guid; its bag holds when the two became
    /// friends ("time"), the friend's district ("dist") and the day's point flags (FriendExtension).
    /// </summary>
    public class Friend : IRoleEntity
    {
        public static Friend Create(DContainer container, string index, DData db, bool isDirty)
        {
            return new Friend(container, index, db, isDirty);
        }

        public string Guid => this.Index;

        public Friend(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }
    }
}
