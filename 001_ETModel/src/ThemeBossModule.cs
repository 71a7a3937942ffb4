/*
 * Theme boss module: registered as "ThemeBoss", it turns each key and DData into a ThemeBossData
 * entry.
 */
namespace ETModel
{
	/// <summary>
	/// 主题boss
	/// </summary>
	public class ThemeBossModule : ZoneThemeModule<ThemeBossData>
	{
		public override string Name => "ThemeBoss";

		protected override ThemeBossData Create(string key, DData data, bool markAsDirty)
		{
			return new ThemeBossData(key, data, markAsDirty);
		}
	}
}/// namespace ETModel
