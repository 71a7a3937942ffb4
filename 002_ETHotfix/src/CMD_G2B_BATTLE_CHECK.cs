using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// A game server's battle check (BattleHelper.SendBattle): the battle server re-runs the battle
	/// from its record, in BattleServerComponent's queue, and replies with the log.
	/// </summary>
	[MessageHandler]
	public class CMD_G2B_BATTLE_CHECK: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2B_BATTLE_CHECK;

		public override ETTask<DData> Handle(DData args)
		{
			return SingleComponent<BattleServerComponent>.Instance.EnqueueTask(args);
		}
	}
}
