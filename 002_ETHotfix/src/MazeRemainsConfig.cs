/*
 * Holds one table row as typed fields that are filled lazily. Every public getter first calls
 * Initialize. On its first run Initialize reads each column by name through the IConfig query
 * helpers and stores it through the protected setters. Later calls return early once m_Initialized
 * is set, so reading any one property loads the whole row. IntValue and Attr are string arrays,
 * AttrValue is a Fix64 array, Behave is a single string and the rest are ints.
 */
using System;
namespace ETHotfix
{
	public class MazeRemainsConfig : ETModel.IConfig
	{
				protected string[] m_IntValue;
				protected int m_Group;
				protected int m_Quality;
				protected int m_Type;
				protected int m_Pool;
				protected int m_Weight;
				protected int m_JobTip;
				protected int m_Achieve;
				protected string[] m_Attr;
				/// <summary>
				/// Read from the AttrValue column; nothing in this class matches its length against
				/// Attr, so pairing the two arrays by index depends on the table data.
				/// </summary>
				protected Fix64[] m_AttrValue;
				protected string m_Behave;
				/// <summary>
		/// 参数
		/// </summary>
		public string[] IntValue
		{
			get
			{
				Initialize();
				return m_IntValue;
			}
            protected set
            {
				m_IntValue = value;
			}
		}
				/// <summary>
		/// 牢房组
		/// </summary>
		public int Group
		{
			get
			{
				Initialize();
				return m_Group;
			}
            protected set
            {
				m_Group = value;
			}
		}
				/// <summary>
		/// 品质
		/// </summary>
		public int Quality
		{
			get
			{
				Initialize();
				return m_Quality;
			}
            protected set
            {
				m_Quality = value;
			}
		}
				/// <summary>
		/// 类型
		/// </summary>
		public int Type
		{
			get
			{
				Initialize();
				return m_Type;
			}
            protected set
            {
				m_Type = value;
			}
		}
				/// <summary>
		/// 种类池
		/// </summary>
		public int Pool
		{
			get
			{
				Initialize();
				return m_Pool;
			}
            protected set
            {
				m_Pool = value;
			}
		}
				/// <summary>
		/// 权重
		/// </summary>
		public int Weight
		{
			get
			{
				Initialize();
				return m_Weight;
			}
            protected set
            {
				m_Weight = value;
			}
		}
				/// <summary>
		/// 监兵提示
		/// </summary>
		public int JobTip
		{
			get
			{
				Initialize();
				return m_JobTip;
			}
            protected set
            {
				m_JobTip = value;
			}
		}
				/// <summary>
		/// 成就标记
		/// </summary>
		public int Achieve
		{
			get
			{
				Initialize();
				return m_Achieve;
			}
            protected set
            {
				m_Achieve = value;
			}
		}
				/// <summary>
		/// 属性
		/// </summary>
		public string[] Attr
		{
			get
			{
				Initialize();
				return m_Attr;
			}
            protected set
            {
				m_Attr = value;
			}
		}
				/// <summary>
		/// 属性加成值
		/// </summary>
		public Fix64[] AttrValue
		{
			get
			{
				Initialize();
				return m_AttrValue;
			}
            protected set
            {
				m_AttrValue = value;
			}
		}
				/// <summary>
		/// 行为（迷宫专属
		/// </summary>
		public string Behave
		{
			get
			{
				Initialize();
				return m_Behave;
			}
            protected set
            {
				m_Behave = value;
			}
		}
				public MazeRemainsConfig()
        {
			// Sets m_HasBonus to false, unlike MazeRewardConfig and MazeSecretShopConfig, which
			// set it to true.
			m_HasBonus = false;
		}

		public override bool Initialize()
        {
			// A second call returns false without touching any field.
			if (m_Initialized)
			{
				return false;
			}
						// Each assignment goes through a setter rather than a getter, so filling
						// the fields never calls Initialize again from inside itself.
						IntValue = QueryStringArrayS("IntValue");
						Group = QueryInt("Group");
						Quality = QueryInt("Quality");
						Type = QueryInt("Type");
						Pool = QueryInt("Pool");
						Weight = QueryInt("Weight");
						JobTip = QueryInt("JobTip");
						Achieve = QueryInt("Achieve");
						Attr = QueryStringArrayS("Attr");
						AttrValue = QueryFix64ArrayS("AttrValue");
						Behave = QueryString("Behave");
			return base.Initialize();
		}


				}
}
