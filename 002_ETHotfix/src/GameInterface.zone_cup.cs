/*
 * Eight inner commands for the zone cup are each routed by their IMSGID number. Each forwards args
 * untouched to the same-named ZoneCupComponentSystem function on the single ZoneCupComponent and
 * returns its ETTask<DData> as the reply. None keeps state or checks args itself, so validation
 * and the shape of any reply come from ZoneCupComponentSystem.
 */
using ETModel;

namespace ETHotfix {
	/// <summary>
	/// The zone cup's commands from the dists (CupMatchSystem.ZoneCup) go to the single ZoneCupComponent.
	/// </summary>
	public class CMD_G2CS_ZONECUP_VOTE : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONECUP_VOTE;

		public override ETTask<DData> Handle(DData args) {
			// The component is looked up on each call, so the handler always uses the current
			// SingleComponent instance.
			return ZoneCupComponentSystem.CMD_G2CS_ZONECUP_VOTE(SingleComponent<ZoneCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONECUP_VOTE_LIST : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONECUP_VOTE_LIST;

		public override ETTask<DData> Handle(DData args) {
			return ZoneCupComponentSystem.CMD_G2CS_ZONECUP_VOTE_LIST(SingleComponent<ZoneCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONECUP_VOTE_MATCH : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONECUP_VOTE_MATCH;

		public override ETTask<DData> Handle(DData args) {
			// Each class pairs one MsgID with one ZoneCupComponentSystem function; following this
			// pattern, a new command takes an IMSGID number, a class like these and a matching
			// function.
			return ZoneCupComponentSystem.CMD_G2CS_ZONECUP_VOTE_MATCH(SingleComponent<ZoneCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONECUP_LOAD_GROUPS : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONECUP_LOAD_GROUPS;

		public override ETTask<DData> Handle(DData args) {
			return ZoneCupComponentSystem.CMD_G2CS_ZONECUP_LOAD_GROUPS(SingleComponent<ZoneCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONECUP_LOAD_MATCH : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONECUP_LOAD_MATCH;

		public override ETTask<DData> Handle(DData args) {
			return ZoneCupComponentSystem.CMD_G2CS_ZONECUP_LOAD_MATCH(SingleComponent<ZoneCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONECUP_MY_MATCH : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONECUP_MY_MATCH;

		public override ETTask<DData> Handle(DData args) {
			return ZoneCupComponentSystem.CMD_G2CS_ZONECUP_MY_MATCH(SingleComponent<ZoneCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONECUP_UPDATE_TEAM : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONECUP_UPDATE_TEAM;

		public override ETTask<DData> Handle(DData args) {
			return ZoneCupComponentSystem.CMD_G2CS_ZONECUP_UPDATE_TEAM(SingleComponent<ZoneCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONECUP_DAN_RANK : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONECUP_DAN_RANK;

		public override ETTask<DData> Handle(DData args) {
			// Like the rest, this returns the component's task without awaiting it, so Handle adds
			// no step before or after the component's work.
			return ZoneCupComponentSystem.CMD_G2CS_ZONECUP_DAN_RANK(SingleComponent<ZoneCupComponent>.Instance, args);
		}
	}
}
