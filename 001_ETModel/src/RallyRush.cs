/*
 * Group-task theme that tracks a join count, daily times, and regular and senior bet coins under
 * p1 to p3. It also declares a static Bettings fragment value over key 0k.
 */
namespace ETModel
{
    public class RallyRush : ThemeGroupTask
	{
		public static FragmentValue32 Bettings = new FragmentValue32("0k", 4);
		
		public int JoinTimes
		{
			get
			{
				return GetInt("jt");
			}
			set
			{
				SetInt("jt", value);
			}
		}

		public int DailyTimes
		{
			get
			{
				return GetInt("p1");
			}
			set
			{
				SetInt("p1", value);
			}
		}

		public int BetCoin
		{
			get
			{
				return GetInt("p2");
			}
			set
			{
				SetInt("p2", value);
			}
		}
		
		public int SeniorBetCoin
		{
			get
			{
				return GetInt("p3");
			}
			set
			{
				SetInt("p3", value);
			}
		}
		
		public RallyRush(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		} 
    }
}
