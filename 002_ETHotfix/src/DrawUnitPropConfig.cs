using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One row of the hero draw odds: Id the quality, Prop its weight (columns guessed from DrawHelper's callers, no file shows them).
	/// </summary>
	public class DrawUnitPropConfig : IConfig
	{
		protected int m_Prop;

		// 品质权重（列名为推测）
		public int Prop { get { Initialize(); return m_Prop; } protected set { m_Prop = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Prop = QueryInt("Prop");
			return base.Initialize();
		}
	}
}
