using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The equip feeding materials by item id (the row's Id): the experience one gives and the gold
	/// feeding it costs.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EquipExpConfigCategory : ACategory<EquipExpConfig>
	{
		public static EquipExpConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class EquipExpConfig : IConfig
	{
		protected int m_Exp;
		protected int m_Gold;

		public int Exp { get { Initialize(); return m_Exp; } protected set { m_Exp = value; } }
		public int Gold { get { Initialize(); return m_Gold; } protected set { m_Gold = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Exp = QueryInt("Exp");
			Gold = QueryInt("Gold");
			return base.Initialize();
		}
	}
}
