using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// A game server's daily boss damage (OpCode.BossIncrease), a notice to the zone.
	/// </summary>
	public class MSG_G2CS_ZONE_DAILYBOSS_ADD_DAMAGE : AInnerMessage {
		public override ushort MsgID => IMSGID.MSG_G2CS_ZONE_DAILYBOSS_ADD_DAMAGE;
		protected override ETTask Process(DData args) {
			return ZoneDailyBossComponentSystem.MSG_G2CS_ZONE_DAILYBOSS_ADD_DAMAGE(SingleComponent<ZoneDailyBossComponent>.Instance, args);
		}
	}
}
