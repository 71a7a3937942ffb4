/*
 * BossRiseBattle subtype with no added members; it only forwards its constructor.
 */
namespace ETModel
{
	public class HalloweenBossRiseBattle : BossRiseBattle
	{
		public HalloweenBossRiseBattle(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}
	}
}
