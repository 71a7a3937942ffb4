/*
 * Holds one race bonus row: a Type that selects its group in UnitRaceBonusConfigCategory, the hero
 * count Need used as its key there, and up to two attribute names with integer values. Each getter
 * loads all columns on first access through Initialize.
 */
namespace ETHotfix
{
	using ETModel;
	using System;
public class UnitRaceBonusConfig: IConfig
	{
		protected int m_Type;
		protected int m_Need;
		protected string m_AttrType1;
		protected int m_Value1;
		protected string m_AttrType2;
		protected int m_Value2;

		public int Type
		{
			get
			{
				Initialize();
				return this.m_Type;
			}

			protected set
			{
				this.m_Type = value;
			}
		}

		public int Need
		{
			get
			{
				Initialize();
				return this.m_Need;
			}

			protected set
			{
				this.m_Need = value;
			}
		}

		public string AttrType1
		{
			get
			{
				Initialize();
				return this.m_AttrType1;
			}

			protected set
			{
				this.m_AttrType1 = value;
			}
		}

		public int Value1
		{
			get
			{
				Initialize();
				return this.m_Value1;
			}

			protected set
			{
				this.m_Value1 = value;
			}
		}

		public string AttrType2
		{
			get
			{
				Initialize();
				return this.m_AttrType2;
			}

			protected set
			{
				this.m_AttrType2 = value;
			}
		}

		public int Value2
		{
			get
			{
				Initialize();
				return this.m_Value2;
			}

			protected set
			{
				this.m_Value2 = value;
			}
		}

		public UnitRaceBonusConfig()
		{
			this.m_HasBonus = false;
		}

		/// <summary>
		/// Later calls return false at once; the first call reads the six columns by name and
		/// returns the base result.
		/// </summary>
		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			this.Type = this.QueryInt("Type");
			this.Need = this.QueryInt("Need");
			this.AttrType1 = this.QueryString("AttrType1");
			this.Value1 = this.QueryInt("Value1");
			this.AttrType2 = this.QueryString("AttrType2");
			this.Value2 = this.QueryInt("Value2");
			return base.Initialize();
		}
	}
}
