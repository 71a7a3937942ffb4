using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The engram forge entries by level (the row's Id, the entry's 0-based level + 1): each
	/// attribute's column holds its values by total star (read with QueryFix64Array).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EngramForgeEntryConfigCategory : ACategory<EngramForgeEntryConfig>
	{
		public static EngramForgeEntryConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class EngramForgeEntryConfig : IConfig
	{
	}
}
