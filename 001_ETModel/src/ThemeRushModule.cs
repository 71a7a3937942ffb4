/*
 * Zone theme module that keeps a running "prog" total for each theme ID and start time.
 */
namespace ETModel
{
	/// <summary>
	/// 活动冲刺：每期一条数据，记下全服使用冲刺道具累计的积分（键 "prog"，键名为推测）
	/// </summary>
	public class ThemeRushModule : ZoneThemeModule<ThemeModuleData>
	{
		public override string Name => "ThemeRush";

		protected override ThemeModuleData Create(string key, DData data, bool markAsDirty)
		{
			return new ThemeModuleData(key, data, markAsDirty);
		}

		public void AddProgress(Theme theme, int value)
		{
			var data = GetValue(theme.ID, theme.StartTime);
			// With no entry yet, Start creates one, so the repeated lookup finds data. For
			// example, calls adding 3 and then 4 leave prog at 7.
			if (data == null)
			{
				Start(theme.ID, theme.StartTime);
				data = GetValue(theme.ID, theme.StartTime);
			}
			data.SetLong("prog", data.GetLong("prog") + value);
		}
	}
}
