using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class ChargeItemConfigCategory : ACategory<ChargeItemConfig>
	{
		public static ChargeItemConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// The items a charge product gives beside its diamonds (ChargeConfig.Item names the row): its
	/// BonusId/BonusNum columns.
	/// </summary>
	public class ChargeItemConfig : IConfig
	{
		public ChargeItemConfig()
		{
			m_HasBonus = true;
		}

		/// <summary>
		/// The items as mail attachments.
		/// </summary>
		public DData[] GetBonusList()
		{
			return BonusInfo.Export(this.GetBonusInfos());
		}
	}
}
