/*
 * Loads the theme pool table from the client config file Theme/ThemePoolConfig and keeps the
 * loaded category in a static Instance. Each row reads its cells lazily: every getter first calls
 * Initialize. Initialize fills all fields in one pass and returns false on later calls. So the
 * first read of any property loads the whole row, and the protected setters are used only by that
 * pass.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// Registered under ConfigType.Client, while the theme tables beside it are marked
	/// ConfigType.Config.
	/// </summary>
	[Config((int)ETModel.ConfigType.Client)]
	public class ThemePoolConfigCategory : ACategory<ThemePoolConfig>
	{
		public static ThemePoolConfigCategory Instance;

		public override string ConfigFile => "Theme/ThemePoolConfig";

		public override void EndInit()
		{
			base.EndInit();
			// Instance is assigned only after base.EndInit, so code reading it while loading is
			// still under way sees the earlier value.
			Instance = this;
		}
	}

	/// <summary>
	/// One theme kind: the tables, entity and handler its themed events use, its limits and its
	/// step, which a ThemesConfig row falls back to where its own cells are empty.
	/// </summary>
	public class ThemePoolConfig : IConfig
	{
		protected string m_Name;
		protected string m_Desc;
		protected string m_Entity;
		protected string m_Handler;
		protected string m_AreaHandler;
		protected string m_ZoneHandler;
		/// <summary>
		/// Config to Config4 and Task hold table names as raw strings; nothing here checks that
		/// they name an existing table.
		/// </summary>
		protected string m_Config;
		protected string m_Config2;
		protected string m_Config3;
		protected string m_Config4;
		protected string m_Task;
		/// <summary>
		/// Read with QueryIntArrayS, so one cell can list several item ids.
		/// </summary>
		protected int[] m_Items;
		protected int m_RankType;
		protected int m_ZoneDays;
		protected int m_DistDays;
		protected int m_Step;
		/// <summary>
		/// Step is counted in StepUnit, which QueryEnum parses from the cell text.
		/// </summary>
		protected TimeUnitType m_StepUnit;
		protected bool m_NoRankTime;

		public string Name { get { Initialize(); return m_Name; } protected set => m_Name = value; }
		public string Desc { get { Initialize(); return m_Desc; } protected set => m_Desc = value; }
		public string Entity { get { Initialize(); return m_Entity; } protected set => m_Entity = value; }
		public string Handler { get { Initialize(); return m_Handler; } protected set => m_Handler = value; }
		/// <summary>
		/// 区域服、战区服的处理者类名（同 Handler；没有时该服不处理这个主题）
		/// </summary>
		public string AreaHandler { get { Initialize(); return m_AreaHandler; } protected set => m_AreaHandler = value; }
		public string ZoneHandler { get { Initialize(); return m_ZoneHandler; } protected set => m_ZoneHandler = value; }
		public string Config { get { Initialize(); return m_Config; } protected set => m_Config = value; }
		public string Config2 { get { Initialize(); return m_Config2; } protected set => m_Config2 = value; }
		public string Config3 { get { Initialize(); return m_Config3; } protected set => m_Config3 = value; }
		public string Config4 { get { Initialize(); return m_Config4; } protected set => m_Config4 = value; }
		public string Task { get { Initialize(); return m_Task; } protected set => m_Task = value; }
		public int[] Items { get { Initialize(); return m_Items; } protected set => m_Items = value; }
		public int RankType { get { Initialize(); return m_RankType; } protected set => m_RankType = value; }
		public int ZoneDays { get { Initialize(); return m_ZoneDays; } protected set => m_ZoneDays = value; }
		public int DistDays { get { Initialize(); return m_DistDays; } protected set => m_DistDays = value; }
		public int Step { get { Initialize(); return m_Step; } protected set => m_Step = value; }
		public TimeUnitType StepUnit { get { Initialize(); return m_StepUnit; } protected set => m_StepUnit = value; }
		/// <summary>
		/// 排行分数不带时间（RankingTheme、AreaRankingTheme 存原始分数）；列名取自调用处
		/// </summary>
		public bool NoRankTime { get { Initialize(); return m_NoRankTime; } protected set => m_NoRankTime = value; }

		public override bool Initialize()
		{
			// Later calls stop here, so each column is queried once per row whichever property is
			// read first.
			if (m_Initialized) return false;
			Name = QueryString("Name");
			Desc = QueryString("Desc");
			Entity = QueryString("Entity");
			Handler = QueryString("Handler");
			AreaHandler = QueryString("AreaHandler");
			ZoneHandler = QueryString("ZoneHandler");
			Config = QueryString("Config");
			Config2 = QueryString("Config2");
			Config3 = QueryString("Config3");
			Config4 = QueryString("Config4");
			Task = QueryString("Task");
			Items = QueryIntArrayS("Items");
			// RankType feeds Theme_Rank.Support, which needs it above 0 before any score is
			// ranked.
			RankType = QueryInt("RankType");
			ZoneDays = QueryInt("ZoneDays");
			DistDays = QueryInt("DistDays");
			Step = QueryInt("Step");
			StepUnit = QueryEnum<TimeUnitType>("StepUnit");
			NoRankTime = QueryBoolean("NoRankTime");
			// The base call comes after every column of this row has been read.
			return base.Initialize();
		}
	}
}
