/*
 * Holds one row of part-ex data: a unit id, a sort order, an unlock level, a weight and three
 * boolean flags. All of them are loaded lazily on the first property read.
 */
using ETModel;

namespace ETHotfix
{
	public class PartExConfig: IConfig
	{
		protected int m_UnitId;
		public int UnitId
		{
			get
			{
				Initialize();
				return m_UnitId;
			}
			protected set
			{
				m_UnitId = value;
			}
		}
		protected int m_Sort;
		public int Sort
		{
			get
			{
				Initialize();
				return m_Sort;
			}
			protected set
			{
				m_Sort = value;
			}
		}
		protected int m_UnlockLevel;
		public int UnlockLevel
		{
			get
			{
				Initialize();
				return m_UnlockLevel;
			}
			protected set
			{
				m_UnlockLevel = value;
			}
		}
		protected int m_Weight;
		public int Weight
		{
			get
			{
				Initialize();
				return m_Weight;
			}
			protected set
			{
				m_Weight = value;
			}
		}
		protected bool m_IsDefault;
		public bool IsDefault
		{
			get
			{
				Initialize();
				return m_IsDefault;
			}
			protected set
			{
				m_IsDefault = value;
			}
		}
		protected bool m_InPool;
		public bool InPool
		{
			get
			{
				Initialize();
				return m_InPool;
			}
			protected set
			{
				m_InPool = value;
			}
		}
		protected bool m_Disable;
		public bool Disable
		{
			get
			{
				Initialize();
				return m_Disable;
			}
			protected set
			{
				m_Disable = value;
			}
		}
		/// <summary>
		/// m_HasBonus is false because this row has no bonus pairs.
		/// </summary>
		public PartExConfig(): base()
		{
			m_HasBonus = false;
		}

		
		/// <summary>
		/// Values go in through the property setters, which only store into the fields and never
		/// call Initialize, so assigning here does not recurse. The three flags come from
		/// QueryBoolean and the other four values from QueryInt.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized) {
				return false;
			}
			
			UnitId = QueryInt("UnitId");
			Sort = QueryInt("Sort");
			UnlockLevel = QueryInt("UnlockLevel");
			Weight = QueryInt("Weight");
			IsDefault = QueryBoolean("IsDefault");
			InPool = QueryBoolean("InPool");
			Disable = QueryBoolean("Disable");
			return base.Initialize();
		}
	}
}
