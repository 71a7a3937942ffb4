namespace ETModel
{
	/// <summary>
	/// The god region's players on the zone, by guid: "n" name, "p" power, "d" dist, "r" the guids that
	/// ask to join its court, "g" its court's guards, "h" the host whose court it guards, "a" its court
	/// takes requests at once, "b" the blessings it got, "w" the day it took its host reward. The key
	/// and the layout are guessed.
	/// </summary>
	public class ZoneGodCourts : AGameplayObject
	{
		public override string DataKey => "courts";

		public ZoneGodCourts(DDomain domain, DData db) : base(domain, db)
		{
		}
	}
}
