/*
 * Routes order building and voucher payment to the ChargeComponent singleton, passing the player's
 * Role and the raw args.
 */
using ETModel;

namespace ETHotfix {
	public class CMD_CHARGE_BUILD_ORDER : RoleCommand {
		public override ushort GetMsgID() {
			return 1401;
		}

		/// <summary>
		/// The component's task is returned without awaiting, so its result passes through
		/// unchanged.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Player player, DData args) {
			return SingleComponent<ChargeComponent>.Instance.CMD_CHARGE_BUILD_ORDER(player.Role, args);
		}
	}
	
	public class CMD_CHARGE_BY_VOUCHER : RoleCommand {
		public override ushort GetMsgID() {
			return 1402;
		}

		public override ETTask<DData> ProcessCommand(Player player, DData args) {
			return SingleComponent<ChargeComponent>.Instance.CMD_CHARGE_BY_VOUCHER(player.Role, args);
		}
	}
}
