using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// A ladder battle's result for one of its sides (LadderComponentSystem.UpdateScore): the side's new score, one more fight,
	/// and one more win for the winner (the counts the win rate and the ladder tasks read).
	/// </summary>
	public class PushLadderResult : IPushHandler
	{
		public override string Name => nameof(PushLadderResult);

		public override async ETTask Run(Role role, DData args)
		{
			LadderComponent.Instance.SetScore(role, args.QueryInt("score", 0));
			role.LadderInfo.FightAmount++;
			if (args.QueryBoolean("win", false))
			{
				role.LadderInfo.WinAmount++;
			}
			await ETTask.CompletedTask;
		}
	}
}
