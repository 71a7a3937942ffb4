/*
 * Registers inner-server handlers for legion traffic. Each handler fetches the singleton
 * LegionComponent and passes the request to the LegionSystem static method with its own name.
 * Command handlers return an ETTask<DData> result, while message handlers return a plain ETTask.
 * AZoneLegionCommand adds a shared path: it finds the legion by "_id", hands only the "data"
 * sub-object to Process, and on success attaches replica changes under "_update".
 * CMD_G2G_LEGION_SYNC_CHAT is the one subclass here, and it turns off both the missing-legion
 * error and the update.
 */
using System;
using ETModel;
using NLog;

namespace ETHotfix
{
	// 按 _id 找到公会后处理命令，成功时附带 Replica 更新
	public abstract class AZoneLegionCommand: AInnerCommand
	{
		/// <summary>
		/// Subclass hook; gets the legion that was found and the "data" sub-object, never the "_id"
		/// field or any other top-level field.
		/// </summary>
		protected abstract ETTask<DData> Process(Legion legion, DData args);

		/// <summary>
		/// When true, a successful result carries the legion's replica export.
		/// </summary>
		protected virtual bool ReturnWithDirty => true;
		/// <summary>
		/// When true, an unknown or absent "_id" ends the call with the Legion_NoExist error before
		/// Process runs; when false, Process is called with a null legion.
		/// </summary>
		protected virtual bool ReturnErrorIfNoExist => true;

		public override async ETTask<DData> Handle(DData args)
		{
			// An absent "_id" is looked up as null.
			var legion = LegionSystem.GetLegion(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, args.QueryString("_id", null));
			if (legion == null && ReturnErrorIfNoExist)
			{
				return ResponseUtil.CommonError("Legion_NoExist");
			}

			// Only the nested "data" object reaches Process, so senders must wrap their payload
			// under that key.
			var result = await Process(legion, args.QueryData("data"));
			// Failed results are returned untouched, with no replica export.
			if (ReturnWithDirty && ErrType.IsSuccess(result))
			{
				var update = legion.ExportToReplica(true);
				// The "_update" key is set only when the export yields something, so a success
				// with nothing to export has no such key.
				if (update != null)
				{
					result.Set("_update", update);
				}
			}
			return result;
		}
	}

	// G->G 加载 Replica
	[MessageHandler]
	public class CMD_G2G_LEGION_LOAD_REPLICA: AInnerCommand
	{
		public override ushort MsgID { get; } = 7203;

		public override ETTask<DData> Handle(DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_LOAD_REPLICA(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, args);
		}
	}

	// G->G 推送 Replica
	[MessageHandler]
	public class MSG_G2G_LEGION_SYNC_REPLICA: AInnerMessage
	{
		public override ushort MsgID { get; } = 7204;

		protected override ETTask Process(DData args)
		{
			return LegionSystem.MSG_G2G_LEGION_SYNC_REPLICA(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, args);
		}
	}

	// G->G 移除 Replica
	[MessageHandler]
	public class MSG_G2G_LEGION_REMOVE_REPLICA: AInnerMessage
	{
		public override ushort MsgID { get; } = 7205;

		protected override ETTask Process(DData args)
		{
			return LegionSystem.MSG_G2G_LEGION_REMOVE_REPLICA(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, args);
		}
	}

	// 更新Master（治安官变更）
	[MessageHandler]
	public class MSG_G2G_LEGION_SYNC_MASTER: AInnerMessage
	{
		public override ushort MsgID { get; } = 7206;

		protected override ETTask Process(DData args)
		{
			return LegionSystem.MSG_G2G_LEGION_SYNC_MASTER(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, args);
		}
	}

	// 更新Applicant（移除）
	[MessageHandler]
	public class MSG_G2G_LEGION_REMOVE_APPLICANT: AInnerMessage
	{
		public override ushort MsgID { get; } = 7207;

		protected override ETTask Process(DData args)
		{
			return LegionSystem.MSG_G2G_LEGION_REMOVE_APPLICANT(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, args);
		}
	}

	// 公会广播
	[MessageHandler]
	public class MSG_G2G_LEGION_BROADCAST: AInnerMessage
	{
		public override ushort MsgID { get; } = 7231;

		protected override ETTask Process(DData args)
		{
			return LegionSystem.MSG_G2G_LEGION_BROADCAST(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, args);
		}
	}

	// 公会聊天
	[MessageHandler]
	public class MSG_G2G_LEGION_CHAT: AInnerMessage
	{
		public override ushort MsgID { get; } = 7232;

		protected override ETTask Process(DData args)
		{
			return LegionSystem.MSG_G2G_LEGION_CHAT(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, args);
		}
	}

	// G->G 更新聊天记录
	[MessageHandler]
	public class CMD_G2G_LEGION_SYNC_CHAT: AZoneLegionCommand
	{
		public override ushort MsgID { get; } = 7233;

		protected override ETTask<DData> Process(Legion legion, DData args)
		{
			return LegionSystem.CMD_G2G_LEGION_SYNC_CHAT(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, legion, args);
		}

		/// <summary>
		/// Chat sync results never carry "_update".
		/// </summary>
		protected override bool ReturnWithDirty => false;
		/// <summary>
		/// Process runs even when no legion matches "_id", so LegionSystem.CMD_G2G_LEGION_SYNC_CHAT
		/// can receive a null legion.
		/// </summary>
		protected override bool ReturnErrorIfNoExist => false;
	}

	// Zone->G 加载本服军团的排行信息
	[MessageHandler]
	public class CMD_CS2G_LOAD_LEGION_FIGURES: AInnerCommand
	{
		/// <summary>
		/// Unlike the handlers above, the id comes from the IMSGID constants rather than a literal.
		/// </summary>
		public override ushort MsgID { get; } = IMSGID.CMD_CS2G_LOAD_LEGION_FIGURES;

		public override ETTask<DData> Handle(DData args)
		{
			return LegionSystem.CMD_CS2G_LOAD_LEGION_FIGURES(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, args);
		}
	}

	// Zone->G 军团日志记录 (ZoneLegionComponentSystem.Record)
	[MessageHandler]
	public class MSG_CS2G_LEGION_LOG_RECORD: AInnerMessage
	{
		public override ushort MsgID { get; } = IMSGID.MSG_CS2G_LEGION_LOG_RECORD;

		protected override ETTask Process(DData args)
		{
			return LegionSystem.MSG_CS2G_LEGION_LOG_RECORD(ETModel.SingleComponent<ETModel.LegionComponent>.Instance, args);
		}
	}
}
