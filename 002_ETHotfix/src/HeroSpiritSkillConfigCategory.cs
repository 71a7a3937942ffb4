/*
 * Binds the hero spirit skill table, whose rows hold only an integer array Needs, to a file with
 * no folder prefix, and sets Instance after EndInit. Needs is parsed by QueryIntArrayS on the
 * first property read.
 */
using ETModel;

#pragma warning disable CS1591

namespace ETHotfix
{
    [Config(-1073741568)]
    public class HeroSpiritSkillConfigCategory : ACategory<HeroSpiritSkillConfig>
    {
		public static HeroSpiritSkillConfigCategory Instance;

		public override System.Type ConfigType { get{ return typeof(HeroSpiritSkillConfig); } }

		public override string ConfigFile { get{ return "HeroSpiritSkillConfig"; } }
	
		public override void EndInit()
		{
		    base.EndInit();
			Instance = this;
		}
    }

    public class HeroSpiritSkillConfig: IConfig
    {
		
		#region Fields
				
		protected int[] m_Needs;
		
		#endregion

		#region Properties
		
		public int[] Needs { get{ Initialize(); return m_Needs; } protected set{ m_Needs = value; } }
		
		#endregion
    	
    	public HeroSpiritSkillConfig()
    	{
			m_HasBonus = false;
		}
		
		public override bool Initialize()
		{
			if(m_Initialized)
				return false;

			// The only column this row reads.
			Needs = QueryIntArrayS("Needs");
			
			return base.Initialize();
		}
    }
}
