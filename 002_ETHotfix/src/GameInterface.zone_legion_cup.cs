/*
 * Legion-cup traffic on IDs 13701 to 13716 splits by class prefix. G2CS classes call
 * ZoneLegionCupComponentSystem on the ZoneLegionCupComponent singleton, and CS2G classes call
 * LegionCupMatchSystem on the LegionCupMatchComponent singleton. Sync-remote appears twice, as
 * messages 13701 and 13702, each landing in a different system. The vote at 13706 is an
 * AInnerZoneRoleCommand, so its Process receives a Role and a string me alongside args and passes
 * all three on.
 */
using ETModel;

namespace ETHotfix {
	public class MSG_G2CS_ZONELEGIONCUP_SYNC_REMOTE : AInnerMessage {
		public override ushort MsgID => 13701;

		protected override ETTask Process(DData args) {
			return ZoneLegionCupComponentSystem.MSG_G2CS_ZONELEGIONCUP_SYNC_REMOTE(SingleComponent<ZoneLegionCupComponent>.Instance, args);
		}
	}

	/// <summary>
	/// The mirror of 13701: same sync name, but it goes to LegionCupMatchSystem instead of the zone
	/// cup system.
	/// </summary>
	public class MSG_CS2G_ZONELEGIONCUP_SYNC_REMOTE : AInnerMessage {
		public override ushort MsgID => 13702;

		protected override ETTask Process(DData args) {
			return LegionCupMatchSystem.MSG_CS2G_ZONELEGIONCUP_SYNC_REMOTE(SingleComponent<LegionCupMatchComponent>.Instance, args);
		}
	}

	/// <summary>
	/// Reset is a message, so it returns a bare task and no DData to the sender.
	/// </summary>
	public class MSG_CS2G_ZONELEGIONCUP_RESET : AInnerMessage {
		public override ushort MsgID => 13711;

		protected override ETTask Process(DData args) {
			return LegionCupMatchSystem.MSG_CS2G_ZONELEGIONCUP_RESET(SingleComponent<LegionCupMatchComponent>.Instance, args);
		}
	}

	/// <summary>
	/// The vote, vote-list, vote-match and load commands from here to 13708 are plain pass-throughs
	/// to the zone cup system.
	/// </summary>
	public class CMD_G2CS_ZONELEGIONCUP_VOTE : AInnerCommand {
		public override ushort MsgID => 13703;

		public override ETTask<DData> Handle(DData args) {
			return ZoneLegionCupComponentSystem.CMD_G2CS_ZONELEGIONCUP_VOTE(SingleComponent<ZoneLegionCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONELEGIONCUP_VOTE_LIST : AInnerCommand {
		public override ushort MsgID => 13704;

		public override ETTask<DData> Handle(DData args) {
			return ZoneLegionCupComponentSystem.CMD_G2CS_ZONELEGIONCUP_VOTE_LIST(SingleComponent<ZoneLegionCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONELEGIONCUP_VOTE_MATCH : AInnerCommand {
		public override ushort MsgID => 13705;

		public override ETTask<DData> Handle(DData args) {
			return ZoneLegionCupComponentSystem.CMD_G2CS_ZONELEGIONCUP_VOTE_MATCH(SingleComponent<ZoneLegionCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONELEGIONCUP_LOAD_GROUPS : AInnerCommand {
		public override ushort MsgID => 13707;

		public override ETTask<DData> Handle(DData args) {
			return ZoneLegionCupComponentSystem.CMD_G2CS_ZONELEGIONCUP_LOAD_GROUPS(SingleComponent<ZoneLegionCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONELEGIONCUP_LOAD_MATCH : AInnerCommand {
		public override ushort MsgID => 13708;

		public override ETTask<DData> Handle(DData args) {
			return ZoneLegionCupComponentSystem.CMD_G2CS_ZONELEGIONCUP_LOAD_MATCH(SingleComponent<ZoneLegionCupComponent>.Instance, args);
		}
	}

	public class CMD_CS2G_ZONELEGIONCUP_VOTE : AInnerZoneRoleCommand {
		public override ushort MsgID => 13706;

		/// <summary>
		/// Role and me are parameters of this override rather than values read from args here; all
		/// three are handed to the system method in that order.
		/// </summary>
		protected override ETTask<DData> Process(Role role, string me, DData args) {
			return LegionCupMatchSystem.CMD_CS2G_ZONELEGIONCUP_VOTE(SingleComponent<LegionCupMatchComponent>.Instance, role, me, args);
		}
	}
	
	public class CMD_G2CS_ZONELEGIONCUP_LAST_CHAMPION : AInnerCommand {
		public override ushort MsgID => 13712;
		
		public override ETTask<DData> Handle(DData args) {
			return ZoneLegionCupComponentSystem.CMD_G2CS_ZONELEGIONCUP_LAST_CHAMPION(SingleComponent<ZoneLegionCupComponent>.Instance, args);
		}
	}
	
	/// <summary>
	/// Declared as a plain AInnerCommand, so unlike the vote above, it receives only args.
	/// </summary>
	public class CMD_CS2G_ZONELEGIONCUP_GET_TEAM_LIST: AInnerCommand {
		public override ushort MsgID => 13713;
		public override ETTask<DData> Handle(DData args) {
			return LegionCupMatchSystem.CMD_CS2G_ZONELEGIONCUP_GET_TEAM_LIST(SingleComponent<LegionCupMatchComponent>.Instance, args);
		}
	}
	
	public class CMD_CS2G_ZONELEGIONCUP_SEASON_BALANCE : AInnerCommand {
		public override ushort MsgID => 13714;
		
		public override ETTask<DData> Handle(DData args) {
			// Calls CMD_CS2G_ZONE_LEGIONWAR_SEASON_BALANCE on the cup match component, so the
			// class name and the called method name differ.
			return LegionCupMatchSystem.CMD_CS2G_ZONE_LEGIONWAR_SEASON_BALANCE(SingleComponent<LegionCupMatchComponent>.Instance, args);
		}
	}
	
	public class CMD_G2CS_ZONELEGIONCUP_GET_TEAM : AInnerCommand {
		public override ushort MsgID => 13716;
		
		public override ETTask<DData> Handle(DData args) {
			// Goes to the zone cup system with the raw args, like the other G2CS commands in this
			// file.
			return ZoneLegionCupComponentSystem.CMD_G2CS_ZONELEGIONCUP_GET_TEAM(SingleComponent<ZoneLegionCupComponent>.Instance, args);
		}
	}
}
