/*
 * Plugs RallyRushData into the zone theme module: Create wraps each key and its stored data in
 * one, passing the dirty flag through.
 */
namespace ETModel
{
	/// <summary>
	/// 集结冲刺（竞猜）：每期一条 RallyRushData
	/// </summary>
	public class RallyRushModule : ZoneThemeModule<RallyRushData>
	{
		public override string Name => "RallyRush";

		protected override RallyRushData Create(string key, DData data, bool markAsDirty)
		{
			return new RallyRushData(key, data, markAsDirty);
		}
	}
}
