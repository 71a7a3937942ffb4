/*
 * Throne fetter table: the category loads ThroneFetterConfig rows from "Throne/ThroneFetterConfig"
 * and publishes Instance after EndInit, and each row lazily reads its single Group column the
 * first time it is accessed.
 */
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class ThroneFetterConfigCategory : ACategory<ThroneFetterConfig>
	{
		public static ThroneFetterConfigCategory Instance;
		
		public override System.Type ConfigType
		{
			get
			{
				return typeof(ThroneFetterConfig);
			}
		}
		
		public override string ConfigFile
		{
			get
			{
				return "Throne/ThroneFetterConfig";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
	
    public class ThroneFetterConfig : IConfig
    {
					// 神匣解锁卡牌半人组合
					protected int[] m_Group;


		/// <summary>
		/// 神匣解锁卡牌半人组合
		/// </summary>
		public  int[] Group
		{
			get
			{
				Initialize();

				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}

		
		public ThroneFetterConfig() {
			// Unlike the wish-draw rows, this row type sets m_HasBonus to false.
			m_HasBonus = false;
		}
		
		public override bool Initialize() {
			if (m_Initialized) { return false; }
			
			// QueryIntArrayS supplies the int array stored in Group.
			Group = base.QueryIntArrayS("Group");
			return base.Initialize();
		}
    }
}
