using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One unit row.
	/// </summary>
	public class UnitConfig : IConfig
	{
		protected UnitType m_UnitType;
		protected int m_Quality;
		protected UnitForce m_Force;

		public UnitType UnitType
		{
			get
			{
				Initialize();
				return this.m_UnitType;
			}
			protected set
			{
				this.m_UnitType = value;
			}
		}

		public int Quality
		{
			get
			{
				Initialize();
				return this.m_Quality;
			}
			protected set
			{
				this.m_Quality = value;
			}
		}

		/// <summary>
		/// The unit's force; a unit that names none is Common.
		/// </summary>
		public UnitForce GetUnitForce()
		{
			Initialize();
			return this.m_Force == 0 ? UnitForce.Common : this.m_Force;
		}

		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			this.UnitType = this.QueryEnum<UnitType>("UnitType");
			this.Quality = this.QueryInt("Quality");
			this.m_Force = this.QueryEnum<UnitForce>("Force");
			return base.Initialize();
		}
	}
}
