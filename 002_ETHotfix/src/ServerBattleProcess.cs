/*
 * Runs the battle flow on the server. It adds audio and float-text components, resets tactics on
 * each new field, and can wait until every live battle field has ended. WaitBattleEnd counts live
 * fields with a RefCounter released by each field's EndAction; at zero it completes WaitBattleTask
 * on the next context tick. DisposeTask completes only when this process is disposed.
 * IsCheckBattle and CheckBattleEnd report or await both tasks.
 */
using ETModel;

//服务器的流程

namespace ETHotfix
{
    public class ServerBattleProcess : BaseBattleProcess
    {
        //等待战斗完毕的task
        private ETTask WaitBattleTask;
        //战斗全部完毕的task returnPool完毕task
        private ETTask DisposeTask;

        public override bool IsPool => true;
        /// <summary>
        /// These two components are added before the base components.
        /// </summary>
        public override void InitBattle()
        {
            var battleMgr = GetParent<BattleMgr>();
            battleMgr.AddComponent<AudioComponent>();
            battleMgr.AddComponent<FloatTextComponent>();
            base.InitBattle();
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            WaitBattleTask = null;
            // Completing DisposeTask here resumes anyone awaiting CheckBattleEnd or WaitBattleEnd.
            DisposeTask?.SetResult();
            DisposeTask = null;
        }

        public override void OnCreateBattle(BaseBattleField battleField)
        {
            base.OnCreateBattle(battleField);
            // Tactics are reset to null on creation; AnalyzeFullData later sets them from the
            // record.
            battleField.BattleInfo.InitTactics(null);
            // Any level type other than Other is used directly as the chapter number.
            if (battleField.LevelType != LevelType.Other)
                battleField.SetChapter((int)battleField.LevelType);
        }

        public override async ETTask OnFinishBattle(BaseBattleField battleField, System.Action endAction = null, bool isBalance = true)
        {
            await base.OnFinishBattle(battleField, endAction, isBalance);
        }

        public override void CreateTeam(BaseBattleField battleField, DData fullDb, bool isEnemy = true)
        {
            base.CreateTeam(battleField, fullDb, isEnemy);
        }

        /// <summary>
        /// True while either the battle-end wait or the dispose wait is still open.
        /// </summary>
        public override bool IsCheckBattle()
        {
            if (WaitBattleTask != null && !WaitBattleTask.IsCompleted)
            {
                return true;
            }

            if (DisposeTask != null && !DisposeTask.IsCompleted)
            {
                return true;
            }

            return false;
        }

        public override async ETTask CheckBattleEnd()
        {
            if (WaitBattleTask != null)
            {
                await WaitBattleTask;
            }

            if (DisposeTask != null)
            {
                var task = DisposeTask;
                await task;
            }
        }

        //等待战场结束
        public override async ETTask WaitBattleEnd()
        {
            if (IsDisposed) return;

            var battleMgr = GetParent<BattleMgr>();
            // Created once and completed only from OnDisposed.
            DisposeTask ??= ETTask.Create();

            // Later callers share the existing wait, and a completed one makes them return at
            // once.
            if (WaitBattleTask == null)
            {
                var battles = battleMgr.GetAll();
                var isHas = false;
                foreach (var field in battles.Values)
                {
                    if (field.IsDisposed) continue;

                    isHas = true;
                    break;
                }

                // With no live fields, nothing is tracked and the call returns without waiting.
                if (!isHas) return;

                WaitBattleTask = ETTask.Create();

                // One Retain per live field: with 3 fields, the third EndAction brings the count
                // to zero.
                var refCounter = Pool<RefCounter>.Take();
                refCounter.SetZeroAction(() =>
                {
                    // Completion is posted to the next tick of the synchronization context, and
                    // the counter is disposed there.
                    OneThreadSynchronizationContext.Instance.PostNext(() =>
                    {
                        WaitBattleTask.SetResult();
                        refCounter.Dispose();
                    });
                });
                foreach (var field in battles.Values)
                {
                    if (field.IsDisposed) continue;
                    refCounter.Retain();
                    // Each new wait adds another handler to EndAction.
                    field.BattleInfo.EndAction += () =>
                    {
                        //减少战斗计数
                        refCounter.Release();
                    };
                }
            }
            await WaitBattleTask;
        }
    }
}
