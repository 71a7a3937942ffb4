/*
 * Describes the stages of a hero drill. Each row ties a hero and a stage order to display text,
 * the two sides' levels, map, random seed, battle duration, holy item level, rule lists for each
 * side and a playback start time. The category names the file under Theme and exposes the loaded
 * table through Instance after EndInit. Every property getter first calls Initialize, which on its
 * first run reads each column by name and stores it through the protected setters; later calls
 * return false at once.
 */
using ETModel;

#pragma warning disable CS1591

namespace ETHotfix
{
    [Config(-1073741568)]
    public class HeroDrillItemConfigCategory : ACategory<HeroDrillItemConfig>
    {
		public static HeroDrillItemConfigCategory Instance;

		public override System.Type ConfigType { get{ return typeof(HeroDrillItemConfig); } }

		public override string ConfigFile { get{ return "Theme/HeroDrillItemConfig"; } }
	
		public override void EndInit()
		{
		    base.EndInit();
			Instance = this;
		}
    }

    public class HeroDrillItemConfig: IConfig
    {
		
		#region Fields
				
		/// <summary>
		/// 英雄
		/// </summary>
		protected int m_Hero;
				
		/// <summary>
		/// 关卡
		/// </summary>
		protected int m_Order;
				
		/// <summary>
		/// 名称
		/// </summary>
		protected string m_Name;
				
		/// <summary>
		/// 描述
		/// </summary>
		protected string m_Desc;
				
		/// <summary>
		/// 图标
		/// </summary>
		protected string m_Icon;
				
		/// <summary>
		/// 我方等级
		/// </summary>
		protected int m_SelfLevel;
				
		/// <summary>
		/// 敌军等级
		/// </summary>
		protected int m_EnemyLevel;
				
		/// <summary>
		/// 地图编号
		/// </summary>
		protected int m_Map;
				
		/// <summary>
		/// 随机种子
		/// </summary>
		protected int m_Seed;
				
		/// <summary>
		/// 战斗时长
		/// </summary>
		protected int m_Duration;
				
		/// <summary>
		/// 圣物等级
		/// </summary>
		protected int m_HolyLevel;
				
		/// <summary>
		/// Rules for our own side, parsed from the SelfRules column by QueryDataArrayS into an
		/// array of DData entries.
		/// </summary>
		protected DData[] m_SelfRules;
				
		/// <summary>
		/// Counterpart of m_SelfRules for the enemy side, read from the EnemyRules column.
		/// </summary>
		protected DData[] m_EnemyRules;
				
		/// <summary>
		/// 回放开始时间
		/// </summary>
		protected int m_PlaybackStartTime;
		
		#endregion

		#region Properties
		
		/// <summary>
		/// 英雄
		/// </summary>
		public int Hero { get{ Initialize(); return m_Hero; } protected set{ m_Hero = value; } }
				
		/// <summary>
		/// 关卡
		/// </summary>
		public int Order { get{ Initialize(); return m_Order; } protected set{ m_Order = value; } }
				
		/// <summary>
		/// 名称
		/// </summary>
		public string Name { get{ Initialize(); return m_Name; } protected set{ m_Name = value; } }
				
		/// <summary>
		/// 描述
		/// </summary>
		public string Desc { get{ Initialize(); return m_Desc; } protected set{ m_Desc = value; } }
				
		/// <summary>
		/// 图标
		/// </summary>
		public string Icon { get{ Initialize(); return m_Icon; } protected set{ m_Icon = value; } }
				
		/// <summary>
		/// 我方等级
		/// </summary>
		public int SelfLevel { get{ Initialize(); return m_SelfLevel; } protected set{ m_SelfLevel = value; } }
				
		/// <summary>
		/// 敌军等级
		/// </summary>
		public int EnemyLevel { get{ Initialize(); return m_EnemyLevel; } protected set{ m_EnemyLevel = value; } }
				
		/// <summary>
		/// 地图编号
		/// </summary>
		public int Map { get{ Initialize(); return m_Map; } protected set{ m_Map = value; } }
				
		/// <summary>
		/// 随机种子
		/// </summary>
		public int Seed { get{ Initialize(); return m_Seed; } protected set{ m_Seed = value; } }
				
		/// <summary>
		/// 战斗时长
		/// </summary>
		public int Duration { get{ Initialize(); return m_Duration; } protected set{ m_Duration = value; } }
				
		/// <summary>
		/// 圣物等级
		/// </summary>
		public int HolyLevel { get{ Initialize(); return m_HolyLevel; } protected set{ m_HolyLevel = value; } }
				
		/// <summary>
		/// Returns the array reference held by the field itself, so a caller that changes its
		/// elements changes them for every later reader of this row.
		/// </summary>
		public DData[] SelfRules { get{ Initialize(); return m_SelfRules; } protected set{ m_SelfRules = value; } }
				
		public DData[] EnemyRules { get{ Initialize(); return m_EnemyRules; } protected set{ m_EnemyRules = value; } }
				
		/// <summary>
		/// 回放开始时间
		/// </summary>
		public int PlaybackStartTime { get{ Initialize(); return m_PlaybackStartTime; } protected set{ m_PlaybackStartTime = value; } }
		
		#endregion
    	
    	public HeroDrillItemConfig()
    	{
			// Rows of this table carry no bonus, so m_HasBonus is false.
			m_HasBonus = false;
		}
		
		/// <summary>
		/// Columns are read in the listed order, and each value goes through a protected setter
		/// that writes straight to its field without calling Initialize again, so the loading does
		/// not recurse.
		/// </summary>
		public override bool Initialize()
		{
			if(m_Initialized)
				return false;

			Hero = QueryInt("Hero");
			Order = QueryInt("Order");
			Name = QueryString("Name");
			Desc = QueryString("Desc");
			Icon = QueryString("Icon");
			SelfLevel = QueryInt("SelfLevel");
			EnemyLevel = QueryInt("EnemyLevel");
			Map = QueryInt("Map");
			Seed = QueryInt("Seed");
			Duration = QueryInt("Duration");
			HolyLevel = QueryInt("HolyLevel");
			SelfRules = QueryDataArrayS("SelfRules");
			EnemyRules = QueryDataArrayS("EnemyRules");
			PlaybackStartTime = QueryInt("PlaybackStartTime");
			
			// On a first run the method returns whatever base.Initialize returns.
			return base.Initialize();
		}
    }
}
