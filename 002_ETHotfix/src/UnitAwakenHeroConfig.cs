using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class UnitAwakenHeroConfigCategory : ACategory<UnitAwakenHeroConfig>
	{
		public static UnitAwakenHeroConfigCategory Instance;

		// The rows of each hero, in ascending awaken level.
		private readonly Dictionary<int, List<UnitAwakenHeroConfig>> m_HeroConfigs = new Dictionary<int, List<UnitAwakenHeroConfig>>();

		public override void EndInit()
		{
			base.EndInit();
			m_HeroConfigs.Clear();
			foreach (UnitAwakenHeroConfig config in dict.Values)
			{
				if (!m_HeroConfigs.TryGetValue(config.UnitId, out var list))
				{
					m_HeroConfigs[config.UnitId] = list = new List<UnitAwakenHeroConfig>();
				}
				list.Add(config);
			}
			foreach (var list in m_HeroConfigs.Values)
			{
				list.Sort((a, b) => a.Awaken.CompareTo(b.Awaken));
			}
			Instance = this;
		}

		public bool HaveAwakenData(int unitId)
		{
			return m_HeroConfigs.ContainsKey(unitId);
		}

		/// <summary>
		/// The row of the hero at the awaken level, or null.
		/// </summary>
		public UnitAwakenHeroConfig GetCongfig(int unitId, int awaken)
		{
			if (!m_HeroConfigs.TryGetValue(unitId, out var list))
			{
				return null;
			}
			return list.Find(c => c.Awaken == awaken);
		}

		/// <summary>
		/// The row the next awakening reaches, or null at the last.
		/// </summary>
		public UnitAwakenHeroConfig GetNextCongfig(int unitId, int awaken)
		{
			return GetCongfig(unitId, awaken + 1);
		}

		/// <summary>
		/// The highest row reached (awaken level at most awaken) that gives a job attribute.
		/// </summary>
		public UnitAwakenHeroConfig GetJobConfig(int unitId, int awaken)
		{
			if (!m_HeroConfigs.TryGetValue(unitId, out var list))
			{
				return null;
			}
			UnitAwakenHeroConfig result = null;
			foreach (UnitAwakenHeroConfig config in list)
			{
				if (config.Awaken <= awaken && !string.IsNullOrEmpty(config.JobAttr))
				{
					result = config;
				}
			}
			return result;
		}

		/// <summary>
		/// The rows reached (awaken level at most awaken) that give a battle buff.
		/// </summary>
		public List<UnitAwakenHeroConfig> GetAwakenBuffs(int unitId, int awaken)
		{
			var buffs = new List<UnitAwakenHeroConfig>();
			if (m_HeroConfigs.TryGetValue(unitId, out var list))
			{
				foreach (UnitAwakenHeroConfig config in list)
				{
					if (config.Awaken <= awaken && config.Buff > 0)
					{
						buffs.Add(config);
					}
				}
			}
			return buffs;
		}

		/// <summary>
		/// Whether an awakening reached raises the main skill (skill index 1) at the unit level.
		/// </summary>
		public bool AwakenMainSkill(int unitId, int awaken, int level)
		{
			return AwakenChildSkill(unitId, awaken, 1, level);
		}

		/// <summary>
		/// Whether an awakening reached (awaken level at most awaken, unit level at least its
		/// SkillLevel) raises the skill of the index.
		/// </summary>
		public bool AwakenChildSkill(int unitId, int awaken, int skillIndex, int level)
		{
			if (!m_HeroConfigs.TryGetValue(unitId, out var list))
			{
				return false;
			}
			foreach (UnitAwakenHeroConfig config in list)
			{
				if (config.Awaken <= awaken && config.SkillIndex == skillIndex && level >= config.SkillLevel)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// One awaken level of a hero: base stats, a job attribute, a battle buff and a skill raise.
	/// </summary>
	public class UnitAwakenHeroConfig : IConfig
	{
		protected int m_UnitId;
		protected int m_Awaken;
		protected Fix64[] m_BassValue;
		protected Fix64 m_BassPer;
		protected string m_JobAttr;
		protected Fix64 m_JobValue;
		protected int m_Buff;
		protected Fix64[] m_BuffValue;
		protected int m_SkillIndex;
		protected int m_SkillLevel;

		public int UnitId { get { Initialize(); return m_UnitId; } protected set { m_UnitId = value; } }
		public int Awaken { get { Initialize(); return m_Awaken; } protected set { m_Awaken = value; } }
		// 基础属性：生命、攻击、防御；三项百分比加成
		public Fix64[] BassValue { get { Initialize(); return m_BassValue; } protected set { m_BassValue = value; } }
		public Fix64 BassPer { get { Initialize(); return m_BassPer; } protected set { m_BassPer = value; } }
		// 职业属性
		public string JobAttr { get { Initialize(); return m_JobAttr; } protected set { m_JobAttr = value; } }
		public Fix64 JobValue { get { Initialize(); return m_JobValue; } protected set { m_JobValue = value; } }
		// 觉醒战斗效果（AwakenBuff_<Buff>）与参数
		public int Buff { get { Initialize(); return m_Buff; } protected set { m_Buff = value; } }
		public Fix64[] BuffValue { get { Initialize(); return m_BuffValue; } protected set { m_BuffValue = value; } }
		// 提升的技能序号（1为主技能）与所需等级（列名为推测）
		public int SkillIndex { get { Initialize(); return m_SkillIndex; } protected set { m_SkillIndex = value; } }
		public int SkillLevel { get { Initialize(); return m_SkillLevel; } protected set { m_SkillLevel = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			UnitId = QueryInt("UnitId");
			Awaken = QueryInt("Awaken");
			BassValue = QueryFix64ArrayS("BassValue");
			BassPer = QueryFix64("BassPer");
			JobAttr = QueryString("JobAttr");
			JobValue = QueryFix64("JobValue");
			Buff = QueryInt("Buff");
			BuffValue = QueryFix64ArrayS("BuffValue");
			SkillIndex = QueryInt("SkillIndex");
			SkillLevel = QueryInt("SkillLevel");
			return base.Initialize();
		}
	}
}
