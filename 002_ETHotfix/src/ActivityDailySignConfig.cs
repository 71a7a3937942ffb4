using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One daily sign-in activity row: the day (No) of a loop (Loops), signable once the day's number (Cond) is reached.
	/// </summary>
	public class ActivityDailySignConfig : ActivityConfig
	{
		protected int m_No;
		protected int m_Loops;
		protected int m_Cond;

		public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
		public override int Loops { get { Initialize(); return m_Loops; } protected set { m_Loops = value; } }
		public override int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			No = QueryInt("No");
			Loops = QueryInt("Loops");
			Cond = QueryInt("Cond");
			return base.Initialize();
		}
	}
}
