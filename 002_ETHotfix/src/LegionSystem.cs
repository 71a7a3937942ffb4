/*
 * Registers the legion membership and management handlers. Apply, join, search and view take the
 * raw request and leave any legion lookup to the legion system. All other commands here derive
 * from AZoneLegionCommand: the legion is found by _id first, an unknown one fails with
 * Legion_NoExist, Process sees only the nested data, and a success carries the legion's replica
 * update. Quit is the exception, running with a null legion when none is found and returning no
 * update.
 */
using ETModel;
using System.Security.Cryptography;
using NLog;

namespace ETHotfix
{
	// G->G 公会申请
	[MessageHandler]
	public class CMD_G2G_LEGION_APPLY_JOIN: AInnerCommand
	{
		/// <summary>
		/// Applying derives directly from AInnerCommand, so no legion is looked up or required
		/// before the legion system sees the full request.
		/// </summary>
		public override ushort MsgID { get; } = 7208;

		public override ETTask<DData> Handle(DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_APPLY_JOIN(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, args);
		}
	}

	// G->G 公会同意
	[MessageHandler]
	public class CMD_G2G_LEGION_AGREE_JOIN: AZoneLegionCommand
	{
		/// <summary>
		/// Runs only for an existing legion; a successful acceptance also carries the legion's
		/// exported replica under _update.
		/// </summary>
		public override ushort MsgID { get; } = 7209;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_AGREE_JOIN(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 公会拒绝
	[MessageHandler]
	public class CMD_G2G_LEGION_REJECT_JOIN: AZoneLegionCommand
	{
		/// <summary>
		/// Rejection uses the default flags, so an unknown _id fails before the legion system is
		/// called.
		/// </summary>
		public override ushort MsgID { get; } = 7210;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_REJECT_JOIN(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 实际加入流程
	[MessageHandler]
	public class CMD_G2G_LEGION_JOIN: AInnerCommand
	{
		/// <summary>
		/// Not legion-scoped, so no _id lookup, not-found error or _update is added here; the
		/// legion system handles the whole request.
		/// </summary>
		public override ushort MsgID { get; } = 7211;

		public override ETTask<DData> Handle(DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_JOIN(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, args);
		}
	}

	// G->G 公会退出
	[MessageHandler]
	public class CMD_G2G_LEGION_QUIT: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = 7212;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_QUIT(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}

		/// <summary>
		/// Quit still reaches the legion system when this server has no such legion, and the caller
		/// gets that system's result as it is, without replica data.
		/// </summary>
		protected override bool ReturnWithDirty => false;
		protected override bool ReturnErrorIfNoExist => false;
	}

	// G->G 公会踢人
	[MessageHandler]
	public class CMD_G2G_LEGION_KICKOUT: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = 7213;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_KICKOUT(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 公会改名
	[MessageHandler]
	public class CMD_G2G_LEGION_RENAME: AZoneLegionCommand
	{
		/// <summary>
		/// Kickout, rename, icon, post, transfer, impeach and notice all keep the default flags, so
		/// each success also returns the legion's replica export.
		/// </summary>
		public override ushort MsgID { get; } = 7214;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_RENAME(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 公会改图标
	[MessageHandler]
	public class CMD_G2G_LEGION_SET_ICON: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = 7215;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_SET_ICON(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 公会职务调整
	[MessageHandler]
	public class CMD_G2G_LEGION_SET_POST: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = 7216;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_SET_POST(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 公会转让
	[MessageHandler]
	public class CMD_G2G_LEGION_TRANSFER: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = 7217;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_TRANSFER(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 公会弹劾
	[MessageHandler]
	public class CMD_G2G_LEGION_IMPEACH: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = 7218;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_IMPEACH(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	// G->G 公会公告
	[MessageHandler]
	public class CMD_G2G_LEGION_SET_NOTICE: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = 7219;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_SET_NOTICE(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}
	}

	/// <summary>
	/// Search derives directly from AInnerCommand, so it takes the full request rather than the
	/// nested data and needs no existing legion.
	/// </summary>
	[MessageHandler]
	public class CMD_G2G_LEGION_SEARCH: AInnerCommand
	{
		public override ushort MsgID { get; } = 7201;

		public override ETTask<DData> Handle(DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_SEARCH(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, args);
		}
	}
	
	/// <summary>
	/// View forwards the full request; no replica update is appended to its reply.
	/// </summary>
	[MessageHandler]
	public class CMD_G2G_LEGION_VIEW: AInnerCommand
	{
		public override ushort MsgID { get; } = 7202;

		public override ETTask<DData> Handle(DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_VIEW(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, args);
		}
	}
}
