/*
 * Forwards charge message 1407 to ChargeComponentSystem.CHARGE_HIVE_RESTORE, handing over the
 * player's Role and the singleton ChargeComponent without awaiting.
 */
using System.Security.Cryptography;
using ETModel;




namespace ETHotfix
{
	/// <summary>
	/// 订单恢复
	/// </summary>
	public class CHARGE_HIVE_RESTORE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 1407;
		}

		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return ChargeComponentSystem.CHARGE_HIVE_RESTORE(SingleComponent<ChargeComponent>.Instance, player.Role, args);
		}
	}
}
