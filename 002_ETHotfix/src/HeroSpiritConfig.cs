using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One hero spirit row: a card of a chapter, opened with the items in Needs and raised up to
	/// Star stars; or, when its Skill column names a skill, one of the chapter's skill nodes.
	/// </summary>
	public partial class HeroSpiritConfig : IConfig
	{
		protected bool m_Disable;
		protected int m_Chapter;
		protected int[] m_Needs;
		protected int m_Skill;
		protected int m_Star;
		protected int m_Achieve;
		protected int m_StarAchieve;
		protected IReadOnlyDictionary<string, Fix64> m_Attrs;
		protected IReadOnlyDictionary<string, Fix64> m_StarAttrs;

		public bool Disable { get { Initialize(); return m_Disable; } protected set { m_Disable = value; } }
		public int Chapter { get { Initialize(); return m_Chapter; } protected set { m_Chapter = value; } }
		public int[] Needs { get { Initialize(); return m_Needs; } protected set { m_Needs = value; } }
		public int Star { get { Initialize(); return m_Star; } protected set { m_Star = value; } }
		/// <summary>
		/// Achievement for opening the card; each star adds StarAchieve.
		/// </summary>
		public int Achieve { get { Initialize(); return m_Achieve; } protected set { m_Achieve = value; } }
		public int StarAchieve { get { Initialize(); return m_StarAchieve; } protected set { m_StarAchieve = value; } }
		public IReadOnlyDictionary<string, Fix64> Attrs { get { Initialize(); return m_Attrs; } }
		public IReadOnlyDictionary<string, Fix64> StarAttrs { get { Initialize(); return m_StarAttrs; } }

		public bool IsSkill()
		{
			Initialize();
			return m_Skill > 0;
		}

		/// <summary>
		/// The skill of a skill node (the Skill column), 0 for a card.
		/// </summary>
		public int GetSkillId()
		{
			Initialize();
			return m_Skill;
		}

		/// <summary>
		/// The achievement of the card opened and at its top star.
		/// </summary>
		public int GetMaxAchieve()
		{
			return Achieve + StarAchieve * Star;
		}

		/// <summary>
		/// Adds (add) or takes out the attributes the card gives at starNum stars into the plan's
		/// totals: Attrs once open, StarAttrs per star; nothing for a closed card (starNum -1).
		/// </summary>
		public void RefreshAttr(DData attr, int starNum, bool add)
		{
			if (attr == null || starNum < 0)
				return;
			Fix64 sign = add ? Fix64.one : -Fix64.one;
			if (Attrs != null)
			{
				foreach (var kv in Attrs)
					attr.Set(kv.Key, attr.QueryFix64(kv.Key) + kv.Value * sign);
			}
			if (StarAttrs != null && starNum > 0)
			{
				foreach (var kv in StarAttrs)
					attr.Set(kv.Key, attr.QueryFix64(kv.Key) + kv.Value * starNum * sign);
			}
		}

		/// <summary>
		/// The card gives the filter's attribute (HeroSpiritConfigCategory.AttrsFilterList), open or by star.
		/// </summary>
		public bool IsSatisfyFilter(Player player, int plan, string filter)
		{
			if (string.IsNullOrEmpty(filter))
				return false;
			return (Attrs != null && Attrs.ContainsKey(filter)) || (StarAttrs != null && StarAttrs.ContainsKey(filter));
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Disable = QueryBoolean("Disable");
			Chapter = QueryInt("Chapter");
			Needs = QueryIntArrayS("Needs");
			m_Skill = QueryInt("Skill");
			Star = QueryInt("Star");
			Achieve = QueryInt("Achieve");
			StarAchieve = QueryInt("StarAchieve");
			return base.Initialize();
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Attrs = MultiAttrConfigHelper.BuildReadOnlyMulti(this);
			m_StarAttrs = MultiAttrConfigHelper.BuildReadOnlyMulti(this, "StarAttr", "StarAttrValue");
		}
	}
}
