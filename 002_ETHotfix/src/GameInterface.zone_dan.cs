/*
 * Inner handlers for the zone dan: three commands that return a DData reply, and one message,
 * REMOVE_BATTLE, that returns none. All of them forward their args to the same-named static
 * ZoneDanComponentSystem method along with SingleComponent<ZoneDanComponent>.Instance.
 */
using ETModel;

namespace ETHotfix {
	/// <summary>
	/// The zone dan's commands from the dists (CupMatchSystem.ZoneDan) go to the single ZoneDanComponent.
	/// </summary>
	public class CMD_G2CS_ZONEDAN_JOIN : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONEDAN_JOIN;

		public override ETTask<DData> Handle(DData args) {
			return ZoneDanComponentSystem.CMD_G2CS_ZONEDAN_JOIN(SingleComponent<ZoneDanComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONEDAN_MATE : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONEDAN_MATE;

		public override ETTask<DData> Handle(DData args) {
			return ZoneDanComponentSystem.CMD_G2CS_ZONEDAN_MATE(SingleComponent<ZoneDanComponent>.Instance, args);
		}
	}

	public class MSG_G2CS_ZONEDAN_REMOVE_BATTLE : AInnerMessage {
		public override ushort MsgID => IMSGID.MSG_G2CS_ZONEDAN_REMOVE_BATTLE;

		/// <summary>
		/// Removing a battle is fire-and-forget from the sender's side, while BATTLE_OVER below is
		/// a command and so answers.
		/// </summary>
		protected override ETTask Process(DData args) {
			return ZoneDanComponentSystem.MSG_G2CS_ZONEDAN_REMOVE_BATTLE(SingleComponent<ZoneDanComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_ZONEDAN_BATTLE_OVER : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_ZONEDAN_BATTLE_OVER;

		public override ETTask<DData> Handle(DData args) {
			return ZoneDanComponentSystem.CMD_G2CS_ZONEDAN_BATTLE_OVER(SingleComponent<ZoneDanComponent>.Instance, args);
		}
	}
}
