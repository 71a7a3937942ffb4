using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class RankConfigCategory : ACategory<RankConfig>
	{
		public static RankConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// One ranking, keyed by its rank type: where it is kept (dist, zone or area), how many it
	/// shows, its worship reward and the reward tables it pays out from.
	/// </summary>
	public class RankConfig : IConfig
	{
		protected string m_Name;
		protected int m_ShowNum;
		protected int m_Worship;
		protected bool m_IsDist;
		protected bool m_IsZone;
		protected bool m_IsArea;
		protected bool m_IsLegion;
		protected bool m_IsFaction;
		protected bool m_IsThemeLike;
		protected string m_Bonus;
		protected string m_DailyBonus;

		public string Name { get { Initialize(); return m_Name; } protected set { m_Name = value; } }
		public int ShowNum { get { Initialize(); return m_ShowNum; } protected set { m_ShowNum = value; } }
		/// <summary>
		/// The amount of item 1002 a worship gives; 0 for a ranking that can't be worshipped.
		/// </summary>
		public int Worship { get { Initialize(); return m_Worship; } protected set { m_Worship = value; } }
		public bool IsDist { get { Initialize(); return m_IsDist; } protected set { m_IsDist = value; } }
		public bool IsZone { get { Initialize(); return m_IsZone; } protected set { m_IsZone = value; } }
		public bool IsArea { get { Initialize(); return m_IsArea; } protected set { m_IsArea = value; } }
		public bool IsLegion { get { Initialize(); return m_IsLegion; } protected set { m_IsLegion = value; } }
		public bool IsFaction { get { Initialize(); return m_IsFaction; } protected set { m_IsFaction = value; } }
		/// <summary>
		/// Kept and logged by its theme's own handler.
		/// </summary>
		public bool IsThemeLike { get { Initialize(); return m_IsThemeLike; } protected set { m_IsThemeLike = value; } }

		public bool CanWorship => Worship > 0;

		public static bool IsDistRank(int type)
		{
			return RankConfigCategory.Instance?.Get(type)?.IsDist ?? false;
		}

		public static bool IsZoneRank(int type)
		{
			return RankConfigCategory.Instance?.Get(type)?.IsZone ?? false;
		}

		public static bool IsAreaRank(int type)
		{
			return RankConfigCategory.Instance?.Get(type)?.IsArea ?? false;
		}

		/// <summary>
		/// The guid of a ranked entry that is no role (a card no): no past offset, so it meets no role id (guessed from the one caller).
		/// </summary>
		public static string ToRankGuid(int no, int offset)
		{
			return (offset + no).ToString();
		}

		/// <summary>
		/// The reward table (named by its row class) paid at the ranking's balance, or null.
		/// </summary>
		public RankBonusConfigCategory GetBonusCategory()
		{
			Initialize();
			return GetCategory(m_Bonus);
		}

		/// <summary>
		/// The reward table paid at the daily balance, or null.
		/// </summary>
		public RankBonusConfigCategory GetDailyBonusCategory()
		{
			Initialize();
			return GetCategory(m_DailyBonus);
		}

		private static RankBonusConfigCategory GetCategory(string name)
		{
			return string.IsNullOrEmpty(name) ? null : SingleComponent<ConfigComponent>.Instance.GetCategory<RankBonusConfigCategory>(name);
		}

		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			this.Name = this.QueryString("Name");
			this.ShowNum = this.QueryInt("ShowNum");
			this.Worship = this.QueryInt("Worship");
			this.IsDist = this.QueryBoolean("IsDist");
			this.IsZone = this.QueryBoolean("IsZone");
			this.IsArea = this.QueryBoolean("IsArea");
			this.IsLegion = this.QueryBoolean("IsLegion");
			this.IsFaction = this.QueryBoolean("IsFaction");
			this.IsThemeLike = this.QueryBoolean("IsThemeLike");
			this.m_Bonus = this.QueryString("Bonus");
			this.m_DailyBonus = this.QueryString("DailyBonus");
			return base.Initialize();
		}
	}
}
