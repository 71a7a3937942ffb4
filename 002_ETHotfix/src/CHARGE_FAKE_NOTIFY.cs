/*
 * Forwards charge message 1405 to ChargeComponentSystem.CHARGE_FAKE_NOTIFY, using the Player
 * overload and passing the player's Role with the shared ChargeComponent.
 */
using System.Security.Cryptography;
using ETModel;




namespace ETHotfix
{
	/// <summary>
	/// 伪造!
	/// </summary>
	public class CHARGE_FAKE_NOTIFY : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 1405;
		}

		public override ETTask<DData> ProcessCommand(Player player, DData args)
		{
			return ChargeComponentSystem.CHARGE_FAKE_NOTIFY(SingleComponent<ChargeComponent>.Instance, player.Role, args);
		}
	}
}
