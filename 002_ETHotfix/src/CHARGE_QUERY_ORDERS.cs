/*
 * Routes charge message 1403 to ChargeComponentSystem.CHARGE_QUERY_ORDERS, passing the player's
 * Role, the request data and the single ChargeComponent instance.
 */
using System.Security.Cryptography;
using ETModel;




namespace ETHotfix
{
	/// <summary>
	/// 正常查询订单
	/// </summary>
	public class CHARGE_QUERY_ORDERS : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 1403;
		}

		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return ChargeComponentSystem.CHARGE_QUERY_ORDERS(SingleComponent<ChargeComponent>.Instance, player.Role, args);
		}
	}
}
