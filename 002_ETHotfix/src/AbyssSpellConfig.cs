using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The abyss spells on offer (the row's Id): buffs (IsBuff) or hurts, drawn by weight unless
	/// disabled.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class AbyssSpellConfigCategory : ACategory<AbyssSpellConfig>
	{
		public static AbyssSpellConfigCategory Instance;

		/// <summary>
		/// The rows in table order.
		/// </summary>
		public new AbyssSpellConfig[] GetAll()
		{
			AbyssSpellConfig[] configs = new AbyssSpellConfig[dict.Count];
			dict.Values.CopyTo(configs, 0);
			return configs;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class AbyssSpellConfig : IConfig
	{
		protected bool m_IsBuff;
		protected bool m_IsDisable;
		protected int m_Weight;

		public bool IsBuff { get { Initialize(); return m_IsBuff; } protected set { m_IsBuff = value; } }
		public bool IsDisable { get { Initialize(); return m_IsDisable; } protected set { m_IsDisable = value; } }
		public int Weight { get { Initialize(); return m_Weight; } protected set { m_Weight = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			IsBuff = QueryBoolean("IsBuff");
			IsDisable = QueryBoolean("IsDisable");
			Weight = QueryInt("Weight");
			return base.Initialize();
		}
	}
}
