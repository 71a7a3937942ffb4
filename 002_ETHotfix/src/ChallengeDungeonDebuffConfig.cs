/*
 * Loads the challenge dungeon erosion table into a category reached through Instance; each row
 * parses its Values column once, the first time it is read.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The challenge dungeon erosion by day (the row's Id).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ChallengeDungeonDebuffConfigCategory : ACategory<ChallengeDungeonDebuffConfig>
	{
		public static ChallengeDungeonDebuffConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			// Set after base.EndInit has run.
			Instance = this;
		}
	}

	public class ChallengeDungeonDebuffConfig : IConfig
	{
		protected Fix64[] m_Values;

		// (章*10+关, 侵蚀值) 对，按门槛升序
		public Fix64[] Values { get { Initialize(); return m_Values; } protected set { m_Values = value; } }

		public override bool Initialize()
		{
			// Later calls return false, so the column is parsed only once even though every Values
			// read calls this.
			if (m_Initialized)
				return false;
			Values = QueryFix64ArrayS("Values");
			return base.Initialize();
		}
	}
}
