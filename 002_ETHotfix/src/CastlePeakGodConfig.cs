/*
 * The category sets itself as Instance at the end of EndInit. Each row keeps its six columns
 * unread until one of its properties is first accessed. That access calls Initialize, which
 * queries the two integer costs and the four attribute values together, then runs the base setup.
 * Later reads return the stored fields.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The castle peak god by order (the row's Id): what reaching it costs (Essence of item 1131,
	/// and gold) and the attributes it gives.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CastlePeakGodConfigCategory : ACategory<CastlePeakGodConfig>
	{
		public static CastlePeakGodConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CastlePeakGodConfig : IConfig
	{
		protected int m_Essence;
		protected int m_Gold;
		/// <summary>
		/// The four attribute columns are held as Fix64 fixed-point values, read with QueryFix64,
		/// rather than as floats.
		/// </summary>
		protected Fix64 m_Atk;
		protected Fix64 m_AtkP;
		protected Fix64 m_Hp;
		protected Fix64 m_HpP;

		public int Essence { get { Initialize(); return m_Essence; } protected set { m_Essence = value; } }
		public int Gold { get { Initialize(); return m_Gold; } protected set { m_Gold = value; } }
		public Fix64 Atk { get { Initialize(); return m_Atk; } protected set { m_Atk = value; } }
		public Fix64 AtkP { get { Initialize(); return m_AtkP; } protected set { m_AtkP = value; } }
		public Fix64 Hp { get { Initialize(); return m_Hp; } protected set { m_Hp = value; } }
		public Fix64 HpP { get { Initialize(); return m_HpP; } protected set { m_HpP = value; } }

		public override bool Initialize()
		{
			// A repeat call returns false, so the six columns are queried only on the row's first
			// access.
			if (m_Initialized)
				return false;
			Essence = QueryInt("Essence");
			Gold = QueryInt("Gold");
			Atk = QueryFix64("Atk");
			AtkP = QueryFix64("AtkP");
			Hp = QueryFix64("Hp");
			HpP = QueryFix64("HpP");
			return base.Initialize();
		}
	}
}
