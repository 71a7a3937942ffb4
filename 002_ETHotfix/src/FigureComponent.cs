using ETModel;

namespace ETHotfix
{
	// AS->G 加载历史数据
	[MessageHandler]
	public class CMD_AS2G_LOAD_FIGURES: AInnerCommand
	{
		/// <summary>
		/// Loads stored figure history into the FigureComponent singleton. The reply returns
		/// whatever that call produces.
		/// </summary>
		public override ushort MsgID { get; } = 10003;

		public override ETTask<DData> Handle(DData args)
		{
			return FigureComponentSystem.CMD_AS2G_LOAD_FIGURES(ETModel.SingleComponent<ETModel.FigureComponent>.Instance, args);
		}
	}

	// 按玩法刷新最新战力榜
	[MessageHandler]
	public class CMD_AS2G_REFRESH_LATEST_FIGURES: AInnerCommand
	{
		/// <summary>
		/// Refresh is per play type. The type is read from args by the system method, not here.
		/// </summary>
		public override ushort MsgID { get; } = 10028;

		public override ETTask<DData> Handle(DData args)
		{
			return FigureComponentSystem.CMD_AS2G_REFRESH_LATEST_FIGURES(ETModel.SingleComponent<ETModel.FigureComponent>.Instance, args);
		}
	}

	// AS->G 监听外观变更
	[MessageHandler]
	public class MSG_AS2G_LISTEN_FIGURES: AInnerMessage
	{
		/// <summary>
		/// The area's guids whose changed figures this dist sends it (Sync2Area), as MSG_CS2G_LISTEN_FIGURES does for the zone.
		/// </summary>
		public override ushort MsgID { get; } = IMSGID.MSG_AS2G_LISTEN_FIGURES;

		protected override ETTask Process(DData args)
		{
			return FigureComponentSystem.MSG_AS2G_LISTEN_FIGURES(ETModel.SingleComponent<ETModel.FigureComponent>.Instance, args);
		}
	}
}
