/*
 * Handles charge message 1406: the Player overload unwraps player.Role and returns the task from
 * ChargeComponentSystem.CHARGE_HIVE_VERIFY on the shared ChargeComponent.
 */
using System.Security.Cryptography;
using ETModel;




namespace ETHotfix
{
	/// <summary>
	/// Hive查询验证
	/// </summary>
	public class CHARGE_HIVE_VERIFY : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 1406;
		}

		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return ChargeComponentSystem.CHARGE_HIVE_VERIFY(SingleComponent<ChargeComponent>.Instance, player.Role, args);
		}
	}
}
