using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The trial tower storeys of the single (IsSingle) and the team tower: each storey's wave rewards
	/// (the bonus columns, one per wave).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class TrialTowerRewardConfigCategory : ACategory<TrialTowerRewardConfig>
	{
		public static TrialTowerRewardConfigCategory Instance;

		protected Dictionary<bool, List<TrialTowerRewardConfig>> m_Groups;

		/// <summary>
		/// The single (true) or team (false) tower's storeys, by Storey; null when it has none.
		/// </summary>
		public List<TrialTowerRewardConfig> GetGroup(bool isSingle)
		{
			return m_Groups.TryGetValue(isSingle, out var list) ? list : null;
		}

		/// <summary>
		/// Null when the tower has no such storey.
		/// </summary>
		public TrialTowerRewardConfig GetConfig(bool isSingle, int storey)
		{
			return GetGroup(isSingle)?.Find(c => c.Storey == storey);
		}

		public override void EndInit()
		{
			base.EndInit();
			m_Groups = new Dictionary<bool, List<TrialTowerRewardConfig>>();
			foreach (var config in dict.Values)
			{
				if (!m_Groups.TryGetValue(config.IsSingle, out var list))
				{
					list = new List<TrialTowerRewardConfig>();
					m_Groups.Add(config.IsSingle, list);
				}
				list.Add(config);
			}
			foreach (var list in m_Groups.Values)
			{
				list.Sort((a, b) => a.Storey.CompareTo(b.Storey));
			}
			Instance = this;
		}
	}

	public class TrialTowerRewardConfig : IConfig
	{
		protected bool m_IsSingle;
		protected int m_Storey;
		protected int[] m_DaliyRewardNum;

		public bool IsSingle { get { Initialize(); return m_IsSingle; } protected set { m_IsSingle = value; } }
		public int Storey { get { Initialize(); return m_Storey; } protected set { m_Storey = value; } }
		/// <summary>
		/// The day's first clear of each wave pays this many of the tower's coin (one entry a wave).
		/// </summary>
		public int[] DaliyRewardNum { get { Initialize(); return m_DaliyRewardNum; } protected set { m_DaliyRewardNum = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			IsSingle = QueryBoolean("IsSingle");
			Storey = QueryInt("Storey");
			DaliyRewardNum = QueryIntArrayS("DaliyRewardNum");
			return base.Initialize();
		}
	}
}
