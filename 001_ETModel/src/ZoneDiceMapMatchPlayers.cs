namespace ETModel
{
	/// <summary>
	/// The players waiting on the zone's dice map match, by guid: what their game server sent of
	/// them (DiceMapInfo.ExportMatchData, with "dist"), and "m" the guid of the one they play against
	/// once matched. The key and the layout are guessed.
	/// </summary>
	public class ZoneDiceMapMatchPlayers : AGameplayObject
	{
		public override string DataKey => "players";

		public ZoneDiceMapMatchPlayers(DDomain domain, DData db) : base(domain, db)
		{
		}
	}
}
