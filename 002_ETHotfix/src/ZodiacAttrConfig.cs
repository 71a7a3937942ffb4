/*
 * Config rows for zodiac attribute levels, with a lookup by group and level. After loading,
 * OnInitialized indexes every row into m_Groups, a map from group to a map from level to row;
 * GetConfig and GetGroupMaxLevel call the category's Initialize before reading it. Each row parses
 * its columns lazily on the first property read and turns the multi-attribute columns into
 * AttrInfo entries.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The levels of the zodiac attribute groups (ZodiacConfig.Group): what a level costs, the
	/// attributes and skill it gives.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ZodiacAttrConfigCategory : ACategory<ZodiacAttrConfig>
	{
		public static ZodiacAttrConfigCategory Instance;

		/// <summary>
		/// Outer key Group, inner key Level; example: rows (group 2, level 1) and (group 2, level
		/// 3) give m_Groups[2] holding levels 1 and 3.
		/// </summary>
		protected Dictionary<int, Dictionary<int, ZodiacAttrConfig>> m_Groups;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Groups = new Dictionary<int, Dictionary<int, ZodiacAttrConfig>>();
			foreach (ZodiacAttrConfig config in dict.Values)
			{
				if (!m_Groups.TryGetValue(config.Group, out var levels))
				{
					levels = new Dictionary<int, ZodiacAttrConfig>();
					m_Groups.Add(config.Group, levels);
				}
				// Assigned by indexer rather than Add, so two rows with the same group and level
				// do not throw; the one enumerated last replaces the earlier.
				levels[config.Level] = config;
			}
		}

		/// <summary>
		/// The row of a group's level, or null.
		/// </summary>
		public ZodiacAttrConfig GetConfig(int group, int level)
		{
			Initialize();
			// A group without rows gives null here without touching any inner map; a known group
			// leaves the level lookup to the GetValue extension.
			return m_Groups.TryGetValue(group, out var levels) ? levels.GetValue(level) : null;
		}

		/// <summary>
		/// The highest level of a group (0 without rows).
		/// </summary>
		public int GetGroupMaxLevel(int group)
		{
			Initialize();
			// Starting at 0 makes a group without rows, or one whose levels are all 0 or below,
			// report 0. Levels need not be contiguous: levels {1, 3, 2} give 3.
			int max = 0;
			if (m_Groups.TryGetValue(group, out var levels))
			{
				foreach (int level in levels.Keys)
				{
					if (level > max)
						max = level;
				}
			}
			return max;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public partial class ZodiacAttrConfig : IConfig
	{
		protected int m_Group;
		protected int m_Level;
		protected int m_Gold;
		protected int m_CostItem;
		protected int m_CostNum;
		protected int m_Task;
		protected int m_TaskNum;
		protected string m_Skill;
		protected int m_Cond;
		protected List<AttrInfo> m_Infos;

		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		// 升到该级的消耗：金币与道具
		public int Gold { get { Initialize(); return m_Gold; } protected set { m_Gold = value; } }
		public int CostItem { get { Initialize(); return m_CostItem; } protected set { m_CostItem = value; } }
		public int CostNum { get { Initialize(); return m_CostNum; } protected set { m_CostNum = value; } }
		// 升到该级需完成的任务（0为无）
		public int Task { get { Initialize(); return m_Task; } protected set { m_Task = value; } }
		// 任务需达到的进度（列名为推测，如其它任务表的 Times）
		public int TaskNum { get { Initialize(); return m_TaskNum; } protected set { m_TaskNum = value; } }
		public string Skill { get { Initialize(); return m_Skill; } protected set { m_Skill = value; } }
		// 技能生效的职业或单位类型（AttrType.GetEnumType）
		public int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
		// 属性：Attr1/AttrValue1… 成对（整数属性原值，其余为百分数）
		public List<AttrInfo> Infos { get { Initialize(); return m_Infos; } protected set { m_Infos = value; } }

		/// <summary>
		/// Every getter calls this, so columns are stored only through the protected setters, which
		/// write the fields without calling back in.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			Level = QueryInt("Level");
			Gold = QueryInt("Gold");
			CostItem = QueryInt("CostItem");
			CostNum = QueryInt("CostNum");
			Task = QueryInt("Task");
			TaskNum = QueryInt("TaskNum");
			Skill = QueryString("Skill");
			Cond = QueryInt("Cond");
			// Each key/value pair from MultiAttrConfigHelper.BuildReadOnlyMulti becomes one
			// AttrInfo, kept in the helper's enumeration order; the list is built locally and
			// assigned to Infos once it is complete.
			var infos = new List<AttrInfo>();
			foreach (var kv in MultiAttrConfigHelper.BuildReadOnlyMulti(this))
			{
				infos.Add(AttrInfo.Create(kv.Key, kv.Value));
			}
			Infos = infos;
			return base.Initialize();
		}
	}
}
