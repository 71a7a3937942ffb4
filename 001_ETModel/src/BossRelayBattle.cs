/*
 * Extends BossRiseBattle with two counters, join times under p1 and buy times under p2, both read
 * with a default of 0.
 */
namespace ETModel
{
	/// <summary>
	/// 凤羽浴火
	/// </summary>
	public class BossRelayBattle : BossRiseBattle
	{
		public int JoinTimes
		{
			get { return GetInt("p1", 0); }
			set { SetInt("p1", value); }
		} 

		public int BuyTimes
		{
			get { return GetInt("p2", 0); }
			set { SetInt("p2", value); }
		}
		 
		public BossRelayBattle(DContainer container, string index, DData db) : base(container, index, db)
		{
		}
	}
}
