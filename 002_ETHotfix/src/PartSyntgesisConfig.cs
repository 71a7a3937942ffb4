using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class PartSyntgesisConfigCategory : ACategory<PartSyntgesisConfig>
	{
		public static PartSyntgesisConfigCategory Instance;

		private readonly Dictionary<int, List<PartSyntgesisConfig>> m_UnitConfigs = new Dictionary<int, List<PartSyntgesisConfig>>();

		public override void EndInit()
		{
			base.EndInit();
			m_UnitConfigs.Clear();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				PartSyntgesisConfig config = dict[id];
				if (!m_UnitConfigs.TryGetValue(config.UnitId, out var list))
				{
					m_UnitConfigs[config.UnitId] = list = new List<PartSyntgesisConfig>();
				}
				list.Add(config);
			}
			Instance = this;
		}

		/// <summary>
		/// The synthesis steps of a part, in Id order (empty for none).
		/// </summary>
		public List<PartSyntgesisConfig> GetConfigs(int unitId)
		{
			return m_UnitConfigs.TryGetValue(unitId, out var list) ? list : new List<PartSyntgesisConfig>();
		}

		/// <summary>
		/// The parts of a part slot kind (army, turret, armor) that have synthesis steps, by
		/// the unit type of their unit config.
		/// </summary>
		public List<int> GetPartSynthesisCellUnits(UIPartOpenType type)
		{
			UnitType unitType = type == UIPartOpenType.Turret ? UnitType.Turret : type == UIPartOpenType.Armor ? UnitType.Armor : UnitType.Army;
			var units = new List<int>();
			foreach (int unitId in m_UnitConfigs.Keys)
			{
				UnitConfig config = UnitConfigCategory.Instance.Get(unitId);
				if (config != null && config.UnitType == unitType)
				{
					units.Add(unitId);
				}
			}
			return units;
		}

		public List<int> GetPartSynthesisCellUnits(int type)
		{
			return GetPartSynthesisCellUnits((UIPartOpenType)type);
		}
	}

	/// <summary>
	/// One synthesis step of a part: NeedPart pieces of quality NeedQulaty and NeedItemValue of
	/// NeedItem make one of quality NewQulaty.
	/// </summary>
	public class PartSyntgesisConfig : IConfig
	{
		protected int m_UnitId;
		protected int m_NeedPart;
		protected int m_NeedQulaty;
		protected int m_NewQulaty;
		protected int m_NeedItem;
		protected int m_NeedItemValue;

		public int UnitId { get { Initialize(); return m_UnitId; } protected set { m_UnitId = value; } }
		public int NeedPart { get { Initialize(); return m_NeedPart; } protected set { m_NeedPart = value; } }
		public int NeedQulaty { get { Initialize(); return m_NeedQulaty; } protected set { m_NeedQulaty = value; } }
		public int NewQulaty { get { Initialize(); return m_NewQulaty; } protected set { m_NewQulaty = value; } }
		public int NeedItem { get { Initialize(); return m_NeedItem; } protected set { m_NeedItem = value; } }
		public int NeedItemValue { get { Initialize(); return m_NeedItemValue; } protected set { m_NeedItemValue = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			UnitId = QueryInt("UnitId");
			NeedPart = QueryInt("NeedPart");
			NeedQulaty = QueryInt("NeedQulaty");
			NewQulaty = QueryInt("NewQulaty");
			NeedItem = QueryInt("NeedItem");
			NeedItemValue = QueryInt("NeedItemValue");
			return base.Initialize();
		}
	}
}
