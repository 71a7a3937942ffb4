/*
 * Holds one quality row of unit stats and rewards, read lazily from its named columns, and derives
 * cumulative stat multipliers from the other rows with the same Force. Every public getter first
 * calls Initialize, which fills the protected fields once and does nothing on later calls. Init
 * walks the category's quality map for this row's Force and multiplies each stat factor into a
 * running product. GetValue runs Init on first use and then answers by stat name from those
 * products, so the totals are computed once per row.
 */
namespace ETHotfix
{
	using ETModel;
	public class UnitQualityConfig: IConfig
	{
		/// <summary>
		/// Running products of the per-row factors, filled by Init or Copy; each starts at one, so
		/// a row with no contributing entries yields a neutral multiplier.
		/// </summary>
		public Fix64 TotalHp;
		public Fix64 TotalAtn;
		public Fix64 TotalInt;
		public Fix64 TotalDef;
		public Fix64 TotalRes;
		public Fix64 TotalHitValue;
		public Fix64 TotalDodgeValue;
		public Fix64 TotalBlock;

		/// <summary>
		/// Set only by Init; GetValue checks it so the totals are computed just once.
		/// </summary>
		private bool m_IsInit = false;
		public void Init()
		{
			TotalHp = Fix64.one;
			TotalAtn = Fix64.one;
			TotalInt = Fix64.one;
			TotalDef = Fix64.one;
			TotalRes = Fix64.one;
			TotalHitValue = Fix64.one;
			TotalDodgeValue = Fix64.one;
			TotalBlock = Fix64.one;
			// The map is keyed by quality and is read through UnitQualityConfigCategory.Instance,
			// which is assigned in the category's EndInit, so Init must not run before the
			// category has loaded.
			var list = UnitQualityConfigCategory.Instance.GetConfigs(Force);
			foreach (var pair in list)
			{
				// Entries are taken in the map's enumeration order, and the loop stops at the
				// first one whose Id is above this row's. Only this row and the entries enumerated
				// before that point are multiplied in.
				if (this.Id < pair.Value.Id)
				{
					break;
				}
				// Example: if the included rows have Hp factors 1.1 and 1.2, TotalHp becomes 1 x
				// 1.1 x 1.2 = 1.32.
				TotalHp *= pair.Value.Hp;
				TotalAtn *= pair.Value.Atn;
				TotalInt *= pair.Value.Int;
				TotalDef *= pair.Value.Def;
				TotalRes *= pair.Value.Res;
				TotalHitValue *= pair.Value.HitValue;
				TotalDodgeValue *= pair.Value.DodgeValue;
				TotalBlock *= pair.Value.Block;
			}
			m_IsInit = true;
		}

		/// <summary>
		/// Copies only the eight totals; m_IsInit and this instance's per-row column fields stay as
		/// they were.
		/// </summary>
		public void Copy(UnitQualityConfig other)
		{
			TotalHp = other.TotalHp;
			TotalAtn = other.TotalAtn;
			TotalInt = other.TotalInt;
			TotalDef = other.TotalDef;
			TotalRes = other.TotalRes;
			TotalHitValue = other.TotalHitValue;
			TotalDodgeValue = other.TotalDodgeValue;
			TotalBlock = other.TotalBlock;
		}

		/// <summary>
		/// Names are matched against nameof of the stat properties, such as "Hp" or "DodgeValue".
		/// Any other string, null included, matches no case and returns one.
		/// </summary>
		public Fix64 GetValue(string type)
		{
			if (!m_IsInit)
			{
				Init();
			}
			Fix64 result = Fix64.one;
			switch (type)
			{
				case nameof(Hp):
					result = TotalHp;
					break;
				case nameof(Atn):
					result = TotalAtn;
					break;
				case nameof(Int):
					result = TotalInt;
					break;
				case nameof(Def):
					result = TotalDef;
					break;
				case nameof(Res):
					result = TotalRes;
					break;
				case nameof(HitValue):
					result = TotalHitValue;
					break;
				case nameof(DodgeValue):
					result = TotalDodgeValue;
					break;
				case nameof(Block):
					result = TotalBlock;
					break;
			}
			return result;
		}

		/// <summary>
		/// Backing fields for the column properties; they keep default values until Initialize has
		/// run.
		/// </summary>
		protected int m_Quality;
		protected UnitForce m_Force;
		protected Fix64 m_Hp;
		protected Fix64 m_Atn;
		protected Fix64 m_Int;
		protected Fix64 m_Def;
		protected Fix64 m_Res;
		protected Fix64 m_HitValue;
		protected Fix64 m_DodgeValue;
		protected Fix64 m_Block;
		protected int m_LvUpper;
		protected int[] m_Self;
		protected int[] m_Race;
		protected int[] m_Dimming;
		protected int[] m_Any;
		protected int[] m_Appoint;
		protected int[] m_UpLimit;
		protected int m_Cost;
		protected int m_WorldTreeCoin;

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

