/*
 * Holds one emblem row whose columns are read lazily. Every public getter first calls Initialize.
 * On its first run, Initialize copies each column from the row into the backing fields through the
 * protected setters and then defers to base.Initialize. Once m_Initialized is true, later calls
 * return false at once, so repeated property reads do not reread the row. The setters write the
 * fields directly and never call Initialize, which keeps the loading steps from recursing.
 */
using ETModel;

namespace ETHotfix
{
	public partial class EmblemConfig : IConfig
	{
		protected string m_Name;
		protected int m_Quality;
		protected EmblemType m_EmblemType;
		protected int m_SkillLv;
		protected int m_DecomposeCoin;
		protected int m_SkillCount;
		protected int m_Lucky;
		protected int m_Coin;
		protected string m_Attr1;
		/// <summary>
		/// Each AttrN name pairs with the AttrValueN read from the matching numbered column, giving
		/// three name/value pairs.
		/// </summary>
		protected Fix64 m_AttrValue1;
		protected string m_Attr2;
		protected Fix64 m_AttrValue2;
		protected string m_Attr3;
		protected Fix64 m_AttrValue3;
		
		/// <summary>
		/// Every property below follows the same pattern: Initialize runs before the field is
		/// returned, so a read is never answered from a field that has not been loaded.
		/// </summary>
		public string Name { get { Initialize(); return m_Name; } protected set { m_Name = value; } }
		public int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public EmblemType EmblemType { get { Initialize(); return m_EmblemType; } protected set { m_EmblemType = value; } }
		public int SkillLv { get { Initialize(); return m_SkillLv; } protected set { m_SkillLv = value; } }
		public int DecomposeCoin { get { Initialize(); return m_DecomposeCoin; } protected set { m_DecomposeCoin = value; } }
		public int SkillCount { get { Initialize(); return m_SkillCount; } protected set { m_SkillCount = value; } }
		public int Lucky { get { Initialize(); return m_Lucky; } protected set { m_Lucky = value; } }
		public int Coin { get { Initialize(); return m_Coin; } protected set { m_Coin = value; } }
		public string Attr1 { get { Initialize(); return m_Attr1; } protected set { m_Attr1 = value; } }
		public Fix64 AttrValue1 { get { Initialize(); return m_AttrValue1; } protected set { m_AttrValue1 = value; } }
		public string Attr2 { get { Initialize(); return m_Attr2; } protected set { m_Attr2 = value; } }
		public Fix64 AttrValue2 { get { Initialize(); return m_AttrValue2; } protected set { m_AttrValue2 = value; } }
		public string Attr3 { get { Initialize(); return m_Attr3; } protected set { m_Attr3 = value; } }
		public Fix64 AttrValue3 { get { Initialize(); return m_AttrValue3; } protected set { m_AttrValue3 = value; } }

		public EmblemConfig()
		{
			this.m_HasBonus = false;
		}
		
		public override bool Initialize()
		{
			// Guard for repeat calls: the column reads below run only while m_Initialized is
			// false.
			if (this.m_Initialized)
			{
				return false;
			}
			
			
			Name = QueryString("Name");
			Quality = QueryInt("Quality");
			// EmblemType is parsed into the enum by QueryEnum from the EmblemType column.
			EmblemType = QueryEnum<EmblemType>("EmblemType");
			SkillLv = QueryInt("SkillLv");
			DecomposeCoin = QueryInt("DecomposeCoin");
			SkillCount = QueryInt("SkillCount");
			Lucky = QueryInt("Lucky");
			Coin = QueryInt("Coin");
			Attr1 = QueryString("Attr1");
			AttrValue1 = QueryFix64("AttrValue1");
			Attr2 = QueryString("Attr2");
			AttrValue2 = QueryFix64("AttrValue2");
			Attr3 = QueryString("Attr3");
			AttrValue3 = QueryFix64("AttrValue3");
			// The first call reports whatever the base loading step returns.
			return base.Initialize();
		}
	}
}
