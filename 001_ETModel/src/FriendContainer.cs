using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 好友列表: a role's friends by guid, saved in the role's "fri" hash (one field a friend), which
    /// the friend scripts also write for a role not loaded here.
    /// </summary>
    public class FriendContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_FRIEND;

        public FriendContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return Friend.Create(this, index, entityDB, isDirty);
        }

        public new IEnumerable<Friend> Values => base.Values.Cast<Friend>();

        public Friend Get(string guid)
        {
            return this.Query<Friend>(guid);
        }
    }
}
