/*
 * Keeps the referenced draw unit excluded from DrawUnitPropConfigCategory while the theme is open.
 */
namespace ETHotfix
{
	public class Theme_HeroDraw : Theme_Common
	{
		protected override void OnStart(ETModel.TimeScheduler scheduler)
		{
			this.SyncState();
		}

		protected override void OnStop(ETModel.TimeScheduler scheduler)
		{
			this.SyncState(true);
		}

		protected override void OnScheduled(bool runInitEvent)
		{
			this.SyncState();
		}

		/// <summary>
		/// Start and schedule can only exclude. The unit is included again only on stop, and only
		/// if IsOpening is false by then.
		/// </summary>
		private void SyncState(bool stop = false)
		{
			if (IsOpening())
			{
				DrawUnitPropConfigCategory.Instance.Exclude(Config.RefConfig);
			}
			else if (stop)
			{
				DrawUnitPropConfigCategory.Instance.Include(Config.RefConfig);
			}
		}
	}
}
