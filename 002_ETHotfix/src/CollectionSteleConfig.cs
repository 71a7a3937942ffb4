using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The collection stele maps by map number (the row's Id; MaxId is the last map): how many of
	/// a map's nodes must be active to unlock the next (UnlockNum).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CollectionSteleConfigCategory : ACategory<CollectionSteleConfig>
	{
		public static CollectionSteleConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CollectionSteleConfig : IConfig
	{
		protected int m_UnlockNum;

		public int UnlockNum { get { Initialize(); return m_UnlockNum; } protected set { m_UnlockNum = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			UnlockNum = QueryInt("UnlockNum");
			return base.Initialize();
		}
	}
}
