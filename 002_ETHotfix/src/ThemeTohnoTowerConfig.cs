/*
 * Declares the Tohno tower floor table, loaded from Theme/ThemeTohnoTowerConfig through
 * ThemeConfigCategory. It also declares the floor row, which reads the two extra star conditions
 * on top of ThemeConfig's columns. Each star property loads the row lazily through Initialize,
 * like the other theme rows.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The floors of the Tohno tower theme: the conditions of the second and third star of a
	/// floor (StarType2/StarValue2, StarType3/StarValue3, as TohnoBattleField.CheckStar takes them).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ThemeTohnoTowerConfigCategory : ThemeConfigCategory
	{
		public static ThemeTohnoTowerConfigCategory Instance;
		/// <summary>
		/// Names the row class this category holds, since the base category is shared by several
		/// theme tables.
		/// </summary>
		public override System.Type ConfigType => typeof(ThemeTohnoTowerConfig);
		public override string ConfigFile => "Theme/ThemeTohnoTowerConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ThemeTohnoTowerConfig : ThemeConfig
	{
		protected int m_StarType2;
		protected int[] m_StarValue2;
		protected int m_StarType3;
		protected int[] m_StarValue3;

		public int StarType2 { get { Initialize(); return m_StarType2; } protected set { m_StarType2 = value; } }
		public int[] StarValue2 { get { Initialize(); return m_StarValue2; } protected set { m_StarValue2 = value; } }
		public int StarType3 { get { Initialize(); return m_StarType3; } protected set { m_StarType3 = value; } }
		public int[] StarValue3 { get { Initialize(); return m_StarValue3; } protected set { m_StarValue3 = value; } }

		public override bool Initialize()
		{
			// Star columns are read before base.Initialize, so ThemeConfig's own columns load
			// after them in the same pass.
			if (m_Initialized)
				return false;
			StarType2 = QueryInt("StarType2");
			// Star values are integer arrays, so one condition can carry several numbers.
			StarValue2 = QueryIntArrayS("StarValue2");
			StarType3 = QueryInt("StarType3");
			StarValue3 = QueryIntArrayS("StarValue3");
			return base.Initialize();
		}
	}
}
