/*
 * Lets themes that own no data drive gameplay proxies. Initialization does nothing, and each
 * start, reload, stop or reset call is relayed, together with the handler itself, to the
 * registered area play proxies of type T.
 */
using ETModel;

namespace ETHotfix
{
	public abstract class AAreaThemeControlHandler : AAreaThemeHandler
	{
		protected override void OnInitialized()
		{
		}
	}

	public abstract class AAreaThemeServiceHandler<T> : AAreaThemeControlHandler
		where T : AreaPlayServiceProxy, IAreaThemeController
	{
		// **************************************************************** //

		protected override void OnStart(TimeScheduler scheduler)
		{
			// Matching is by runtime type, so a theme reaches only its own kind of proxy; with
			// none registered the call does nothing.
			foreach (var controller in SingleComponent<AreaPlayServiceComponent>.Instance.Proxys.Values)
			{
				if (controller is T value) value.OnStart(this);
			}
		}

		protected override void OnReload(TimeScheduler scheduler)
		{
			foreach (var controller in SingleComponent<AreaPlayServiceComponent>.Instance.Proxys.Values)
			{
				if (controller is T value) value.OnReload(this);
			}
		}

		protected override void OnStop(TimeScheduler scheduler)
		{
			foreach (var controller in SingleComponent<AreaPlayServiceComponent>.Instance.Proxys.Values)
			{
				if (controller is T value) value.OnStop(this);
			}
		}

		protected override void OnReset(TimeScheduler scheduler)
		{
			foreach (var controller in SingleComponent<AreaPlayServiceComponent>.Instance.Proxys.Values)
			{
				if (controller is T value) value.OnReset(this);
			}
		}
	}
}
