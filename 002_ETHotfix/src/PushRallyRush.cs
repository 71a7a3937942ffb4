/*
 * Applies a pushed RallyRush score to a role: it reads id, time and score from the push arguments
 * and settles them in the shared RallyRush module, the same call Theme_RallyRush makes when it can
 * reach the role directly.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [Push(ThemeType = EThemeType.Theme_RallyRush)]
    public class PushRallyRush : IPushHandler
    {
        public override string Name => nameof(PushRallyRush);

        public override async ETTask Run(Role role, DData args)
        {
            int id = args.QueryInt("id");
            long time = args.QueryLong("time");
            int score = args.QueryInt("score");
            var module = ThemeComponentSystem.GetModule<RallyRushModule>(
                SingleComponent<ThemeComponent>.Instance, "RallyRush");
            ThemeModuleSystem.Balance(module, role, id, time, score);
            await ETTask.CompletedTask;
        }
    }
}
