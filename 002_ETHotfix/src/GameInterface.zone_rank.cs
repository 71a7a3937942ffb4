/*
 * Binds rank IMSGID constants to handlers. Eighteen G2CS commands forward to
 * ZoneRankComponentSystem with the ZoneRankComponent singleton, and five CS2G commands forward to
 * RankComponentSystem with the RankComponent singleton. Every class is an AInnerCommand, so each
 * returns the system method's ETTask<DData> as it is. None keeps state, and the singleton is
 * looked up on every call. Each class's constant and target method carry the same name.
 */
using ETModel;

namespace ETHotfix {
	/// <summary>
	/// The zone boards' commands from the dists (AZoneRankHandler, RankComponentSystem) go to the single
	/// ZoneRankComponent; the zone's inserts and balances of the dists' boards to their RankComponent.
	/// </summary>
	public class CMD_G2CS_RANK_INSERT : AInnerCommand {
		/// <summary>
		/// The Handles below differ only in the constant and the method they name, and args pass
		/// through unread.
		/// </summary>
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_INSERT;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_INSERT(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	/// <summary>
	/// INSERT_BATCH and INSERT_BATCH2 are two separate constants bound to two separate system
	/// methods. Nothing here relates their payloads, so each must stay routed to its own method.
	/// </summary>
	public class CMD_G2CS_RANK_INSERT_BATCH : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_INSERT_BATCH;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_INSERT_BATCH(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_RANK_INSERT_BATCH2 : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_INSERT_BATCH2;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_INSERT_BATCH2(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	/// <summary>
	/// INCREMENT has its own constant rather than sharing INSERT's, so which operation runs is
	/// settled by the sender's choice of command.
	/// </summary>
	public class CMD_G2CS_RANK_INCREMENT : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_INCREMENT;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_INCREMENT(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	/// <summary>
	/// DELETE, DROP, COUNT and TRUNCATE each get their own constant and method. Their DData is
	/// whatever the sender built, unchecked at this layer.
	/// </summary>
	public class CMD_G2CS_RANK_DELETE : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_DELETE;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_DELETE(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_RANK_DROP : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_DROP;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_DROP(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_RANK_COUNT : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_COUNT;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_COUNT(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_RANK_TRUNCATE : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_TRUNCATE;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_TRUNCATE(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	/// <summary>
	/// INSERT_RAW and GET_RAW pair up on the zone side. GET_RAW also has a CS2G twin near the end,
	/// bound to RankComponentSystem.
	/// </summary>
	public class CMD_G2CS_RANK_INSERT_RAW : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_INSERT_RAW;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_INSERT_RAW(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_RANK_GET_RAW : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_GET_RAW;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_GET_RAW(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	/// <summary>
	/// The eight query commands from QUERY through QUERY_TOP1_BATCH all go to
	/// ZoneRankComponentSystem methods of the same names.
	/// </summary>
	public class CMD_G2CS_RANK_QUERY : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_QUERY;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_QUERY(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_RANK_QUERY_INDEX : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_QUERY_INDEX;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_QUERY_INDEX(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_RANK_QUERY_RANGE : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_QUERY_RANGE;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_QUERY_RANGE(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_RANK_QUERY_RANGE_BY_SCORE : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_QUERY_RANGE_BY_SCORE;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_QUERY_RANGE_BY_SCORE(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_RANK_QUERY_AROUND : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_QUERY_AROUND;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_QUERY_AROUND(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_RANK_QUERY_TOP : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_QUERY_TOP;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_QUERY_TOP(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_RANK_QUERY_BOARD : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_QUERY_BOARD;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_QUERY_BOARD(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_RANK_QUERY_TOP1_BATCH : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_RANK_QUERY_TOP1_BATCH;

		public override ETTask<DData> Handle(DData args) {
			return ZoneRankComponentSystem.CMD_G2CS_RANK_QUERY_TOP1_BATCH(SingleComponent<ZoneRankComponent>.Instance, args);
		}
	}

	/// <summary>
	/// From here the commands run the other way and reach the RankComponent singleton through
	/// RankComponentSystem.
	/// </summary>
	public class CMD_CS2G_RANK_INSERT : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_CS2G_RANK_INSERT;

		public override ETTask<DData> Handle(DData args) {
			return RankComponentSystem.CMD_CS2G_RANK_INSERT(SingleComponent<RankComponent>.Instance, args);
		}
	}

	/// <summary>
	/// Mind the word order: this constant is CMD_CS2G_RANK_BATCH_INSERT, while the zone-side one is
	/// CMD_G2CS_RANK_INSERT_BATCH, so a search for one spelling misses the other.
	/// </summary>
	public class CMD_CS2G_RANK_BATCH_INSERT : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_CS2G_RANK_BATCH_INSERT;

		public override ETTask<DData> Handle(DData args) {
			return RankComponentSystem.CMD_CS2G_RANK_BATCH_INSERT(SingleComponent<RankComponent>.Instance, args);
		}
	}

	/// <summary>
	/// BALANCE and BALANCE_DIST are distinct constants with distinct RankComponentSystem methods.
	/// </summary>
	public class CMD_CS2G_RANK_BALANCE : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_CS2G_RANK_BALANCE;

		public override ETTask<DData> Handle(DData args) {
			return RankComponentSystem.CMD_CS2G_RANK_BALANCE(SingleComponent<RankComponent>.Instance, args);
		}
	}

	public class CMD_CS2G_RANK_BALANCE_DIST : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_CS2G_RANK_BALANCE_DIST;

		public override ETTask<DData> Handle(DData args) {
			return RankComponentSystem.CMD_CS2G_RANK_BALANCE_DIST(SingleComponent<RankComponent>.Instance, args);
		}
	}

	/// <summary>
	/// This is the CS2G twin of CMD_G2CS_RANK_GET_RAW, handled by RankComponent rather than
	/// ZoneRankComponent.
	/// </summary>
	public class CMD_CS2G_RANK_GET_RAW : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_CS2G_RANK_GET_RAW;

		public override ETTask<DData> Handle(DData args) {
			return RankComponentSystem.CMD_CS2G_RANK_GET_RAW(SingleComponent<RankComponent>.Instance, args);
		}
	}
}
