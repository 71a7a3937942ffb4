/*
 * Collects the player's titles that currently count as bonuses. A title counts when its
 * figure-item config exists, it is not of Metadata type, and any time limit on it has not run out.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class AppellationExtension
	{
		/// <summary> 获取所有有效的加成称号配置 </summary>
		public static List<int> GetAllAdditive(this AppellationContainer self)
		{            
			List<int> outList = new List<int>();
            foreach (AppellationEns entry in self.Values)
            {
				if (entry.CanAdditive(true))
				{
					outList.Add(int.Parse(entry.Index));
				}
            }
			return outList;
		}

		/// <summary> 称号是否可以作为加成 </summary>
		public static bool CanAdditive(this AppellationEns self, bool checkActiva = true)
		{
			var config = FigureItemConfigCategory.Instance.Get(int.Parse(self.Index));
			if (config == null)
			{
				return false;
			}
			if (checkActiva && self.Type == AppellationType.Metadata)
			{
				return false;
			}
			if (!config.IsTimeLimit())
			{
				return true;
			}
			// Time is an expiry moment on the DateMgr.Game clock, so a title expiring exactly now
			// is already excluded.
			return self.Time - DateMgr.Game.Now > 0;
		}
	}
}
