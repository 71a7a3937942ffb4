/*
 * Extension methods that pass a handler's ID and StartTime to ThemeModule start, stop and clear;
 * Clear does nothing when Get finds no data for them.
 */
using MongoDB.Bson.Serialization.Attributes;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeModuleSystem
	{
		public static void Start(this ThemeModule self, IThemeHandler handler)
		{
			self.Start(handler.ID, handler.StartTime);
		}

		public static void Stop(this ThemeModule self, IThemeHandler handler)
		{
			self.Stop(handler.ID);
		}

		public static void Clear(this ThemeModule self, IThemeHandler handler)
		{
			self.Get(handler.ID, handler.StartTime)?.Clear();
		}
	}
}
