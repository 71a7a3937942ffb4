using ETModel;

namespace ETHotfix {
	/// <summary>
	/// Another server's query of a battle's log kept here goes to the single BattleRecordComponent.
	/// </summary>
	public class CMD_G2G_QUERY_BATTLE_LOG : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2G_QUERY_BATTLE_LOG;

		public override ETTask<DData> Handle(DData args) {
			return BattleRecordSystem.CMD_G2G_QUERY_BATTLE_LOG(SingleComponent<BattleRecordComponent>.Instance, args);
		}
	}
}
