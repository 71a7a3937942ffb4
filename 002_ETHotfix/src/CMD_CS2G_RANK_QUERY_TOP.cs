/*
 * Answers rank query 9022 by reading type, subtype and count from the request and returning that
 * many top entries from the shared rank component.
 */
using ETModel;

namespace ETHotfix
{
	// CS -> G 查询前N
	[MessageHandler]
	public class CMD_CS2G_RANK_QUERY_TOP: AInnerCommand
	{
		public override ushort MsgID { get; } = 9022;

		public override ETTask<DData> Handle(DData args)
		{
			// Missing type, stype or num keys are read as 0.
			var iTag = args.QueryInt("type", 0);
			var iSubTag = args.QueryInt("stype", 0);
			var iNum = args.QueryInt("num", 0);
			return RankComponentSystem.QueryTopAsync(ETModel.SingleComponent<ETModel.RankComponent>.Instance, iTag, iSubTag, iNum, 0L, null);
		}
	}
}
