using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A friend's point sent while the role was not loaded (FriendComponentSystem.CMD_G2G_FRIEND_POINT pushes it):
    /// the role takes it from the friend ("guid") as a loaded role does, if it was sent ("time") on this game day.
    /// </summary>
    public class PushFriendPoint : IPushHandler
    {
        public override string Name => "PushFriendPoint";

        public override async ETTask Run(Role role, DData args)
        {
            SingleComponent<FriendComponent>.Instance.OnPointReceived(role, args.QueryString("guid"), args.QueryLong("time"));
            await ETTask.CompletedTask;
        }
    }
}
