/*
 * Routes inner server commands about legions to the matching static method of LegionSystem, one
 * small handler class per message id. Each class is picked up through its MessageHandler
 * attribute, reports its id through MsgID and passes the process's LegionComponent singleton along
 * with the request. Classes built on AZoneLegionCommand are handed a Legion by their base class
 * and pass it on; the activity and boss rank handlers are built on AInnerCommand and pass only the
 * raw arguments. None of the classes keeps state, and LegionSystem's DData result goes back
 * through the returned task.
 */
using ETModel;

namespace ETHotfix
{
	// The legion commands a copy of a legion sends its home server (Legion.SendMaster; the legion
	// under "_id", the arguments under "data"), and the activity and boss board asked of it by guid,
	// by IMSGID's numbers; as LegionSystem.cs's handlers.

	// G->G 公会宣言
	[MessageHandler]
	public class CMD_G2G_LEGION_SEND_SLOGAN: AZoneLegionCommand
	{
		/// <summary>
		/// MsgID is the only link between an incoming message and this class, so changing the
		/// IMSGID constant reroutes that message.
		/// </summary>
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_LEGION_SEND_SLOGAN;

		/// <summary>
		/// The task from LegionSystem is returned without awaiting it, so the handler adds no step
		/// between the request and LegionSystem's reply.
		/// </summary>
		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_SEND_SLOGAN(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 公会设置
	[MessageHandler]
	public class CMD_G2G_LEGION_SET_SETTINGS: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_LEGION_SET_SETTINGS;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_SET_SETTINGS(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 公会日志
	[MessageHandler]
	public class CMD_G2G_LEGION_QUERY_RECORD: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_LEGION_QUERY_RECORD;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_QUERY_RECORD(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 公会捐献
	[MessageHandler]
	public class CMD_G2G_LEGION_DONATE: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_LEGION_DONATE;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_DONATE(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 公会活跃
	[MessageHandler]
	public class CMD_G2G_LEGION_ACTIVE: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_LEGION_ACTIVE;

		/// <summary>
		/// Unlike the zone handlers, this one overrides the public Handle rather than Process, so
		/// no legion is looked up first and LegionSystem gets the arguments whole.
		/// </summary>
		public override ETTask<DData> Handle(DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_ACTIVE(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, args);
		}
	}

	// G->G 公会boss结算
	[MessageHandler]
	public class CMD_G2G_LEGION_BOSS_BALANCE: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_LEGION_BOSS_BALANCE;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_BOSS_BALANCE(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 公会boss排行
	[MessageHandler]
	public class CMD_G2G_LEGION_BOSS_RANKS: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_LEGION_BOSS_RANKS;

		/// <summary>
		/// As with the activity handler, no legion is passed; the ranking is built from the
		/// arguments alone.
		/// </summary>
		public override ETTask<DData> Handle(DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_BOSS_RANKS(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, args);
		}
	}

	// G->G 公会互助
	[MessageHandler]
	public class CMD_G2G_LEGION_ADD_AID: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_LEGION_ADD_AID;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_ADD_AID(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 公会互助进度
	[MessageHandler]
	public class CMD_G2G_LEGION_AID_PROGRESS: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_LEGION_AID_PROGRESS;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_AID_PROGRESS(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 公会互助奖励
	[MessageHandler]
	public class CMD_G2G_LEGION_AID_REWARD: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_LEGION_AID_REWARD;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_AID_REWARD(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 军团战结算宝箱
	[MessageHandler]
	public class CMD_G2G_LEGION_WAR_GET_BOX: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_LEGION_WAR_GET_BOX;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_WAR_GET_BOX(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 设置决赛权限
	[MessageHandler]
	public class CMD_G2G_ZONELEGIONCUP_SET_TEAM_LIST: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_ZONELEGIONCUP_SET_TEAM_LIST;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_ZONELEGIONCUP_SET_TEAM_LIST(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 军团红包
	[MessageHandler]
	public class CMD_G2G_LEGION_REDPACKET_SEND: AZoneLegionCommand
	{
		/// <summary>
		/// Sending and claiming red packets share the label above but come under separate ids, each
		/// routed to its own LegionSystem method.
		/// </summary>
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_LEGION_REDPACKET_SEND;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_REDPACKET_SEND(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 军团红包
	[MessageHandler]
	public class CMD_G2G_LEGION_REDPACKET_GET: AZoneLegionCommand
	{
		/// <summary>
		/// This id routes claims to CMD_G2G_LEGION_REDPACKET_GET, apart from the sending handler
		/// above.
		/// </summary>
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_LEGION_REDPACKET_GET;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_REDPACKET_GET(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 军团砍价
	[MessageHandler]
	public class CMD_G2G_LEGION_DAILYSHOP_BARGAIN: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2G_LEGION_DAILYSHOP_BARGAIN;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_DAILYSHOP_BARGAIN(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}
}
