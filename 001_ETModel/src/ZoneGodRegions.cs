namespace ETModel
{
	/// <summary>
	/// The god region's ranks on the zone: each ranked role's rank (1 first) by its guid; a role
	/// without one has none (0). The key and the layout are guessed from the one reader
	/// (AdminApi.ExportRoleAnalysisGod); no file writes them yet.
	/// </summary>
	public class ZoneGodRegions : AGameplayObject
	{
		public override string DataKey => "regions";

		public ZoneGodRegions(DDomain domain, DData db) : base(domain, db)
		{
		}

		public int GetRank(string guid)
		{
			return guid == null ? 0 : GetInt(guid);
		}
	}
}
