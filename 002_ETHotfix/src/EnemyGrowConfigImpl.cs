/*
 * Holds one enemy growth row: a battle type plus fixed-point growth values for base stats, for
 * overall damage dealt and taken, and for per-role damage dealt and taken. Every getter triggers
 * Initialize, which on its first run reads all columns through the protected setters and then
 * defers to base.Initialize. GetValue lets callers fetch one of these values by a string key
 * instead of a property.
 */
using ETModel;

namespace ETHotfix
{
	public partial class EnemyGrowConfig : IConfig
	{
		/// <summary>
		/// BattleType is the row's own int column; inside this class the name refers to this
		/// property, not to the enum used by EnemyGrowConfigCategory.
		/// </summary>
		protected int m_BattleType;
		/// <summary>
		/// These stat fields carry a Grow suffix that GetValue keys leave off, so the key Hp reads
		/// HpGrow.
		/// </summary>
		protected Fix64 m_HpGrow;
		protected Fix64 m_AtnGrow;
		protected Fix64 m_IntGrow;
		protected Fix64 m_DefGrow;
		protected Fix64 m_ResGrow;
		protected Fix64 m_HitValueGrow;
		protected Fix64 m_DodgeValueGrow;
		/// <summary>
		/// From here on, fields have no Grow suffix, and GetValue uses their names as keys
		/// unchanged.
		/// </summary>
		protected Fix64 m_Damage;
		protected Fix64 m_DamageReduce;
		protected Fix64 m_SummonerFromReduce;
		protected Fix64 m_SummonerToDamage;
		protected Fix64 m_MageFromReduce;
		protected Fix64 m_MageToDamage;
		protected Fix64 m_ArcherFromReduce;
		protected Fix64 m_ArcherToDamage;
		protected Fix64 m_SupplyFromReduce;
		protected Fix64 m_SupplyToDamage;

		/// <summary>
		/// Each property runs Initialize before returning its field, so the first read of any
		/// property loads the whole row.
		/// </summary>
		public int BattleType { get { Initialize(); return m_BattleType; } protected set { m_BattleType = value; } }
		public Fix64 HpGrow { get { Initialize(); return m_HpGrow; } protected set { m_HpGrow = value; } }
		public Fix64 AtnGrow { get { Initialize(); return m_AtnGrow; } protected set { m_AtnGrow = value; } }
		public Fix64 IntGrow { get { Initialize(); return m_IntGrow; } protected set { m_IntGrow = value; } }
		public Fix64 DefGrow { get { Initialize(); return m_DefGrow; } protected set { m_DefGrow = value; } }
		public Fix64 ResGrow { get { Initialize(); return m_ResGrow; } protected set { m_ResGrow = value; } }
		public Fix64 HitValueGrow { get { Initialize(); return m_HitValueGrow; } protected set { m_HitValueGrow = value; } }
		public Fix64 DodgeValueGrow { get { Initialize(); return m_DodgeValueGrow; } protected set { m_DodgeValueGrow = value; } }
		public Fix64 Damage { get { Initialize(); return m_Damage; } protected set { m_Damage = value; } }
		public Fix64 DamageReduce { get { Initialize(); return m_DamageReduce; } protected set { m_DamageReduce = value; } }
		public Fix64 SummonerFromReduce { get { Initialize(); return m_SummonerFromReduce; } protected set { m_SummonerFromReduce = value; } }
		public Fix64 SummonerToDamage { get { Initialize(); return m_SummonerToDamage; } protected set { m_SummonerToDamage = value; } }
		public Fix64 MageFromReduce { get { Initialize(); return m_MageFromReduce; } protected set { m_MageFromReduce = value; } }
		public Fix64 MageToDamage { get { Initialize(); return m_MageToDamage; } protected set { m_MageToDamage = value; } }
		public Fix64 ArcherFromReduce { get { Initialize(); return m_ArcherFromReduce; } protected set { m_ArcherFromReduce = value; } }
		public Fix64 ArcherToDamage { get { Initialize(); return m_ArcherToDamage; } protected set { m_ArcherToDamage = value; } }
		public Fix64 SupplyFromReduce { get { Initialize(); return m_SupplyFromReduce; } protected set { m_SupplyFromReduce = value; } }
		public Fix64 SupplyToDamage { get { Initialize(); return m_SupplyToDamage; } protected set { m_SupplyToDamage = value; } }

		public EnemyGrowConfig()
		{
			this.m_HasBonus = false;
		}
		
		public override bool Initialize()
		{
			// Repeat calls return false without reading any column.
			if (this.m_Initialized)
			{
				return false;
			}
			
			// Column names match the property names one to one.
			BattleType = QueryInt("BattleType");
			HpGrow = QueryFix64("HpGrow");
			AtnGrow = QueryFix64("AtnGrow");
			IntGrow = QueryFix64("IntGrow");
			DefGrow = QueryFix64("DefGrow");
			ResGrow = QueryFix64("ResGrow");
			HitValueGrow = QueryFix64("HitValueGrow");
			DodgeValueGrow = QueryFix64("DodgeValueGrow");
			Damage = QueryFix64("Damage");
			DamageReduce = QueryFix64("DamageReduce");
			SummonerFromReduce = QueryFix64("SummonerFromReduce");
			SummonerToDamage = QueryFix64("SummonerToDamage");
			MageFromReduce = QueryFix64("MageFromReduce");
			MageToDamage = QueryFix64("MageToDamage");
			ArcherFromReduce = QueryFix64("ArcherFromReduce");
			ArcherToDamage = QueryFix64("ArcherToDamage");
			SupplyFromReduce = QueryFix64("SupplyFromReduce");
			SupplyToDamage = QueryFix64("SupplyToDamage");
			
			return base.Initialize();
		}
		
		public Fix64 GetValue(string type)
		{
			// Starts at Fix64.one, so an unknown or misspelled key returns one rather than zero or
			// an error; GetValue("Speed") gives 1.
			var value = Fix64.one;
			// Keys are case-sensitive exact matches, so "hp" falls through and returns the
			// default.
			switch (type)
			{
				// Stat keys drop the Grow suffix: "Hp" reads HpGrow and "DodgeValue" reads
				// DodgeValueGrow.
				case "Hp": value = HpGrow;break;
				case "Atn": value = AtnGrow;break;
				case "Int": value = IntGrow;break;
				case "Def": value = DefGrow;break;
				case "Res": value = ResGrow;break;
				case "HitValue": value = HitValueGrow;break;
				case "DodgeValue": value = DodgeValueGrow; break;
				// From here on, each key equals the name of the property it reads.
				case "Damage": value = Damage; break;
				case "DamageReduce": value = DamageReduce; break;
				case "SummonerFromReduce": value = SummonerFromReduce; break;
				case "SummonerToDamage": value = SummonerToDamage; break;
				case "MageFromReduce": value = MageFromReduce; break;
				case "MageToDamage": value = MageToDamage; break;
				case "ArcherFromReduce": value = ArcherFromReduce; break;
				case "ArcherToDamage": value = ArcherToDamage; break;
				case "SupplyFromReduce": value = SupplyFromReduce; break;
				case "SupplyToDamage": value = SupplyToDamage; break;
            }
			return value;
		}
	}
}
