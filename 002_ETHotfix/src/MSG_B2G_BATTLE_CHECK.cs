/*
 * Answers battle check 7009 with immediate success while the battle response runs in the
 * background.
 */
using ETModel;

namespace ETHotfix
{

	[MessageHandler]
	public class MSG_B2G_BATTLE_CHECK: AInnerCommand
	{
		public override ushort MsgID { get; } = 7009;

		public override ETTask<DData> Handle(DData args)
		{
			BattleHelper.ResponseBattle(args).Coroutine();
			return ResponseUtil.SuccessTask();
		}
	}
	
}
