namespace ETHotfix
{
	/// <summary>
	/// Per-unit waivers of the open-time rule of ItemOpenConfig.
	/// </summary>
	public static class ItemOpenSwitch
	{
		/// <summary>
		/// Whether the skins of the unit are open before their open time: the unit is listed in
		/// the setting IgnoreOpenTimeUnits.
		/// </summary>
		public static bool IgnoreOpenTimeForUnit(int unitId)
		{
			return ListHelper.Contains(CommonConfig.IgnoreOpenTimeUnits, unitId);
		}
	}
}
