/*
 * Holds one engram row's quality, skill, entry count and core count. The first getter read runs
 * Initialize, which loads all four columns together, and later calls return false. The category
 * assigns itself to Instance only after base.EndInit has run.
 */
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class EngramForgeItemConfigCategory : ACategory<EngramForgeItemConfig>
	{
		public static EngramForgeItemConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// One engram: its quality, skill, entry count and the cores its decomposition gives.
	/// </summary>
	public class EngramForgeItemConfig : IConfig
	{
		protected int m_Quality;
		protected int m_Skill;
		protected int m_EntryNum;
		protected int m_DecNum;

		public int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public int Skill { get { Initialize(); return m_Skill; } protected set { m_Skill = value; } }
		// 词条数
		public int EntryNum { get { Initialize(); return m_EntryNum; } protected set { m_EntryNum = value; } }
		// 分解得到的核心数
		public int DecNum { get { Initialize(); return m_DecNum; } protected set { m_DecNum = value; } }

		/// <summary>
		/// The m_Initialized guard keeps a second call from rereading the row.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Quality = QueryInt("Quality");
			Skill = QueryInt("Skill");
			EntryNum = QueryInt("EntryNum");
			DecNum = QueryInt("DecNum");
			return base.Initialize();
		}
	}
}
