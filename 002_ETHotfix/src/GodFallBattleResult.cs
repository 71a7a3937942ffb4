/*
 * Handles a pushed result of one partner battle. It reads time, score, state, round, index, win
 * flag and enemy from the args and logs the stored progress next to the incoming values. It then
 * raises the best score and the battle and win counts. The stored progress moves only when the
 * incoming state, or the round and index within the same state, is later. Every result's raw args
 * are kept in LogData under a key made from round and index.
 */
using ETModel;
using System;

namespace ETHotfix
{
    /// <summary>
    /// 诸神陨落 伙伴战斗结果
    /// </summary>
    public class GodFallBattleResult : IPushHandler
    {
        public override string Name => "GodFallBattleResult";

        public override async ETTask Run(Role role, DData args)
        {
            int time = args.QueryInt("t", 0); // 用时
            int score = args.QueryInt("s", 0); // 得分
            int state = args.QueryInt("state", 0);
            int round = args.QueryInt("r", 0);
            int index = args.QueryInt("i", 0);
            bool win = args.QueryBoolean("w", false);
            string enemy = args.QueryString("e", null);

            // The log captures the stored progress before any field is changed, so it has to stay
            // ahead of the updates below.
            DA.LogGodFallBattle(role.Player, 100, role.GodFallInfo.JoinTime.ToString(),
                new DData("time", role.GodFallInfo.Time,
                    "score", role.GodFallInfo.Score,
                    "state", role.GodFallInfo.LogState,
                    "round", role.GodFallInfo.NowRound,
                    "index", role.GodFallInfo.NowTeam),
                new DData("time", time,
                    "score", score,
                    "state", state,
                    "round", round,
                    "index", index,
                    "win", win,
                    "enemy", enemy));

            {
                // 提交记分
                role.GodFallInfo.MaxScore = Math.Max(role.GodFallInfo.MaxScore, score);
                role.GodFallInfo.BattleCount++;
                if(win)
                {
                    role.GodFallInfo.WinCount++;
                }
            }

            // 确保必要的日志数据已初始化
            if (role.GodFallInfo.LogData == null)
            {
                role.GodFallInfo.LogData = new DData();
            }

            // A higher state always moves progress forward, whatever the round and index. A lower
            // state leaves progress alone, but its args are still stored below.
            if (state > role.GodFallInfo.LogState)
            {
                int oldStateRoundType = AreaGodFallState.GetStateRoundState(role.GodFallInfo.LogState);
                int stateRoundType = AreaGodFallState.GetStateRoundState(state);

                role.GodFallInfo.LogState = state;
                role.GodFallInfo.NowRound = round;
                role.GodFallInfo.NowTeam = index;

                // Score and time are replaced only when the incoming time is at least the stored
                // one. For example, stored time 30 and incoming 25 keep the old score.
                if (role.GodFallInfo.Time <= time)
                {
                    role.GodFallInfo.Score = score;
                    role.GodFallInfo.Time = time;
                }

                // When the round type derived from the state rises, earlier entries are cleared
                // before the current result is added.
                if (stateRoundType > oldStateRoundType)
                {
                    role.GodFallInfo.LogData.Clear();
                }
            }
            else if (state == role.GodFallInfo.LogState)
            {
                // Within one state, progress advances by round first, then by index. Stored (2,3)
                // advances on (2,4) or (3,0) but not on (2,2).
                if (role.GodFallInfo.NowRound < round || (role.GodFallInfo.NowRound == round && role.GodFallInfo.NowTeam < index))
                {
                    role.GodFallInfo.NowRound = round;
                    role.GodFallInfo.NowTeam = index;

                    if (role.GodFallInfo.Time <= time)
                    {
                        role.GodFallInfo.Score = score;
                        role.GodFallInfo.Time = time;
                    }
                }
            }

            //把每一之路三回合的结果记上吧

            role.GodFallInfo.LogData.SetData((round * 100 + index).ToString(), args); //round放在100位

            // 触发数据修改
            role.GodFallInfo.LogData = role.GodFallInfo.LogData;
        }
    }

}
