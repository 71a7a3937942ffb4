/*
 * Binds a table of drill-activity rows to its data file and exposes the loaded table through a
 * static Instance; each row holds a group number and an enabled flag. Rows fill their fields
 * lazily: the first read of any property runs Initialize, which pulls both columns by name.
 */
using ETModel;

#pragma warning disable CS1591

namespace ETHotfix
{
    [Config(-1073741568)]
    public class HeroDrillActivityConfigCategory : ACategory<HeroDrillActivityConfig>
    {
		public static HeroDrillActivityConfigCategory Instance;

		public override System.Type ConfigType { get{ return typeof(HeroDrillActivityConfig); } }

		public override string ConfigFile { get{ return "Theme/HeroDrillActivityConfig"; } }
	
		public override void EndInit()
		{
		    base.EndInit();
			// Set only after base.EndInit returns; until then the static keeps its default null.
			Instance = this;
		}
    }

    public class HeroDrillActivityConfig: IConfig
    {
		
		#region Fields
				
		/// <summary>
		/// 分组
		/// </summary>
		protected int m_Group;
				
		/// <summary>
		/// 是否开启
		/// </summary>
		protected bool m_Enabled;
		
		#endregion

		#region Properties
		
		/// <summary>
		/// 分组
		/// </summary>
		public int Group { get{ Initialize(); return m_Group; } protected set{ m_Group = value; } }
				
		/// <summary>
		/// 是否开启
		/// </summary>
		public bool Enabled { get{ Initialize(); return m_Enabled; } protected set{ m_Enabled = value; } }
		
		#endregion
    	
    	public HeroDrillActivityConfig()
    	{
			m_HasBonus = false;
		}
		
		public override bool Initialize()
		{
			if(m_Initialized)
				return false;

			Group = QueryInt("Group");
			Enabled = QueryBoolean("Enabled");
			
			return base.Initialize();
		}
    }
}
