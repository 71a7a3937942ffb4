using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The castle levels (Id is the level).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EnginePistonConfigCategory : ACategory<EnginePistonConfig>
	{
		public static EnginePistonConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// One castle level: the pistons (item 1052) and diamonds (item 1002) reaching it gives.
	/// </summary>
	public class EnginePistonConfig : IConfig
	{
		protected int m_Piston;
		protected int m_Diamond;

		// 列名 Piston、Diamond 为推测（同调用处的属性名）
		public int Piston { get { Initialize(); return m_Piston; } protected set { m_Piston = value; } }
		public int Diamond { get { Initialize(); return m_Diamond; } protected set { m_Diamond = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Piston = QueryInt("Piston");
			Diamond = QueryInt("Diamond");
			return base.Initialize();
		}
	}
}
