using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One row of the hero draw odds: Id the quality, Prop its weight (columns guessed from DrawHelper's callers, no file shows them).
	/// A row whose Id is above 66 (the ids PreDraw reads as units) names an up hero instead: it is up from Count total
	/// draws on, in draws of DrawType (0 for all); these columns are guessed from GetDrawWeights' callers too.
	/// </summary>
	public class DrawUnitPropConfig : IConfig
	{
		protected int m_Prop;
		protected int m_Count;
		protected int m_DrawType;

		// 品质权重（列名为推测）
		public int Prop { get { Initialize(); return m_Prop; } protected set { m_Prop = value; } }
		// UP英雄: 从累计抽卡次数几次起UP（列名为推测）
		public int Count { get { Initialize(); return m_Count; } protected set { m_Count = value; } }
		// UP英雄: 限哪种抽卡, 0为全部（列名为推测）
		public int DrawType { get { Initialize(); return m_DrawType; } protected set { m_DrawType = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Prop = QueryInt("Prop");
			Count = QueryInt("Count");
			DrawType = QueryInt("DrawType");
			return base.Initialize();
		}
	}
}
