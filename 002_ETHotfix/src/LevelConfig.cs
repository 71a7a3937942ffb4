/*
 * Loads the battle level rows. LevelConfigCategory exposes the loaded table through its static
 * Instance, and each LevelConfig reads its columns on first access. Chapter and Level are not
 * stored columns: LevelHelper splits them back out of the row's Id, so they always agree with
 * GetLevelKey.
 */
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class LevelConfigCategory : ACategory<LevelConfig>
	{
		public static LevelConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			// Instance is set only after base.EndInit, so it stays null until the table has
			// finished loading.
			Instance = this;
		}
	}

	/// <summary>
	/// One battle level: its waves, the time between them, the ids of its LevelDetailConfig rows and
	/// the kind of enemy it holds. Its Id is the level key LevelHelper.GetLevelKey(chapter, level).
	/// </summary>
	public class LevelConfig : IConfig
	{
		protected int m_Wave;
		protected float m_Interval;
		protected int[] m_Detail;
		protected int m_EnemyType;
		protected int m_Gold;
		protected int m_Diamond;
		protected int m_UnitExp;
		protected int m_Exp;

		public int Wave { get { Initialize(); return m_Wave; } protected set { m_Wave = value; } }
		// 波次间隔（秒）
		public float Interval { get { Initialize(); return m_Interval; } protected set { m_Interval = value; } }
		public int[] Detail { get { Initialize(); return m_Detail; } protected set { m_Detail = value; } }
		// EnemyType
		public int EnemyType { get { Initialize(); return m_EnemyType; } protected set { m_EnemyType = value; } }
		// 通关奖励（势力塔等按关卡发奖；列名为推测），物品奖励为 GetBonusInfos
		public int Gold { get { Initialize(); return m_Gold; } protected set { m_Gold = value; } }
		public int Diamond { get { Initialize(); return m_Diamond; } protected set { m_Diamond = value; } }
		public int UnitExp { get { Initialize(); return m_UnitExp; } protected set { m_UnitExp = value; } }
		// 通关的主角经验（列名为推测）
		public int Exp { get { Initialize(); return m_Exp; } protected set { m_Exp = value; } }
		/// <summary>
		/// Derived from Id with the key base of 1000: an Id of 50003 gives chapter 50 and level 3.
		/// </summary>
		public int Chapter => LevelHelper.GetKeyChapter(this.Id);
		public int Level => LevelHelper.GetKeyLevel(this.Id);

		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			// Writes go through the protected setters, which do not call Initialize, so filling
			// the columns here does not re-enter this method.
			this.Wave = this.QueryInt("Wave");
			this.Interval = this.QueryFloat("Interval");
			this.Detail = this.QueryIntArrayS("Detail");
			this.EnemyType = this.QueryInt("EnemyType");
			this.Gold = this.QueryInt("Gold");
			this.Diamond = this.QueryInt("Diamond");
			this.UnitExp = this.QueryInt("UnitExp");
			this.Exp = this.QueryInt("Exp");
			return base.Initialize();
		}
	}
}
