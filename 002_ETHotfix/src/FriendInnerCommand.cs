/*
 * Five inner role commands, one for each friend relay between game servers, are each registered as
 * a message handler under their IMSGID number. Each passes the role, me and args unchanged to the
 * matching FriendComponentSystem function on the single FriendComponent, and the ETTask<DData> it
 * returns becomes the reply.
 */
using ETModel;

namespace ETHotfix
{
	// The friends' relays to the other role's server (FriendComponentSystem's Api.Zone.SendRole calls), by IMSGID's
	// numbers; no file routed them.

	// G->G 好友申请
	[MessageHandler]
	public class CMD_G2G_FRIEND_APPLY: AInnerRoleCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_FRIEND_APPLY;

		protected override ETTask<DData> Process(Role role, string me, DData args)
		{
			// SingleComponent<FriendComponent>.Instance is read on every call rather than cached,
			// so the handler uses whatever instance is current.
			return FriendComponentSystem.CMD_G2G_FRIEND_APPLY(SingleComponent<FriendComponent>.Instance, role, me, args);
		}
	}

	// G->G 好友绑定
	[MessageHandler]
	public class CMD_G2G_FRIEND_BIND: AInnerRoleCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_FRIEND_BIND;

		protected override ETTask<DData> Process(Role role, string me, DData args)
		{
			return FriendComponentSystem.CMD_G2G_FRIEND_BIND(SingleComponent<FriendComponent>.Instance, role, me, args);
		}
	}

	// G->G 好友解绑
	[MessageHandler]
	public class CMD_G2G_FRIEND_UNBIND: AInnerRoleCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_FRIEND_UNBIND;

		protected override ETTask<DData> Process(Role role, string me, DData args)
		{
			return FriendComponentSystem.CMD_G2G_FRIEND_UNBIND(SingleComponent<FriendComponent>.Instance, role, me, args);
		}
	}

	// G->G 好友赠送点数
	[MessageHandler]
	public class CMD_G2G_FRIEND_POINT: AInnerRoleCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_FRIEND_POINT;

		protected override ETTask<DData> Process(Role role, string me, DData args)
		{
			return FriendComponentSystem.CMD_G2G_FRIEND_POINT(SingleComponent<FriendComponent>.Instance, role, me, args);
		}
	}

	// G->G 好友聊天
	[MessageHandler]
	public class CMD_G2G_FRIEND_CHAT: AInnerRoleCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_FRIEND_CHAT;

		protected override ETTask<DData> Process(Role role, string me, DData args)
		{
			// As in the other relays, the command class holds no state; all friend logic and the
			// reply come from FriendComponentSystem.
			return FriendComponentSystem.CMD_G2G_FRIEND_CHAT(SingleComponent<FriendComponent>.Instance, role, me, args);
		}
	}
}
