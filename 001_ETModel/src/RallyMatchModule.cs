/*
 * Registers the rally-match theme module under the name "RallyMatch" and builds its RallyMatchData
 * entries.
 */
namespace ETModel
{
	/// <summary>
	/// 集结赛
	/// </summary>
	public class RallyMatchModule : ZoneThemeModule<RallyMatchData>
	{
		public override string Name => "RallyMatch";

		protected override RallyMatchData Create(string key, DData data, bool markAsDirty)
		{
			return new RallyMatchData(key, data, markAsDirty);
		}
	}
}/// namespace ETModel
