/*
 * Wraps a legion's boss state, under key "b", as typed properties over slots p1 to p3.
 */
namespace ETModel;

public class LegionBoss : ILegionObject
{
	public override string DataKey => "b";

	public LegionBoss(DDomain domain, DData db) : base(domain, db)
	{
	}
	
	public int Difficulty
	{
		// Passes 1, not 0, as the default.
		get { return GetInt("p1", 1); }
		set { SetInt("p1", value); }
	}

	///军团boss今日扣血
	public long BossHp
	{
		get { return GetLong("p2", 0); }
		set { SetLong("p2", value); }
	}

	///军团boss战困难模式捐献进度
	public int DonateBuff
	{
		get { return GetInt("p3", 0); }
		set { SetInt("p3", value); }
	}
}
