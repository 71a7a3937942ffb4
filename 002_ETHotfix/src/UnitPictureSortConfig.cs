/*
 * Loads "Unit/UnitPictureSortConfig" into rows of two integer columns, Sort1 and Sort2. The
 * category publishes itself as Instance after base.EndInit, and each row reads both columns on its
 * first getter call.
 */
using System;
using ETModel;

namespace  ETHotfix
{
	
	[ConfigAttribute(-1073741568)]
	public class UnitPictureSortConfigCategory : ACategory<UnitPictureSortConfig>
	{
		
		public static UnitPictureSortConfigCategory Instance;
		
		public override Type ConfigType
		{
			get
			{
				return typeof(UnitPictureSortConfig);
			}
		}
		
		public override string ConfigFile
		{
			get
			{
				return "Unit/UnitPictureSortConfig";
			}
		}
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class UnitPictureSortConfig : IConfig
        {

		protected int m_Sort1;
		/// <summary>
		/// 排序1,Sort1
		/// </summary>
		public int Sort1
		{
			get
			{
				this.Initialize();
				return m_Sort1;
			}
			protected set
			{
				m_Sort1 = value;
			}
		}

		protected int m_Sort2;
		/// <summary>
		/// 排序2,Sort2
		/// </summary>
		public int Sort2
		{
			get
			{
				this.Initialize();
				return m_Sort2;
			}
			protected set
			{
				m_Sort2 = value;
			}
		}

		public UnitPictureSortConfig()
		{
			m_HasBonus = false;
		}

		/// <summary>
		/// Once m_Initialized is set, this returns false; otherwise it reads Sort1 and then Sort2
		/// with QueryInt and returns base.Initialize's result.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			this.Sort1 = base.QueryInt("Sort1");
			this.Sort2 = base.QueryInt("Sort2");
			return base.Initialize();
		}
	}
}
