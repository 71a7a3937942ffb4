using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class LevelBuffConfigCategory : ACategory<LevelBuffConfig>
	{
		public static LevelBuffConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// The difficulty buffs of a level (by the level's id): each buff id with its value in hundredths, unless Disable.
	/// </summary>
	public class LevelBuffConfig : IConfig
	{
		protected int[] m_Buff;
		protected int[] m_Value;
		protected bool m_Disable;

		public int[] Buff { get { Initialize(); return m_Buff; } protected set { m_Buff = value; } }
		public int[] Value { get { Initialize(); return m_Value; } protected set { m_Value = value; } }
		public bool Disable { get { Initialize(); return m_Disable; } protected set { m_Disable = value; } }

		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			this.Buff = this.QueryIntArrayS("Buff");
			this.Value = this.QueryIntArrayS("Value");
			this.Disable = this.QueryBoolean("Disable");
			return base.Initialize();
		}
	}
}
