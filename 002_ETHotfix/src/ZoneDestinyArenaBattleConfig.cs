/*
 * Holds one destiny arena battle row with the integers Max, Min, Item, Win and Lost, loaded
 * lazily. Each getter calls Initialize, which reads all five columns through QueryInt once and
 * then defers to the base.
 */
using ETModel;

namespace ETHotfix
{
	public class ZoneDestinyArenaBattleConfig : IConfig
	{
        #region 属性
		protected int m_Max;

		protected int m_Min;

		protected int m_Item;

		protected int m_Win;

		protected int m_Lost;

        #endregion

		/// <summary>
		/// Max
		/// </summary>
		public int Max 
		{ 
			get 
			{
				Initialize();
				return m_Max;
			}
			protected set => m_Max = value; 
		} 
		
		/// <summary>
		/// Min
		/// </summary>
		public int Min 
		{ 
			get 
			{
				Initialize();
				return m_Min;
			}
			protected set => m_Min = value; 
		} 
		
		/// <summary>
		/// Item
		/// </summary>
		public int Item 
		{ 
			get 
			{
				Initialize();
				return m_Item;
			}
			protected set => m_Item = value; 
		} 
		
		/// <summary>
		/// Win
		/// </summary>
		public int Win 
		{ 
			get 
			{
				Initialize();
				return m_Win;
			}
			protected set => m_Win = value; 
		} 
		
		/// <summary>
		/// Lost
		/// </summary>
		public int Lost 
		{ 
			get 
			{
				Initialize();
				return m_Lost;
			}
			protected set => m_Lost = value; 
		} 
		
		public ZoneDestinyArenaBattleConfig()
		{
			// Unlike the rank and shop rows in this namespace, this row type sets m_HasBonus to
			// false.
			m_HasBonus = false;
		}

		public override bool Initialize()
		{
			// Repeat calls return false without reading the columns again.
			if (m_Initialized) return false;
			// The setters only store the value, so loading does not re-enter Initialize.
			Max = QueryInt("Max");
			Min = QueryInt("Min");
			Item = QueryInt("Item");
			Win = QueryInt("Win");
			Lost = QueryInt("Lost");
			return base.Initialize();
		}
    }

}
