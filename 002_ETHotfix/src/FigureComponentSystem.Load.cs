using ETModel;

namespace ETHotfix
{
	// 外观组件的创建与重载
	public static partial class FigureComponentSystem
	{
		// How often Scan runs, in ms (guessed: every 5 seconds, well under AreaExpiredTime).
		private const long ScanInterval = 5 * 1000;

		/// <summary>
		/// The figures of other servers not cached yet are loaded in batches: every wait for them
		/// shares one load (LoadFigures). Scan runs every ScanInterval.
		/// </summary>
		public static void Awake(this FigureComponent self)
		{
			self.Task = ShareTask.Create(self.LoadFigures);
			self.Scanner = Scanner.Create(ScanInterval, self.Scan);
		}

		/// <summary>
		/// On a hotfix reload the waits still open keep the load they share; later ones load, and
		/// the scans run, with the reloaded code.
		/// </summary>
		public static void Load(this FigureComponent self)
		{
			self.Task.Rebind(self.LoadFigures);
			self.Scanner?.Dispose();
			self.Scanner = Scanner.Create(ScanInterval, self.Scan);
		}

		/// <summary>
		/// Adds the load of a local figure to the batch being run: the stored one (LoadFigureAsync reads this server's from redis).
		/// </summary>
		private static void AssureLocalLoaded(this FigureComponent self, string guid, MultiTask task)
		{
			task.Add(self.LoadFigureAsync(guid));
		}
	}
}
