/*
 * Finishes, one after another, each hook battle in a container whose BeginTime is above zero.
 */
using System;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    public static partial class HookBattleContainerExtension
    {
        public static async ETTask FinishAllHookBattle(this HookBattleContainer self)
        {
            foreach (HookBattleEns hookBattleEns in self.Values)
            {
                // Zero or negative means not started, so it is skipped.
                if (hookBattleEns.BeginTime <= 0)
                    continue;
                await hookBattleEns.FinishHookBattle();
            }
        }
    }
}
