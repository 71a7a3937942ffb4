using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The engine talents, by Id; MaxId is the largest Id, the length of the talents' packed star values.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EngineTalentConfigCategory : ACategory<EngineTalentConfig>
	{
		public static EngineTalentConfigCategory Instance;

		public int MaxId { get; private set; }

		public override void EndInit()
		{
			base.EndInit();
			MaxId = 0;
			foreach (int id in dict.Keys)
			{
				if (id > MaxId)
					MaxId = id;
			}
			Instance = this;
		}
	}

	public class EngineTalentConfig : IConfig
	{
	}
}
