/*
 * Holds one cup vote reward row: a vote count and three bonus id and count pairs, loaded lazily.
 * Each getter calls Initialize first, which reads the seven columns through QueryInt once and then
 * returns the base result. The class derives straight from IConfig rather than from a rank or shop
 * base.
 */
using ETModel;

namespace ETHotfix
{
	public class ZoneDestinyArenaCupVoteConfig : IConfig
	{
        #region 属性
		protected int m_VoteCount;

		protected int m_BonusId1;

		protected int m_BonusNum1;

		protected int m_BonusId2;

		protected int m_BonusNum2;

		protected int m_BonusId3;

		protected int m_BonusNum3;

        #endregion

		/// <summary>
		/// VoteCount
		/// </summary>
		public int VoteCount 
		{ 
			get 
			{
				Initialize();
				return m_VoteCount;
			}
			protected set => m_VoteCount = value; 
		} 
		
		/// <summary>
		/// BonusId1
		/// </summary>
		public int BonusId1 
		{ 
			get 
			{
				Initialize();
				return m_BonusId1;
			}
			protected set => m_BonusId1 = value; 
		} 
		
		/// <summary>
		/// BonusNum1
		/// </summary>
		public int BonusNum1 
		{ 
			get 
			{
				Initialize();
				return m_BonusNum1;
			}
			protected set => m_BonusNum1 = value; 
		} 
		
		/// <summary>
		/// BonusId2
		/// </summary>
		public int BonusId2 
		{ 
			get 
			{
				Initialize();
				return m_BonusId2;
			}
			protected set => m_BonusId2 = value; 
		} 
		
		/// <summary>
		/// BonusNum2
		/// </summary>
		public int BonusNum2 
		{ 
			get 
			{
				Initialize();
				return m_BonusNum2;
			}
			protected set => m_BonusNum2 = value; 
		} 
		
		/// <summary>
		/// BonusId3
		/// </summary>
		public int BonusId3 
		{ 
			get 
			{
				Initialize();
				return m_BonusId3;
			}
			protected set => m_BonusId3 = value; 
		} 
		
		/// <summary>
		/// BonusNum3
		/// </summary>
		public int BonusNum3 
		{ 
			get 
			{
				Initialize();
				return m_BonusNum3;
			}
			protected set => m_BonusNum3 = value; 
		} 
		
		public ZoneDestinyArenaCupVoteConfig()
		{
			// Sets the base flag m_HasBonus to true.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// Returns false on repeat calls, so the stored values are kept.
			if (m_Initialized) return false;
			// Assigned through setters that only store the value. A getter here would call
			// Initialize again before loading ends.
			VoteCount = QueryInt("VoteCount");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			BonusId3 = QueryInt("BonusId3");
			BonusNum3 = QueryInt("BonusNum3");
			// On the first load, the base Initialize decides the return value.
			return base.Initialize();
		}
    }

}
