/*
 * Holds the recommended-team table and publishes it through a static Instance once loading ends.
 * Each row reads its hero list and bonus columns lazily, on the first property access.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The recommended teams (the row's Id): their heroes and what each hero of it owned gives
	/// (HeroBonusNum of HeroBonus).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class RecommendTeamConfigCategory : ACategory<RecommendTeamConfig>
	{
		public static RecommendTeamConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			// Instance is assigned only after base.EndInit, so until then readers see null or the
			// earlier table.
			Instance = this;
		}
	}

	public class RecommendTeamConfig : IConfig
	{
		protected int[] m_HeroList;
		protected int m_HeroBonus;
		protected int m_HeroBonusNum;

		public int[] HeroList { get { Initialize(); return m_HeroList; } protected set { m_HeroList = value; } }
		public int HeroBonus { get { Initialize(); return m_HeroBonus; } protected set { m_HeroBonus = value; } }
		public int HeroBonusNum { get { Initialize(); return m_HeroBonusNum; } protected set { m_HeroBonusNum = value; } }

		public override bool Initialize()
		{
			// The early return keeps repeated getter calls from rereading the columns.
			if (m_Initialized)
				return false;
			HeroList = QueryIntArrayS("HeroList");
			HeroBonus = QueryInt("HeroBonus");
			HeroBonusNum = QueryInt("HeroBonusNum");
			return base.Initialize();
		}
	}
}
