/*
 * Loads the drone table: the category publishes itself as Instance after base.EndInit, and each
 * row reads its model, its needed score and four Fix64 base stats the first time any of its
 * properties is accessed.
 */
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class DroneConfigCategory : ACategory<DroneConfig>
	{
		public static DroneConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			// Null until this line runs.
			Instance = this;
		}
	}

	/// <summary>
	/// One drone: its model, the score it needs, and its base stats.
	/// </summary>
	public class DroneConfig : IConfig
	{
		protected int m_Model;
		protected int m_NeedScore;
		protected Fix64 m_Atk;
		protected Fix64 m_Hp;
		protected Fix64 m_Def;
		protected Fix64 m_Res;

		public int Model { get { Initialize(); return m_Model; } protected set { m_Model = value; } }
		public int NeedScore { get { Initialize(); return m_NeedScore; } protected set { m_NeedScore = value; } }
		public Fix64 Atk { get { Initialize(); return m_Atk; } protected set { m_Atk = value; } }
		public Fix64 Hp { get { Initialize(); return m_Hp; } protected set { m_Hp = value; } }
		public Fix64 Def { get { Initialize(); return m_Def; } protected set { m_Def = value; } }
		public Fix64 Res { get { Initialize(); return m_Res; } protected set { m_Res = value; } }

		public override bool Initialize()
		{
			// Returns false without rereading once m_Initialized is set. The stats are read
			// through QueryFix64, and the model and score through QueryInt.
			if (m_Initialized)
				return false;
			Model = QueryInt("Model");
			NeedScore = QueryInt("NeedScore");
			Atk = QueryFix64("Atk");
			Hp = QueryFix64("Hp");
			Def = QueryFix64("Def");
			Res = QueryFix64("Res");
			return base.Initialize();
		}
	}
}