		public UnitForce Force
		{
			get
			{
				Initialize();
				return this.m_Force;
			}

			protected set
			{
				this.m_Force = value;
			}
		}

		public Fix64 Hp
		{
			get
			{
				Initialize();
				return this.m_Hp;
			}

			protected set
			{
				this.m_Hp = value;
			}
		}

		public Fix64 Atn
		{
			get
			{
				Initialize();
				return this.m_Atn;
			}

			protected set
			{
				this.m_Atn = value;
			}
		}

		public Fix64 Int
		{
			get
			{
				Initialize();
				return this.m_Int;
			}

			protected set
			{
				this.m_Int = value;
			}
		}

		public Fix64 Def
		{
			get
			{
				Initialize();
				return this.m_Def;
			}

			protected set
			{
				this.m_Def = value;
			}
		}

		public Fix64 Res
		{
			get
			{
				Initialize();
				return this.m_Res;
			}

			protected set
			{
				this.m_Res = value;
			}
		}

		public Fix64 HitValue
		{
			get
			{
				Initialize();
				return this.m_HitValue;
			}

			protected set
			{
				this.m_HitValue = value;
			}
		}

		public Fix64 DodgeValue
		{
			get
			{
				Initialize();
				return this.m_DodgeValue;
			}

			protected set
			{
				this.m_DodgeValue = value;
			}
		}

		public Fix64 Block
		{
			get
			{
				Initialize();
				return this.m_Block;
			}

			protected set
			{
				this.m_Block = value;
			}
		}

		public int LvUpper
		{
			get
			{
				Initialize();
				return this.m_LvUpper;
			}

			protected set
			{
				this.m_LvUpper = value;
			}
		}

		public int[] Self
		{
			get
			{
				Initialize();
				return this.m_Self;
			}

			protected set
			{
				this.m_Self = value;
			}
		}

		public int[] Race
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

		public int[] Dimming
		{
			get
			{
				Initialize();
				return this.m_Dimming;
			}

			protected set
			{
				this.m_Dimming = value;
			}
		}

		public int[] Any
		{
			get
			{
				Initialize();
				return this.m_Any;
			}

			protected set
			{
				this.m_Any = value;
			}
		}

		public int[] Appoint
		{
			get
			{
				Initialize();
				return this.m_Appoint;
			}

			protected set
			{
				this.m_Appoint = value;
			}
		}

		public int[] UpLimit
		{
			get
			{
				Initialize();
				return this.m_UpLimit;
			}

			protected set
			{
				this.m_UpLimit = value;
			}
		}

		public int Cost
		{
			get
			{
				Initialize();
				return this.m_Cost;
			}

			protected set
			{
				this.m_Cost = value;
			}
		}

		public int WorldTreeCoin
		{
			get
			{
				Initialize();
				return this.m_WorldTreeCoin;
			}

			protected set
			{
				this.m_WorldTreeCoin = value;
			}
		}

		public UnitQualityConfig()
		{
			this.m_HasBonus = false;
		}

		/// <summary>
		/// Returns false without work when the row is already initialized. Otherwise it reads every
		/// column by name through the Query helpers, assigns them through the protected setters and
		/// returns the base result. The setters do not call Initialize, so these assignments cannot
		/// recurse.
		/// </summary>
		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			this.Quality = this.QueryInt("Quality");
			this.Force = this.QueryEnum<UnitForce>("Force");
			this.Hp = this.QueryFix64("Hp");
			this.Atn = this.QueryFix64("Atn");
			this.Int = this.QueryFix64("Int");
			this.Def = this.QueryFix64("Def");
			this.Res = this.QueryFix64("Res");
			this.HitValue = this.QueryFix64("HitValue");
			this.DodgeValue = this.QueryFix64("DodgeValue");
			this.Block = this.QueryFix64("Block");
			this.LvUpper = this.QueryInt("LvUpper");
			this.Self = this.QueryIntArrayS("Self");
			this.Race = this.QueryIntArrayS("Race");
			this.Dimming = this.QueryIntArrayS("Dimming");
			this.Any = this.QueryIntArrayS("Any");
			this.Appoint = this.QueryIntArrayS("Appoint");
			this.UpLimit = this.QueryIntArrayS("UpLimit");
			this.Cost = this.QueryInt("Cost");
			this.WorldTreeCoin = this.QueryInt("WorldTreeCoin");
			return base.Initialize();
		}
	}
}
