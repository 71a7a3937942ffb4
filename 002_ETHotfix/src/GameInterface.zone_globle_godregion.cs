/*
 * Covers god-region traffic, mostly on IDs 9231 to 9252. Most classes are thin pass-throughs to
 * ZoneGodRegionComponentSystem on the ZoneGodRegionComponent singleton. Commands return that
 * system's reply DData, and messages return a bare task. The court commands reach the HOST_DATA
 * and HOST_ALL_DATA handlers, so follow the called method, not the class name. Two messages,
 * REFRESH_HOST and REQUEST, do not touch the region component and instead push to a single player
 * through PlayerComponent.Send.
 */
using ETModel;

namespace ETHotfix {
	public class CMD_G2CS_GODREGION_GET_TOP3 : AInnerCommand {
		public override ushort MsgID => 9231;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_GET_TOP3(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_GODREGION_GET_ALL : AInnerCommand {
		public override ushort MsgID => 9232;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_GET_ALL(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_GODREGION_CHECK_BATTLE : AInnerCommand {
		public override ushort MsgID => 9233;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_CHECK_BATTLE(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}

	/// <summary>
	/// Declared as a message, so Process returns a bare ETTask and no DData comes back from
	/// removal, unlike the check and battle-over commands next to it.
	/// </summary>
	public class MSG_G2CS_GODREGION_REMOVE_BATTLE : AInnerMessage {
		public override ushort MsgID => 9234;
		protected override ETTask Process(DData args) {
			return ZoneGodRegionComponentSystem.MSG_G2CS_GODREGION_REMOVE_BATTLE(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_GODREGION_BATTLE_OVER : AInnerCommand {
		public override ushort MsgID => 9235;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_BATTLE_OVER(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}
	
	/// <summary>
	/// Routes to CMD_G2CS_GODREGION_HOST_DATA, so changes to that system method change this
	/// command's reply.
	/// </summary>
	public class CMD_CS2G_GODREGION_COURT_DATA : AInnerCommand {
		public override ushort MsgID => 9237;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_HOST_DATA(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}
	
	/// <summary>
	/// Routes to CMD_G2CS_GODREGION_HOST_ALL_DATA on the same singleton.
	/// </summary>
	public class CMD_CS2G_GODREGION_COURT_ME : AInnerCommand {
		public override ushort MsgID => 9238;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_HOST_ALL_DATA(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}
	/// <summary>
	/// Its ID is 9329, outside the 9231 to 9252 span used by the other god-region handlers, so a
	/// search within that span will not find it.
	/// </summary>
	public class CMD_CS2G_GODREGION_TO_GUARD : AInnerCommand {
		public override ushort MsgID => 9329;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_TO_GUARD(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}

	/// <summary>
	/// Starts the request workflow: request 9241, agree 9242, refuse 9243, agree-or-refuse-all 9244
	/// and cancel 9248. Host request 9240 and its setting 9245 are declared between them.
	/// </summary>
	public class CMD_G2CS_GODREGION_REQUEST_GRAYER : AInnerCommand {
		public override ushort MsgID => 9241;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_REQUEST_GRAYER(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}
	
	public class CMD_G2CS_GODREGION_HOST_REQUEST : AInnerCommand {
		public override ushort MsgID => 9240;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_HOST_REQUEST(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}
	
	public class CMD_G2CS_GODREGION_HOST_REQUEST_SETING : AInnerCommand {
		public override ushort MsgID => 9245;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_HOST_REQUEST_SETING(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}
	
	public class CMD_G2CS_GODREGION_REQUEST_GRAYER_ARGEE : AInnerCommand {
		public override ushort MsgID => 9242;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_REQUEST_GRAYER_ARGEE(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}
	
	public class CMD_G2CS_GODREGION_REQUEST_GRAYER_REFUES : AInnerCommand {
		public override ushort MsgID => 9243;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_REQUEST_GRAYER_REFUES(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}
	
	public class CMD_G2CS_GODREGION_REQUEST_GRAYER_ARGEE_REFUES_ALL : AInnerCommand {
		public override ushort MsgID => 9244;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_REQUEST_GRAYER_ARGEE_REFUES_ALL(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}

	/// <summary>
	/// The blessing, show-data and host-reward commands that follow forward the same way, each to
	/// the system method of the matching name.
	/// </summary>
	public class CMD_G2CS_GODREGION_OVER_BLESSING : AInnerCommand {
		public override ushort MsgID => 9246;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_OVER_BLESSING(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_GODREGION_GET_SHOW_DATA : AInnerCommand {
		public override ushort MsgID => 9247;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_GET_SHOW_DATA(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}
	
	public class CMD_G2CS_GODREGION_REQUEST_GRAYER_CANCEL : AInnerCommand {
		public override ushort MsgID => 9248;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_REQUEST_GRAYER_CANCEL(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}
	
	public class CMD_G2CS_GODREGION_SHOW_HOST_REWARD : AInnerCommand {
		public override ushort MsgID => 9249;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_SHOW_HOST_REWARD(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}
	
	public class CMD_G2CS_GODREGION_GET_HOST_REWARD : AInnerCommand {
		public override ushort MsgID => 9250;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_GET_HOST_REWARD(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}
	
	public class MSG_CS2G_GODREGION_REFRESH_HOST : AInnerMessage {
		public override ushort MsgID => 9251;
		
		protected override async ETTask Process(DData args) {
			// Sends to the player whose id is the "id" long in args, using opcode 510 with
			// DData.Empty, so nothing from args beyond that id is passed on.
			SingleComponent<PlayerComponent>.Instance.Send(args.QueryLong("id"),(ushort)510,DData.Empty);
			// Nothing else is awaited; awaiting ETTask.CompletedTask lets the method be async
			// while it finishes as soon as Send returns.
			await ETTask.CompletedTask;
		}
	}
	
	public class MSG_CS2G_GODREGION_REQUEST : AInnerMessage {
		public override ushort MsgID => 9252;
		
		protected override async ETTask Process(DData args) {
			// Unlike 9251, the whole args object, id included, is forwarded as the payload under
			// opcode 511.
			SingleComponent<PlayerComponent>.Instance.Send(args.QueryLong("id"),(ushort)511,args);
			await ETTask.CompletedTask;
		}
	}
	
	public class CMD_G2CS_GODREGION_SYNC_DATA : AInnerCommand {
		/// <summary>
		/// Declared last, although its ID 9236 falls between the battle-over command at 9235 and
		/// the court data command at 9237.
		/// </summary>
		public override ushort MsgID => 9236;
		public override ETTask<DData> Handle(DData args) {
			return ZoneGodRegionComponentSystem.CMD_G2CS_GODREGION_SYNC_DATA(SingleComponent<ZoneGodRegionComponent>.Instance, args);
		}
	}
}
