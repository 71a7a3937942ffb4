namespace ETModel
{
	/// <summary>
	/// 金牌转盘
	/// </summary>
	public class ThemeWheel : ThemeTask, IShopPurchasable
	{
		/// <summary>
		/// 当前选中的奖励, 0为随机
		/// 2018.12.21 客户端传指定的大奖的数据表id
		/// </summary>
		public int SelectedRewardId
		{
			// 0 means a random reward; any other value is the table id sent by the client.
			get { return GetInt("p1", 0); }
			set { SetInt("p1", value); }
		}

		/// <summary>
		/// 累积转盘次数
		/// </summary>
		public int TotalDrawTimes
		{
			get { return GetInt("p2", 0); }
			set { SetInt("p2", value); }
		}

		/// <summary>
		/// 累积获得大奖次数
		/// </summary>
		public int TotalBigRewardTimes
		{
			get { return GetInt("p3", 0); }
			set { SetInt("p3", value); }
		}

		/// <summary>
		/// 幸运值的数据
		/// </summary>
		public DData LuckData
		{
			get { return GetData("p4"); }
			set { SetData("p4", value); }
		}

		/// <summary>
		/// 大奖的数据
		/// </summary>
		public DData BigRewardData
		{
			get { return GetData("p5"); }
			set { SetData("p5", value); }
		}
		
		/// <summary>
		/// 上次是否未触发目标大奖的保底
		/// </summary>
		public bool LastNotTriggeredGuarantee
		{
			// Absent reads as false, so a new player starts without a pending guarantee.
			get { return GetBoolean("p6", false); }
			set { SetBoolean("p6", value); }
		}

		public ThemeWheel(DContainer container, string index, DData db)
			: base(container, index, db)
		{
			// Uses progress fragment layout 6.
			ProgFragValue = s_ProgValue6;
		}
	}
}
