namespace ETModel
{
	/// <summary>
	/// 军团杯赛: the game server's side of the zone's legion cup: the round the zone plays now (0: the
	/// cup is not open) and the cup's version (its season), as the zone last sent them.
	/// </summary>
	public class LegionCupMatchComponent : SingleComponent<LegionCupMatchComponent>
	{
		public int Round;

		public long Version;
	}
}
