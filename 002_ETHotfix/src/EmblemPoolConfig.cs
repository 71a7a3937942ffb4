using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One emblem pool row; EmblemPoolConfigCategory groups them by Group and draws by Weight.
	/// </summary>
	public class EmblemPoolConfig : IConfig
	{
		protected int m_Group;
		protected int m_Weight;

		public int Group { get { Initialize(); return m_Group; } protected set => m_Group = value; }
		public int Weight { get { Initialize(); return m_Weight; } protected set => m_Weight = value; }

		public override bool Initialize()
		{
			if (m_Initialized) return false;
			Group = QueryInt("Group");
			Weight = QueryInt("Weight");
			return base.Initialize();
		}
	}
}
