/*
 * Covers legion-war traffic on IDs 7301 to 7308, all sent to LegionWarComponentSystem on the
 * LegionWarComponent singleton. IDs 7301 to 7305 are commands whose ETTask<DData> is the system's
 * result, returned without awaiting. IDs 7306 to 7308 are messages whose Process returns only a
 * task, so they hand back no DData.
 */
using ETModel;

namespace ETHotfix {
	public class CMD_CS2G_ZONE_LEGIONWAR_MATCH : AInnerCommand {
		public override ushort MsgID => 7301;

		public override ETTask<DData> Handle(DData args) {
			return LegionWarComponentSystem.CMD_CS2G_ZONE_LEGIONWAR_MATCH(SingleComponent<LegionWarComponent>.Instance, args);
		}
	}

	/// <summary>
	/// Team matching at 7302 has its own system method, separate from the plain match at 7301.
	/// </summary>
	public class CMD_CS2G_ZONE_LEGIONWAR_MATCH_TEAM : AInnerCommand {
		public override ushort MsgID => 7302;

		public override ETTask<DData> Handle(DData args) {
			return LegionWarComponentSystem.CMD_CS2G_ZONE_LEGIONWAR_MATCH_TEAM(SingleComponent<LegionWarComponent>.Instance, args);
		}
	}

	public class CMD_CS2G_ZONE_LEGIONWAR_BALANCE : AInnerCommand {
		public override ushort MsgID => 7303;

		public override ETTask<DData> Handle(DData args) {
			return LegionWarComponentSystem.CMD_CS2G_ZONE_LEGIONWAR_BALANCE(SingleComponent<LegionWarComponent>.Instance, args);
		}
	}

	/// <summary>
	/// Week balance 7304 and battle balance 7305 are separate entries from the plain balance at
	/// 7303, each calling its own system method.
	/// </summary>
	public class CMD_CS2G_ZONE_LEGIONWAR_WEEK_BALANCE : AInnerCommand {
		public override ushort MsgID => 7304;

		public override ETTask<DData> Handle(DData args) {
			return LegionWarComponentSystem.CMD_CS2G_ZONE_LEGIONWAR_WEEK_BALANCE(SingleComponent<LegionWarComponent>.Instance, args);
		}
	}

	public class CMD_CS2G_ZONE_LEGIONWAR_BATTLE_BALANCE : AInnerCommand {
		public override ushort MsgID => 7305;

		public override ETTask<DData> Handle(DData args) {
			return LegionWarComponentSystem.CMD_CS2G_ZONE_LEGIONWAR_BATTLE_BALANCE(SingleComponent<LegionWarComponent>.Instance, args);
		}
	}

	/// <summary>
	/// From here on the handlers are messages: defend, team score and reset return a bare ETTask.
	/// </summary>
	public class MSG_CS2G_ZONE_LEGIONWAR_BATTLE_DEFEND : AInnerMessage {
		public override ushort MsgID => 7306;

		protected override ETTask Process(DData args) {
			return LegionWarComponentSystem.MSG_CS2G_ZONE_LEGIONWAR_BATTLE_DEFEND(SingleComponent<LegionWarComponent>.Instance, args);
		}
	}

	public class MSG_CS2G_ZONE_LEGIONWAR_TEAM_SCORE : AInnerMessage {
		public override ushort MsgID => 7307;

		protected override ETTask Process(DData args) {
			return LegionWarComponentSystem.MSG_CS2G_ZONE_LEGIONWAR_TEAM_SCORE(SingleComponent<LegionWarComponent>.Instance, args);
		}
	}

	public class MSG_CS2G_ZONE_LEGIONWAR_RESET : AInnerMessage {
		public override ushort MsgID => 7308;

		protected override ETTask Process(DData args) {
			return LegionWarComponentSystem.MSG_CS2G_ZONE_LEGIONWAR_RESET(SingleComponent<LegionWarComponent>.Instance, args);
		}
	}
}
