/*
 * Wires the single match the same way as the rally rush module: Create wraps each key and its
 * stored data in a RallyMatchData and passes the dirty flag on.
 */
namespace ETModel
{
	/// <summary>
	/// 集结单人赛：每期一条 RallyMatchData（排名）
	/// </summary>
	public class RallySingleMatchModule : ZoneThemeModule<RallyMatchData>
	{
		public override string Name => "RallySingleMatch";

		protected override RallyMatchData Create(string key, DData data, bool markAsDirty)
		{
			return new RallyMatchData(key, data, markAsDirty);
		}
	}
}
