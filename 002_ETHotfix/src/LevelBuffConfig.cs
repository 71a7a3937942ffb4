/*
 * Loads the level difficulty buff rows. The category publishes itself through a static Instance
 * once loading ends, and each row fills its columns lazily the first time any of its properties is
 * read.
 */
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class LevelBuffConfigCategory : ACategory<LevelBuffConfig>
	{
		public static LevelBuffConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			// Instance is assigned only after the base class finishes, so readers see null until
			// the table has loaded.
			Instance = this;
		}
	}

	/// <summary>
	/// The difficulty buffs of a level: each Buff (a LevelBuffType) with its Value in hundredths.
	/// </summary>
	public class LevelBuffConfig : IConfig
	{
		protected bool m_Disable;
		protected int[] m_Buff;
		protected float[] m_Value;

		public bool Disable { get { Initialize(); return m_Disable; } protected set { m_Disable = value; } }
		public int[] Buff { get { Initialize(); return m_Buff; } protected set { m_Buff = value; } }
		public float[] Value { get { Initialize(); return m_Value; } protected set { m_Value = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Disable = QueryBoolean("Disable");
			Buff = QueryIntArrayS("Buff");
			Value = QueryFloatArrayS("Value");
			return base.Initialize();
		}
	}
}
