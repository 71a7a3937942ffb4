/*
 * Binds each destiny arena cup IMSGID constant to a handler class that forwards its DData, with a
 * component singleton, to a static method of the same name. Nine G2CS classes go to
 * ZoneDestinyArenaCupComponentSystem: one message and eight commands. Three CS2G classes go to
 * DestinyArenaCupMatchSystem. Commands yield the system method's DData, while messages yield only
 * an ETTask. Nothing is stored here, and the singleton is fetched afresh on every call.
 */
using ETModel;

namespace ETHotfix {
	/// <summary>
	/// The destiny arena cup's commands from the dists (DestinyCupSystem) go to the single
	/// ZoneDestinyArenaCupComponent; the zone's syncs, resets and vote asks to the dists' DestinyArenaCupMatchComponent.
	/// </summary>
	public class MSG_G2CS_ZONEDESTINYARENACUP_SYNC_REMOTE : AInnerMessage {
		public override ushort MsgID => IMSGID.MSG_G2CS_ZONEDESTINYARENACUP_SYNC_REMOTE;

		/// <summary>
		/// The system method's task is returned without awaiting it, so no extra async state
		/// machine is built here.
		/// </summary>
		protected override ETTask Process(DData args) {
			return ZoneDestinyArenaCupComponentSystem.MSG_G2CS_ZONEDESTINYARENACUP_SYNC_REMOTE(SingleComponent<ZoneDestinyArenaCupComponent>.Instance, args);
		}
	}

	/// <summary>
	/// The eight commands from here to the RANK command share this shape: one IMSGID constant, a
	/// ZoneDestinyArenaCupComponentSystem method with the same name, and the zone singleton as the
	/// first argument.
	/// </summary>
	public class CMD_G2CS_ZONE_DESTINYARENA_CUP_VOTE : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONE_DESTINYARENA_CUP_VOTE;

		/// <summary>
		/// Whatever DData the system method produces is what the command yields, and args go
		/// through untouched.
		/// </summary>
		public override ETTask<DData> Handle(DData args) {
			return ZoneDestinyArenaCupComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_CUP_VOTE(SingleComponent<ZoneDestinyArenaCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONE_DESTINYARENA_CUP_VOTE_LIST : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONE_DESTINYARENA_CUP_VOTE_LIST;

		public override ETTask<DData> Handle(DData args) {
			return ZoneDestinyArenaCupComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_CUP_VOTE_LIST(SingleComponent<ZoneDestinyArenaCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONE_DESTINYARENA_CUP_VOTE_MATCH : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONE_DESTINYARENA_CUP_VOTE_MATCH;

		public override ETTask<DData> Handle(DData args) {
			return ZoneDestinyArenaCupComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_CUP_VOTE_MATCH(SingleComponent<ZoneDestinyArenaCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONE_DESTINYARENA_CUP_LOAD_GROUPS : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONE_DESTINYARENA_CUP_LOAD_GROUPS;

		public override ETTask<DData> Handle(DData args) {
			return ZoneDestinyArenaCupComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_CUP_LOAD_GROUPS(SingleComponent<ZoneDestinyArenaCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONE_DESTINYARENA_CUP_LOAD_MATCH : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONE_DESTINYARENA_CUP_LOAD_MATCH;

		public override ETTask<DData> Handle(DData args) {
			return ZoneDestinyArenaCupComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_CUP_LOAD_MATCH(SingleComponent<ZoneDestinyArenaCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONE_DESTINYARENA_CUP_MY_MATCH : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONE_DESTINYARENA_CUP_MY_MATCH;

		public override ETTask<DData> Handle(DData args) {
			return ZoneDestinyArenaCupComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_CUP_MY_MATCH(SingleComponent<ZoneDestinyArenaCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONE_DESTINYARENA_CUP_UPDATE_TEAM : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONE_DESTINYARENA_CUP_UPDATE_TEAM;

		public override ETTask<DData> Handle(DData args) {
			return ZoneDestinyArenaCupComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_CUP_UPDATE_TEAM(SingleComponent<ZoneDestinyArenaCupComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONE_DESTINYARENA_CUP_RANK : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONE_DESTINYARENA_CUP_RANK;

		public override ETTask<DData> Handle(DData args) {
			return ZoneDestinyArenaCupComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_CUP_RANK(SingleComponent<ZoneDestinyArenaCupComponent>.Instance, args);
		}
	}

	/// <summary>
	/// From here the names start with CS2G and the target is DestinyArenaCupMatchSystem. This
	/// SYNC_REMOTE mirrors the G2CS one above under its own constant, and each has its own handler.
	/// </summary>
	public class MSG_CS2G_ZONEDESTINYARENACUP_SYNC_REMOTE : AInnerMessage {
		public override ushort MsgID => IMSGID.MSG_CS2G_ZONEDESTINYARENACUP_SYNC_REMOTE;

		protected override ETTask Process(DData args) {
			return DestinyArenaCupMatchSystem.MSG_CS2G_ZONEDESTINYARENACUP_SYNC_REMOTE(SingleComponent<DestinyArenaCupMatchComponent>.Instance, args);
		}
	}

	/// <summary>
	/// RESET is a message, so its handler returns no data to the sender.
	/// </summary>
	public class MSG_CS2G_ZONEDESTINYARENACUP_RESET : AInnerMessage {
		public override ushort MsgID => IMSGID.MSG_CS2G_ZONEDESTINYARENACUP_RESET;

		protected override ETTask Process(DData args) {
			return DestinyArenaCupMatchSystem.MSG_CS2G_ZONEDESTINYARENACUP_RESET(SingleComponent<DestinyArenaCupMatchComponent>.Instance, args);
		}
	}

	/// <summary>
	/// This class alone derives from AInnerZoneRoleCommand. Its Process gets a Role and a string me
	/// besides args, and passes them on in that order after the component.
	/// </summary>
	public class CMD_CS2G_ZONEDESTINYARENACUP_VOTE : AInnerZoneRoleCommand {
		public override ushort MsgID => IMSGID.CMD_CS2G_ZONEDESTINYARENACUP_VOTE;

		/// <summary>
		/// Process is protected rather than a public Handle, so it is reached only through the base
		/// class.
		/// </summary>
		protected override ETTask<DData> Process(Role role, string me, DData args) {
			return DestinyArenaCupMatchSystem.CMD_CS2G_ZONEDESTINYARENACUP_VOTE(SingleComponent<DestinyArenaCupMatchComponent>.Instance, role, me, args);
		}
	}
}
