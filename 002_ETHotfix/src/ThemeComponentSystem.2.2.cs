/*
 * Reloads the theme component on hot reload and runs theme hooks when a role enters the world. The
 * load system passes true to ThemeComponentSystem.Load. The enter-world event first notifies the
 * theme component. For a connected player it then signs every open spring sign theme and joins
 * god-fall when that is unlocked and not yet joined. It also unlocks id 172 for open camp war
 * themes.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class ThemeComponentLoadSystem : LoadSystem<ThemeComponent>
	{
		public override void Load(ThemeComponent self)
		{
			ThemeComponentSystem.Load(self,true);
		}
	}

	public static partial class ThemeComponentSystem
	{
	}

	[AsyncEvent]
	public class EnterWorld_Theme: AAsyncEvent<AsyncEvent.EnterWorld>
	{
		protected override async ETTask Run(AsyncEvent.EnterWorld arg)
		{
			ThemeComponentSystem.OnEnterWorld(SingleComponent<ThemeComponent>.Instance, arg.Role);
			if (arg.Role?.Player?.IsConnected == true)
			{
				foreach (var theme in arg.Role.Themes.Values)
				{
					if (theme is ThemeNewSpringSign themeSpringSign && themeSpringSign.IsOpening())
					{
						themeSpringSign.OnSign();
					}
				}
			}
			if (arg.Role?.Player?.IsConnected == true)
			{
				foreach (var theme in arg.Role.Themes.Values)
				{
					if (theme is ThemeGodFall themGodFall  && themGodFall.IsOpening())
					{
						var config = themGodFall.GetConfig();
						if (config.IsUnlock(themGodFall.Domain) && !themGodFall.Domain.GodFallInfo.IsJoin())
						{
							themGodFall.Domain.Player.JoinAreaGodFall();
						}
					}
					if (theme is ThemeCampWar themeCampWar && themeCampWar.IsOpening() && !themeCampWar.Domain.IsUnlock(172))
					{
						var config = themeCampWar.GetConfig();
						if (config.IsUnlock(themeCampWar.Domain))
						{
							// Each unlock is awaited inside the loop, so the unlocks run one at a
							// time.
							await themeCampWar.Domain.Player.DoUnlock(172, false);
						}
					}
				}
			}
			await ETTask.CompletedTask;
		}
	}
}
