/*
 * Covers dice-map traffic on IDs 16001 to 16005. One command builds its reply itself from a loaded
 * player, while the others forward to ZoneDiceMapMatchComponentSystem with the
 * ZoneDiceMapMatchComponent singleton. Commands return a DData reply; the AInnerMessage classes
 * return a bare ETTask.
 */
using ETModel;

namespace ETHotfix {
	public class CMD_CS2G_ZONE_DICEMAP_MATCH_DATA : AInnerCommand {
		public override ushort MsgID => 16001;
		public override async ETTask<DData> Handle(DData args) {
			var roleGuid = args.QueryString("guid");
			// The "guid" query string is converted with UID() and the player is awaited from
			// GetOrLoad, so the export only runs once loading has finished.
			var player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(roleGuid.UID());
			return player.DiceMapInfo.ExportMatchData();
		}
	}

	public class MSG_G2CS_ZONE_DICEMAP_UPDATE_PLAYER : AInnerMessage {
		public override ushort MsgID => 16002;
		/// <summary>
		/// Being a message, Process hands back no DData, unlike the get and select commands around
		/// it.
		/// </summary>
		protected override ETTask Process(DData args) {
			return ZoneDiceMapMatchComponentSystem.MSG_G2CS_ZONE_DICEMAP_UPDATE_PLAYER(SingleComponent<ZoneDiceMapMatchComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONE_DICEMAP_GET_MATCH : AInnerCommand {
		public override ushort MsgID => 16003;
		public override ETTask<DData> Handle(DData args) {
			return ZoneDiceMapMatchComponentSystem.CMD_G2CS_ZONE_DICEMAP_GET_MATCH(SingleComponent<ZoneDiceMapMatchComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONE_DICEMAP_SELECT_MATCH : AInnerCommand {
		public override ushort MsgID => 16004;
		public override ETTask<DData> Handle(DData args) {
			return ZoneDiceMapMatchComponentSystem.CMD_G2CS_ZONE_DICEMAP_SELECT_MATCH(SingleComponent<ZoneDiceMapMatchComponent>.Instance, args);
		}
	}
	public class MSG_G2CS_ZONE_DICEMAP_FINISH_MATCH : AInnerMessage {
		public override ushort MsgID => 16005;
		protected override ETTask Process(DData args) {
			return ZoneDiceMapMatchComponentSystem.MSG_G2CS_ZONE_DICEMAP_FINISH_MATCH(SingleComponent<ZoneDiceMapMatchComponent>.Instance, args);
		}
	}
}
