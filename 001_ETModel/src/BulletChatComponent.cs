using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 弹幕: the bullet chat rooms of this server (BulletChatRoom), each with the actor ids of the
    /// roles in it, and each room's handler (the Hotfix's IBulletChatHandler, as ChatComponent keeps
    /// its channels').
    /// </summary>
    public class BulletChatComponent : SingleComponent<BulletChatComponent>
    {
        public readonly Dictionary<int, HashSet<long>> Rooms = new Dictionary<int, HashSet<long>>();

        public readonly Dictionary<int, object> Handlers = new Dictionary<int, object>();
    }
}
