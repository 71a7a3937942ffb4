/*
 * Base field for battles against another player's team: entry marks BattleKind as Against before
 * the base entry, and loading only waits for BattleInfo preloading, then refreshes the load state,
 * with no enemy spawning.
 */
using System;

namespace ETHotfix
{
    public class PlayerBattleField : BaseBattleField
    {
        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
        }

        protected override void OnEnterBattle()
        {
            BattleKind = BattleKind.Against;
            base.OnEnterBattle();
        }

        protected override void OnLoad()
        {
            LoadLevel().Coroutine();
        }

        private async ETModel.ETVoid LoadLevel()
        {
            try
            {
                bool flag = await BattleInfo.PreloadBattle(IsMoveEnter);
                // A failed preload stops here without refreshing the load state.
                if (!flag)
                    return;
                RefreshLoadState();
            }
            catch (Exception e) { ETModel.Log.Error(e); }
        }
    }
}
