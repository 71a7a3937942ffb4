/*
 * Indexes zodiac stele rows by step and gives each row a cumulative starting level. On
 * initialization the category walks the rows in the order dict.Foreach yields them. It stamps each
 * row with the running StepLv total through SetLevel, passes StepLv into that step's entry of
 * m_StepLevels, and appends the row to its step's list. GetStep turns a cumulative level back into
 * a step, and GetConfig picks the row inside a step whose starting Level covers a level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    [Config(-1073741568)]
    public class ZodiacSteleConfigCategory: ACategory<ZodiacSteleConfig>
    {
		// <summary>
		// MaxLevel: 所有阶加起来的最大级别
		// </summary>
		public int MaxLevel;

		private Dictionary<int, int> m_StepLevels;
		private Dictionary<int, List<ZodiacSteleConfig>> m_StepCfgs;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_StepLevels = new Dictionary<int, int>();
			m_StepCfgs = new Dictionary<int, List<ZodiacSteleConfig>>();
			dict.Foreach(theKey =>
			{
				var config = dict[theKey];
				m_StepLevels.TryGetValue(config.Step, out var star);
				// Level is stamped before MaxLevel grows, so it is where the row starts: rows with
				// StepLv 10, 10 and 20 get Levels 0, 10 and 20, leaving MaxLevel at 40.
				config.SetLevel(MaxLevel);
				CollectionHelper.AddValue(m_StepLevels, config.Step, config.StepLv);
				MaxLevel += config.StepLv;
				if (!m_StepCfgs.ContainsKey(config.Step))
				{
					m_StepCfgs.Add(config.Step, new List<ZodiacSteleConfig>());
				}
				m_StepCfgs[config.Step].Add(config);
			});
		}

		// <summary>
		// GetStep: 根据累计等级计算真实阶
		// </summary>
		public int GetStep(int level)
		{
			// Subtracts each step's amount, checking for a negative level before taking the next
			// step. With steps {1: 30, 2: 50}, level 29 gives 1 and level 30 gives 2, because 0 is
			// not below zero. A negative level or an empty map gives 0.
			var step = 0;
			foreach (var theItem in m_StepLevels)
			{
				if (level < 0) break;
				step = theItem.Key;
				level -= theItem.Value;
			}
			return step;
		}

		public List<ZodiacSteleConfig> GetConfigs(int step)
		{
			// An unknown step gets a fresh empty list that is not stored.
			if (m_StepCfgs.TryGetValue(step, out var value))
				return value;
			return new List<ZodiacSteleConfig>();
		}

		public ZodiacSteleConfig GetConfig(int step, int level)
		{
			// Throws KeyNotFoundException for an unknown step. Returns the row before the first
			// one whose Level exceeds level, so level must be at least the first row's Level. With
			// Levels 0, 10 and 20, level 15 returns the row at 10, and level 25 falls through to
			// the last row.
			var cfgs = m_StepCfgs[step];
			for (int i = 0,count=cfgs.Count; i < count; i++)
			{
				if (cfgs[i].Level > level)
				{
					return cfgs[i - 1];
				}
			}
			return cfgs.Last();
		}

		public override Type ConfigType
		{
			get { return typeof(ZodiacSteleConfig); }
		}

		public override string ConfigFile
		{
			get { return "ZodiacSteleConfig"; }
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		public static ZodiacSteleConfigCategory Instance;
	}

	public class ZodiacSteleConfig: IConfig
	{
		protected string m_Name;
		/// <summary>
		/// Each getter calls Initialize first, so reading any property parses the whole row. The
		/// protected setters write the fields directly, so Initialize can assign properties without
		/// re-entering itself.
		/// </summary>
		public string Name
		{
			get
			{
				Initialize();
				return m_Name;
			}
			protected set
			{
				m_Name = value;
			}
		}

		protected int m_Step;
		public int Step
		{
			get
			{
				Initialize();
				return m_Step;
			}
			protected set
			{
				m_Step = value;
			}
		}

		protected int m_Star;
		public int Star
		{
			get
			{
				Initialize();
				return m_Star;
			}
			protected set
			{
				m_Star = value;
			}
		}

		protected string m_Icon;
		public string Icon
		{
			get
			{
				Initialize();
				return m_Icon;
			}
			protected set
			{
				m_Icon = value;
			}
		}

		protected ZodiacType m_Type;
		public ZodiacType Type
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

		protected int m_StepLv;
		public int StepLv
		{
			get
			{
				Initialize();
				return m_StepLv;
			}
			protected set
			{
				m_StepLv = value;
			}
		}

		protected int m_Group; public int Group
		{
			get
			{
				Initialize();
				return m_Group;
			}
			protected set { m_Group = value; }
		}

		public ZodiacSteleConfig()
		{
			m_HasBonus = false;
		}

		///<summary>
		///Initialize 通过解析配置获得属性
		///</summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			Name = QueryString("Name");
			Step = QueryInt("Step");
			Star = QueryInt("Star");
			Icon = QueryString("Icon");
			Type = QueryEnum<ZodiacType>("Type");
			StepLv = QueryInt("StepLv");
			Group = QueryInt("Group");
            return base.Initialize();
		}

		///<summary>
		///Level: 级别
		///</summary>
		public int Level { get; private set; }
		
		/// <summary>
		/// Only the category sets this; Initialize does not parse Level.
		/// </summary>
		public void SetLevel(int lv)
		{
			Level = lv;
		}
	}
}
