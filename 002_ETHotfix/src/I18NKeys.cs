namespace ETHotfix
{
	/// <summary>
	/// The text keys the client translates (the value is the name).
	/// </summary>
	public static class I18NKeys
	{
		public const string Charge_Finish = nameof(Charge_Finish);
	}
}
