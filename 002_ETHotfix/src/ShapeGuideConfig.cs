using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The castle assembly guide by level (the row's Id; Count is the top level): its minutes (Time)
	/// and its rewards (the bonus columns).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ShapeGuideConfigCategory : ACategory<ShapeGuideConfig>
	{
		public static ShapeGuideConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ShapeGuideConfig : IConfig
	{
		protected int m_Time;

		// 分钟
		public int Time { get { Initialize(); return m_Time; } protected set { m_Time = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Time = QueryInt("Time");
			return base.Initialize();
		}
	}
}
