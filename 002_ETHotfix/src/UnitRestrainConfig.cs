/*
 * Holds one restraint row pairing a Race with the race it restrains. Both are parsed as UnitRace
 * values from columns of the same names on first property access, through Initialize.
 */
namespace ETHotfix
{
	using ETModel;

	public class UnitRestrainConfig: IConfig
	{
		protected UnitRace m_Race;
		protected UnitRace m_Restrain;

		public UnitRace Race
		{
			get
			{
				Initialize();
				return this.m_Race;
			}

			protected set
			{
				this.m_Race = value;
			}
		}

		public UnitRace Restrain
		{
			get
			{
				Initialize();
				return this.m_Restrain;
			}

			protected set
			{
				this.m_Restrain = value;
			}
		}

		public UnitRestrainConfig()
		{
			this.m_HasBonus = false;
		}

		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			this.Race = this.QueryEnum<UnitRace>("Race");
			this.Restrain = this.QueryEnum<UnitRace>("Restrain");
			return base.Initialize();
		}
	}
}
