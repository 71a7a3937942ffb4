/*
 * Describes a lazily parsed row of three columns: a bool IsSingle, a long Power and an int Storey.
 * No category class is defined in this file.
 */
using ETModel;

namespace  ETHotfix
{
    /// <summary>
    /// 跳层配置
    /// </summary>
	public class TrialTowerJumpConfig : IConfig
        {

        protected bool m_IsSingle;
		/// <summary>
		/// 是单次购买,IsSingle
		/// </summary>
		public bool IsSingle
		{
			get
			{
				this.Initialize();
				return m_IsSingle;
			}
			protected set
			{
				m_IsSingle = value;
			}
		}

		protected long m_Power;
		/// <summary>
		/// 战力,Power
		/// </summary>
		public long Power
		{
			get
			{
				this.Initialize();
				return m_Power;
			}
			protected set
			{
				m_Power = value;
			}
		}

		protected int m_Storey;
		/// <summary>
		/// 跳到层数,Storey
		/// </summary>
		public int Storey
		{
			get
			{
				this.Initialize();
				return m_Storey;
			}
			protected set
			{
				m_Storey = value;
			}
		}

		public TrialTowerJumpConfig()
		{
			m_HasBonus = false;
		}

		/// <summary>
		/// Once m_Initialized is set, this returns false. Otherwise it reads IsSingle with
		/// QueryBoolean, Power with QueryLong and Storey with QueryInt, then returns
		/// base.Initialize's result.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			this.IsSingle = base.QueryBoolean("IsSingle");
			this.Power = base.QueryLong("Power");
			this.Storey = base.QueryInt("Storey");
			return base.Initialize();
		}
	}
}
