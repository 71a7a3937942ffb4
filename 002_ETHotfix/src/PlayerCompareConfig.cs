/*
 * Holds one row of a player comparison table: a type, a quality and the score columns, some single
 * numbers and some int arrays. Every property getter calls Initialize first, so the columns are
 * read from the row on first access and kept in the protected fields. Later calls return at once
 * while m_Initialized is set.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One player comparison row.
	/// </summary>
	public class PlayerCompareConfig : IConfig
	{
		/// <summary>
		/// These backing fields are filled by Initialize through the protected setters, which
		/// subclasses can also use.
		/// </summary>
		protected int m_Type;
		protected int m_Quality;
		protected int[] m_UpScore;
		protected int[] m_LevelScore;
		protected int[] m_StarScore;
		protected int[] m_AwakonScore;
		protected int m_AtlasScore;
		protected int m_SuitScore;
		protected int[] m_GoldScore;
		protected int m_RefineScore;
		protected int m_SoulScore;
		protected int[] m_GoldSuitScore;
		protected int m_PassiveScore;

		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		public int Quality { get { Initialize(); return m_Quality; } protected set { m_Quality = value; } }
		public int[] UpScore { get { Initialize(); return m_UpScore; } protected set { m_UpScore = value; } }
		public int[] LevelScore { get { Initialize(); return m_LevelScore; } protected set { m_LevelScore = value; } }
		public int[] StarScore { get { Initialize(); return m_StarScore; } protected set { m_StarScore = value; } }
		public int[] AwakonScore { get { Initialize(); return m_AwakonScore; } protected set { m_AwakonScore = value; } }
		public int AtlasScore { get { Initialize(); return m_AtlasScore; } protected set { m_AtlasScore = value; } }
		public int SuitScore { get { Initialize(); return m_SuitScore; } protected set { m_SuitScore = value; } }
		public int[] GoldScore { get { Initialize(); return m_GoldScore; } protected set { m_GoldScore = value; } }
		public int RefineScore { get { Initialize(); return m_RefineScore; } protected set { m_RefineScore = value; } }
		public int SoulScore { get { Initialize(); return m_SoulScore; } protected set { m_SoulScore = value; } }
		public int[] GoldSuitScore { get { Initialize(); return m_GoldSuitScore; } protected set { m_GoldSuitScore = value; } }
		public int PassiveScore { get { Initialize(); return m_PassiveScore; } protected set { m_PassiveScore = value; } }

		/// <summary>
		/// Returns false without reading anything when the row is already initialized. Otherwise it
		/// reads all thirteen columns and returns what the base Initialize returns.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			// The setters write the fields directly, so assigning here does not call Initialize
			// again through the getters.
			Type = QueryInt("Type");
			Quality = QueryInt("Quality");
			// Array columns use QueryIntArrayS and single-number columns use QueryInt. A column
			// that changes kind needs its field type and its query changed together.
			UpScore = QueryIntArrayS("UpScore");
			LevelScore = QueryIntArrayS("LevelScore");
			StarScore = QueryIntArrayS("StarScore");
			AwakonScore = QueryIntArrayS("AwakonScore");
			AtlasScore = QueryInt("AtlasScore");
			SuitScore = QueryInt("SuitScore");
			GoldScore = QueryIntArrayS("GoldScore");
			RefineScore = QueryInt("RefineScore");
			SoulScore = QueryInt("SoulScore");
			GoldSuitScore = QueryIntArrayS("GoldSuitScore");
			PassiveScore = QueryInt("PassiveScore");
			return base.Initialize();
		}
	}
}
