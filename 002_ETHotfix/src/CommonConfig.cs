using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The global settings table: one row, Id 1.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CommonConfigCategory : ACategory<CommonConfig>
	{
		public static CommonConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// The global settings, each a column of the one row of its table, read through the static
	/// members. With no row loaded every setting reads empty.
	/// </summary>
	public partial class CommonConfig : IConfig
	{
		public const int RowId = 1;

		private static CommonConfig s_Empty;

		private static CommonConfig Row
		{
			get
			{
				CommonConfig row = CommonConfigCategory.Instance?.Get(RowId);
				if (row == null)
				{
					row = s_Empty ??= new CommonConfig();
					row.m_Data ??= new DData();
				}

				return row;
			}
		}

		// 纹章品质权重，下标+1为品质
		public static int[] EmblemRates => Row.QueryIntArrayS(nameof (EmblemRates));

		// 英魂碎片数，按品质
		public static int[] HeroSpiritCompNum => Row.QueryIntArrayS(nameof (HeroSpiritCompNum));

		// 区域训练各服务的等级线，每期开始时记下
		public static int[] AreaTrainLevel => Row.QueryIntArrayS(nameof (AreaTrainLevel));
	}
}
