/*
 * Holds one row of an attribute-to-power table: an attribute name, a Fix64 power coefficient and
 * four bool flags. Each public getter calls Initialize first, so the row's columns are read by
 * column name the first time any property is touched. The setters are protected and are written
 * only from Initialize.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 战力
	/// </summary>
	public class AttrPowerConfig : IConfig
	{
		protected string m_Attr;
		protected Fix64 m_Power;
		protected bool m_Armor;
		protected bool m_Army;
		protected bool m_Turret;
		protected bool m_Hero;

		/// <summary>
		/// Attr
		/// </summary>
		public string Attr
		{			
			get
			{
				Initialize();
				return m_Attr;
			}
			protected set { m_Attr = value; }
		}
		/// <summary>
		/// Power
		/// </summary>
		public Fix64 Power
		{			
			get
			{
				Initialize();
				return m_Power;
			}
			protected set { m_Power = value; }
		}
		/// <summary>
		/// Armor
		/// </summary>
		public bool Armor
		{			
			get
			{
				Initialize();
				return m_Armor;
			}
			protected set { m_Armor = value; }
		}
		/// <summary>
		/// Army
		/// </summary>
		public bool Army
		{			
			get
			{
				Initialize();
				return m_Army;
			}
			protected set { m_Army = value; }
		}
		/// <summary>
		/// Turret
		/// </summary>
		public bool Turret
		{			
			get
			{
				Initialize();
				return m_Turret;
			}
			protected set { m_Turret = value; }
		}
		/// <summary>
		/// Hero
		/// </summary>
		public bool Hero
		{			
			get
			{
				Initialize();
				return m_Hero;
			}
			protected set { m_Hero = value; }
		}

		public AttrPowerConfig()
		{
			// Clears the inherited m_HasBonus flag when the row is constructed, before any column
			// is read.
			m_HasBonus = false;
		}

		public override bool Initialize()
		{
			// Once m_Initialized is set, later getter calls return here without querying the
			// columns again.
			if (m_Initialized)
				return false;
			Attr = QueryString("Attr");
			Power = QueryFix64("Power");
			Armor = QueryBoolean("Armor");
			Army = QueryBoolean("Army");
			Turret = QueryBoolean("Turret");
			Hero = QueryBoolean("Hero");
			return base.Initialize();
		}
	}
}
