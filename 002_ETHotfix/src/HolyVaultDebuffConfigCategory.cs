using ETModel;

#pragma warning disable CS1591

namespace ETHotfix
{
    /// <summary>
    /// Same attribute argument as the other categories in this set.
    /// </summary>
    [Config(-1073741568)]
    public class HolyVaultDebuffConfigCategory : ACategory<HolyVaultDebuffConfig>
    {
		/// <summary>
		/// Null until EndInit has run.
		/// </summary>
		public static HolyVaultDebuffConfigCategory Instance;

		public override System.Type ConfigType { get{ return typeof(HolyVaultDebuffConfig); } }

		public override string ConfigFile { get{ return "HolyVault/HolyVaultDebuffConfig"; } }
	
		/// <summary>
		/// Instance is published only after base.EndInit has completed.
		/// </summary>
		public override void EndInit()
		{
		    base.EndInit();
			Instance = this;
		}
    }

    /// <summary>
    /// Two difficulty parameters, each made of a comparison code and a Fix64 threshold.
    /// </summary>
    public class HolyVaultDebuffConfig: IConfig
    {
		
		#region Fields
				
		/// <summary>
		/// 难度参数1 判断 1 大于, 2 小于
		/// </summary>
		protected int m_Check1;
				
		/// <summary>
		/// 难度参数1 值
		/// </summary>
		protected Fix64 m_Value1;
				
		/// <summary>
		/// 难度参数2 判断
		/// </summary>
		protected int m_Check2;
				
		/// <summary>
		/// 难度参数2 值
		/// </summary>
		protected Fix64 m_Value2;
		
		#endregion

		#region Properties
		
		/// <summary>
		/// 难度参数1 判断 1 大于, 2 小于
		/// </summary>
		public int Check1 { get{ Initialize(); return m_Check1; } protected set{ m_Check1 = value; } }
				
		/// <summary>
		/// 难度参数1 值
		/// </summary>
		public Fix64 Value1 { get{ Initialize(); return m_Value1; } protected set{ m_Value1 = value; } }
				
		/// <summary>
		/// 难度参数2 判断
		/// </summary>
		public int Check2 { get{ Initialize(); return m_Check2; } protected set{ m_Check2 = value; } }
				
		/// <summary>
		/// 难度参数2 值
		/// </summary>
		public Fix64 Value2 { get{ Initialize(); return m_Value2; } protected set{ m_Value2 = value; } }
		
		#endregion
    	
    	public HolyVaultDebuffConfig()
    	{
			// No bonus columns in this row.
			m_HasBonus = false;
		}
		
		/// <summary>
		/// Loads all four columns on first access; later calls return false.
		/// </summary>
		public override bool Initialize()
		{
			if(m_Initialized)
				return false;

			Check1 = QueryInt("Check1");
			// The values are read as Fix64 instead of float; the comparison codes are plain ints.
			Value1 = QueryFix64("Value1");
			Check2 = QueryInt("Check2");
			Value2 = QueryFix64("Value2");
			
			return base.Initialize();
		}
    }
}
