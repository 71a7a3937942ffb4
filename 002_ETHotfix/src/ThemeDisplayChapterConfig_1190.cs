/*
 * Holds one chapter row whose values load lazily. Every public getter calls Initialize first. On
 * its first run, Initialize reads each value by key through QueryInt, QueryString or QueryBoolean
 * into its field, then calls the base Initialize. Once m_Initialized is true, getters just return
 * the stored fields.
 */
namespace ETHotfix
{
	public class ThemeDisplayChapterConfig_1190 : ThemeDisplayBaseChapterConfig
	{
		#region Property
		protected int m_Chapter;
		protected int m_Level;
		protected int m_No;
		protected string m_Name;
		protected int m_Map;
		protected int m_Self;
		protected int m_Enemy;
		protected bool m_Repeat;
		protected int m_Delay;
		protected int m_BonusId1;
		protected int m_BonusNum1;
		protected int m_BonusId2;
		protected int m_BonusNum2;
		protected int m_BonusId3;
		protected int m_BonusNum3;
		/// <summary>
		/// Getters trigger the load, while the protected setters skip it, which lets Initialize
		/// assign through them. Reading a getter inside Initialize would re-enter Initialize before
		/// the load completes.
		/// </summary>
		public override int Chapter { get { Initialize(); return m_Chapter; } protected set { m_Chapter = value; } }
		public override int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
		public override string Name { get { Initialize(); return m_Name; } protected set { m_Name = value; } }
		public override int Map { get { Initialize(); return m_Map; } protected set { m_Map = value; } }
		public override int Self { get { Initialize(); return m_Self; } protected set { m_Self = value; } }
		public override int Enemy { get { Initialize(); return m_Enemy; } protected set { m_Enemy = value; } }
		public override bool Repeat { get { Initialize(); return m_Repeat; } protected set { m_Repeat = value; } }
		public override int Delay { get { Initialize(); return m_Delay; } protected set { m_Delay = value; } }
		public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
		public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }
		public int BonusId2 { get { Initialize(); return m_BonusId2; } protected set { m_BonusId2 = value; } }
		public int BonusNum2 { get { Initialize(); return m_BonusNum2; } protected set { m_BonusNum2 = value; } }
		public int BonusId3 { get { Initialize(); return m_BonusId3; } protected set { m_BonusId3 = value; } }
		public int BonusNum3 { get { Initialize(); return m_BonusNum3; } protected set { m_BonusNum3 = value; } }
		#endregion

		public ThemeDisplayChapterConfig_1190()
		{
			// m_HasBonus is set in the constructor rather than in Initialize, so it is already
			// true before any getter triggers the load.
			this.m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// When the row is already loaded, this returns false without querying again; the
			// getters ignore this result.
			if (this.m_Initialized == true)
			{
				return false;
			}

			// Each query key equals its property name; BonusIdN and BonusNumN are read as three
			// paired slots.
			this.Chapter = this.QueryInt("Chapter");
			this.Level = this.QueryInt("Level");
			this.No = this.QueryInt("No");
			this.Name = this.QueryString("Name");
			this.Map = this.QueryInt("Map");
			this.Self = this.QueryInt("Self");
			this.Enemy = this.QueryInt("Enemy");
			this.Repeat = this.QueryBoolean("Repeat");
			this.Delay = this.QueryInt("Delay");
			this.BonusId1 = this.QueryInt("BonusId1");
			this.BonusNum1 = this.QueryInt("BonusNum1");
			this.BonusId2 = this.QueryInt("BonusId2");
			this.BonusNum2 = this.QueryInt("BonusNum2");
			this.BonusId3 = this.QueryInt("BonusId3");
			this.BonusNum3 = this.QueryInt("BonusNum3");
			// The base step runs only after every field is filled, and its result is what the
			// first load returns.
			return base.Initialize();
		}
	}
}
