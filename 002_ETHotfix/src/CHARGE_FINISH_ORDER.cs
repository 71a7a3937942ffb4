/*
 * Handles charge message 1404 by passing the player's Role, the request data and the shared
 * ChargeComponent to ChargeComponentSystem.CHARGE_FINISH_ORDER.
 */
using System.Security.Cryptography;
using ETModel;




namespace ETHotfix
{
	/// <summary>
	/// 确认订单领取
	/// </summary>
	public class CHARGE_FINISH_ORDER : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 1404;
		}

		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return ChargeComponentSystem.CHARGE_FINISH_ORDER(SingleComponent<ChargeComponent>.Instance, player.Role, args);
		}
	}
}
