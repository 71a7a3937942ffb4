/*
 * Converts boss theme data to and from DData. Export writes id, version (StartTime), step, time,
 * damage and target. Import reads only step, time, damage and target, and returns true if any of
 * them changed.
 */
using ETModel;

namespace ETHotfix
{
	public  static partial class ThemeModuleSystem
	{
		public static DData ExportData(this ThemeBossData self)
		{
			var data = new DData(7);
			data.SetInt("id", self.ThemeId);
			data.SetLong("version", self.StartTime);
			data.SetInt("step", (self as ThemeBossData).Stage);
			data.SetLong("time", (self as ThemeBossData).ServerTime);
			data.SetLong("damage", (self as ThemeBossData).Damage);
			data.SetLong("target", (self as ThemeBossData).TargetDamage);
			return data;
		}

		public static bool ImportData(this ThemeBossData self,DData data)
		{
			bool isChanged = false;
			// The |= operator is used instead of ||, so every field is tried even after one has
			// changed.
			isChanged |= self.TrySetInt(data, "step");
			isChanged |= self.TrySetLong(data, "time");
			isChanged |= self.TrySetLong(data, "damage");
			isChanged |= self.TrySetLong(data, "target");
			return isChanged;
		}
	}
}
