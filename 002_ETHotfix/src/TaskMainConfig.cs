using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The main tasks: per main type, its levels in Id order, each with the progress it needs and
	/// its rewards.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class TaskMainConfigCategory : ACategory<TaskMainConfig>
	{
		public static TaskMainConfigCategory Instance;

		protected Dictionary<int, List<TaskMainConfig>> m_MainTypes;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_MainTypes = new Dictionary<int, List<TaskMainConfig>>();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				TaskMainConfig config = dict[id];
				if (!m_MainTypes.TryGetValue(config.MainType, out var list))
				{
					list = new List<TaskMainConfig>();
					m_MainTypes.Add(config.MainType, list);
				}
				list.Add(config);
			}
		}

		/// <summary>
		/// The levels of a main type, in Id order (empty for an unknown type).
		/// </summary>
		public List<TaskMainConfig> GetMainTaskConfigs(int mainType)
		{
			Initialize();
			return m_MainTypes.TryGetValue(mainType, out var list) ? list : new List<TaskMainConfig>();
		}

		/// <summary>
		/// Every main type with its levels.
		/// </summary>
		public Dictionary<int, List<TaskMainConfig>> GetAllMainTaskConfig()
		{
			Initialize();
			return m_MainTypes;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class TaskMainConfig : IConfig
	{
		protected int m_MainType;
		protected int m_Value2;
		protected int m_CondValue;
		protected int m_Gold;
		protected int m_Diamond;
		protected int[] m_Other;

		public int MainType { get { Initialize(); return m_MainType; } protected set { m_MainType = value; } }
		// 进度的子类型（GetTaskProg 的第二个参数）
		public int Value2 { get { Initialize(); return m_Value2; } protected set { m_Value2 = value; } }
		public int CondValue { get { Initialize(); return m_CondValue; } protected set { m_CondValue = value; } }
		public int Gold { get { Initialize(); return m_Gold; } protected set { m_Gold = value; } }
		public int Diamond { get { Initialize(); return m_Diamond; } protected set { m_Diamond = value; } }
		// 道具奖励：道具与数量成对
		public int[] Other { get { Initialize(); return m_Other; } protected set { m_Other = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			MainType = QueryInt("MainType");
			Value2 = QueryInt("Value2");
			CondValue = QueryInt("CondValue");
			Gold = QueryInt("Gold");
			Diamond = QueryInt("Diamond");
			Other = QueryIntArrayS("Other");
			return base.Initialize();
		}
	}
}
