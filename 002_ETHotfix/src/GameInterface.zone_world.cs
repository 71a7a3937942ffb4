using ETModel;

namespace ETHotfix {
	/// <summary>
	/// A game server asks the zone for its world (ZoneWorldSystem answers with MSG_CS2G_WORLD_LOAD_DATA).
	/// </summary>
	public class MSG_G2CS_WORLD_LOAD_DATA : AInnerMessage {
		public override ushort MsgID => IMSGID.MSG_G2CS_WORLD_LOAD_DATA;

		protected override ETTask Process(DData args) {
			return ZoneWorldSystem.MSG_G2CS_WORLD_LOAD_DATA(SingleComponent<ZoneWorldComponent>.Instance, args);
		}
	}

	/// <summary>
	/// The zone's world as its cross server sends it (its profile, "p2"), whole or its changes: the
	/// game server keeps it as its world's Zone profile. The zone's Misc ("p6") is the zone's own.
	/// </summary>
	public class MSG_CS2G_WORLD_LOAD_DATA : AInnerMessage {
		public override ushort MsgID => IMSGID.MSG_CS2G_WORLD_LOAD_DATA;

		protected override async ETTask Process(DData args) {
			GameWorld.I.Zone.Refresh(args.QueryData("p2") ?? new DData(), false);
			await ETTask.CompletedTask;
		}
	}

	public class MSG_CS2G_WORLD_SYNC_DATA : AInnerMessage {
		public override ushort MsgID => IMSGID.MSG_CS2G_WORLD_SYNC_DATA;

		protected override async ETTask Process(DData args) {
			DData profile = args.QueryData("p2");
			if (profile != null) {
				GameWorld.I.Zone.Refresh(profile, true);
			}
			await ETTask.CompletedTask;
		}
	}
}
