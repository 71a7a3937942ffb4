/*
 * Helpers for REPL admin commands that run per-role operations. They adapt synchronous role
 * actions to async ones and bracket an action with the player's begin and end calls. Per-role
 * failures are recorded into a shared DData keyed by role, and other helpers reset maze teams,
 * send attachment mail through the web admin API and transfer a role to another account.
 */
using System;
using ETModel;
using MongoDB.Bson;
using HttpMethod = System.Net.Http.HttpMethod;

namespace ETHotfix
{
    public partial class ReplCommandProvider : AReplCommandProvider
    {
        /// <summary>
        /// Lets a synchronous action be passed wherever an async Func&lt;Role, ETTask&gt; is
        /// expected; an exception from the action surfaces through the returned task.
        /// </summary>
        Func<Role, ETTask> WrapAsyncAction(Action<Role> action)
        {
            return async (r) =>
            {
                action.Invoke(r);
                await ETTask.CompletedTask;
            };
        }

        /// <summary>
        /// EndAction(false) runs even when the action throws. If only EndAction fails, its
        /// exception propagates. If both fail, the EndAction error is just logged, so the action's
        /// exception is the one rethrown.
        /// </summary>
        Func<Role, ETTask> WrapPlayerAction(Player player, Func<Role, ETTask> action)
        {
            // Captured once at wrap time so the log message can name the wrapped action.
            string actionName = action.Method.Name;
            return async (r) =>
            {
                Exception actionException = null;
                try
                {
                    player.BeginAction(false);
                    await action(r);
                }
                catch (Exception e)
                {
                    actionException = e;
                    throw;
                }
                finally
                {
                    try
                    {
                        await player.EndAction(false);
                    }
                    catch (Exception e)
                    {
                        if (actionException == null)
                        {
                            throw; //结束失败则直接抛出
                        }
                        else
                        {
                            player.LogError($"RUN2结束玩家操作失败，操作：{actionName}，异常：{e}");
                        }
                    }
                }
            };
        }

        async ETTask InternalExecutionByRoleFile(ExecutionContext context, string role, int dist, DData failure)
        {
            // Only failed results are written, so failure ends up holding just the roles that
            // failed, each mapped to its error result.
            DData result = await InternalGetRoleFileByName(context, role, dist);
            if (!AdminResult.IsSuccess(result))
            {
                failure.Set(role, result);
            }
        }

        static async ETTask ResetMazeInfo(Role r, ExecutionContext context)
        {
            // Slot 49 is emptied before being refilled from the PVE teams, and only then is the
            // maze data refreshed.
            r.Teams.Drop(49);
            r.Teams.CopyFromPve(49, true);
            // 刷新一下数据
            await r.MazeInfo.RefreshData(r.Player);
            context.Print("占星玩法重置：" + r.Guid + ":" + r.Name);
        }

        static async ETTask SendMailRoleAttach(DData args, DData failure)
        {
            var result = await WebAdminApi.Call("SendMailRoleAttach", args);
            if (!AdminResult.IsSuccess(result))
            {
                // Keyed by the "role" argument, or by null when args has none.
                failure.Set(args.QueryString("role", null), result);
            }
        }

        static async ETTask TransferAccount(Role r, string newAccount, ExecutionContext context)
        {
            var result = await LoginComponent.Instance.CMD_ACCOUNT_TRANSFER(r, new DData("account", newAccount));
            // Both outcomes are only printed, never thrown, so a batch over many roles keeps going
            // after one fails.
            if (!ErrType.IsSuccess(result))
            {
                context.Print($"[{ETModel.App.Name}-{r.Name}-{r.Guid}] 角色转移至账号 {newAccount} 失败: {ErrType.GetErrorDesc(result)}");
            }
            else
            {
                context.Print($"[{ETModel.App.Name}-{r.Name}-{r.Guid}] 角色成功转移至账号 {newAccount}");
            }
        }
    }
}
