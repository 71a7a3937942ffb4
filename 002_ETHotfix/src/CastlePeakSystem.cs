using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class CastlePeakComponentAwakeSystem : AwakeSystem<CastlePeakComponent>
    {
        public override void Awake(CastlePeakComponent self)
        {
            self.Init().Coroutine();
        }
    }

    /// <summary>
    /// 堡垒之巅 on this game server: its players climb the regions (1 to 6) by their score within the
    /// region, each battle against another player of their region. The climb's numbers show in no
    /// file and are guessed: a win is a point, PointsPerRegion points lift the role to the next
    /// region (its score starting again), the top lists hold TopCount players.
    /// </summary>
    public static partial class CastlePeakSystem
    {
        private const int PointsPerRegion = 10;
        private const int MaxRegion = 6;
        private const int TopCount = 10;
        private const string LogFrom = "堡垒之巅";

        public static async ETTask Init(this CastlePeakComponent self)
        {
            self.Data = await GameplayDomain.Create<CastlePeak>();
        }

        /// <summary>
        /// The role's place on the peak: its member, put on at the role's region and score the first time.
        /// </summary>
        private static CastlePeakMember GetOrAddMember(this CastlePeakComponent self, Role role)
        {
            CastlePeakMember member = self.Data.GetMember(role.Guid);
            if (member == null)
            {
                CastlePeakInfo info = role.CastlePeakInfo;
                member = self.Data.Members.AddMember(role.Guid, info.Region, info.Score);
            }
            return member;
        }

        private static void SetPlace(this CastlePeakComponent self, CastlePeakMember member, int region, int score)
        {
            self.Data.Members.DelRegion(member);
            member.Region = region;
            member.Score = score;
            self.Data.Members.AddRegion(member);
        }

        /// <summary>
        /// Finds the role an opponent: the other player of its region whose score is nearest its own.
        /// </summary>
        public static async ETTask<DData> CMD_CASTLEPEAK_MATCH(this CastlePeakComponent self, Role role, DData args)
        {
            if (self.Data == null)
            {
                return ResponseUtil.CommonError("NotOpen");
            }
            CastlePeakMember me = self.GetOrAddMember(role);
            CastlePeakMember enemy = null;
            foreach (CastlePeakMember member in self.Data.Members.Values)
            {
                if (member == me || member.Region != me.Region)
                {
                    continue;
                }
                if (enemy == null || Math.Abs(member.Score - me.Score) < Math.Abs(enemy.Score - me.Score))
                {
                    enemy = member;
                }
            }
            if (enemy == null)
            {
                return ResponseUtil.CommonError("CastlePeak_No_Enemy"); // the error's name guessed
            }

            Player other = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(enemy.Guid.UID());
            DData team = other?.Role.GetTeamDb(TeamType.Pvp3);
            if (team == null)
            {
                return ResponseUtil.CommonError("Battle_Data_Expired");
            }
            long seed = RandomX.I.Next(1, int.MaxValue);
            role.Player.AddBattle(BattleType.CastlePeak, seed, team);
            role.Player.AddBattleFills(BattleType.CastlePeak, new DData("guid", enemy.Guid, "name", other.Role.Name, "region", enemy.Region, "score", enemy.Score));
            await self.Data.SaveAsync();
            return new DData("seed", seed, "enemy", role.Player.GetBattleFills(BattleType.CastlePeak));
        }

        /// <summary>
        /// The opponent the last match found (its guid, name, region and score, and its team).
        /// </summary>
        public static async ETTask<DData> CMD_CASTLEPEAK_LOAD_OPPONENT(this CastlePeakComponent self, Role role, DData args)
        {
            DData enemy = role.Player.GetBattleFills(BattleType.CastlePeak);
            if (enemy == null)
            {
                return ResponseUtil.CommonError("Battle_Data_Expired");
            }
            await ETTask.CompletedTask;
            return new DData("enemy", enemy, "eteam", role.Player.GetBattleEnemy(BattleType.CastlePeak));
        }

        /// <summary>
        /// Fights the matched opponent with the role's Pvp3 team, once per free battle of the day; a win
        /// is a point (PointsPerRegion lift the role a region).
        /// </summary>
        public static async ETTask<DData> CMD_CASTLEPEAK_STARTBATTLE(this CastlePeakComponent self, Role role, DData args)
        {
            BattleType battleType = BattleType.CastlePeak;
            Player player = role.Player;
            CastlePeakInfo info = role.CastlePeakInfo;
            if (self.Data == null || info.Region >= 9)
            {
                return ResponseUtil.CommonError("NotOpen");
            }
            if (info.BattleCount >= info.GetMaxFreeBattleTimes())
            {
                return ResponseUtil.CommonError("Ladder_Match_AmountEmpty");
            }
            if (player.GetBattleEnemy(battleType) == null)
            {
                return player.CommonError(battleType, "Battle_Data_Expired");
            }

            args.Set("team", role.GetTeamDb(TeamType.Pvp3));
            args.SetLong("seed", player.GetBattleSeed(battleType));
            DData battle = await BattleHelper.QueryBattle(battleType, player, args, BattleCheckKind.Battle);
            player.RemoveBattle(battleType);
            if (!ErrType.IsSuccess(battle))
            {
                return battle;
            }

            info.BattleCount++;
            bool win = battle.QueryData("logDb")?.QueryBoolean("iswin") ?? false;
            if (win)
            {
                self.AddPoint(role);
            }
            return new DData("win", win, "region", info.Region, "score", info.Score, "resultDb", battle.QueryData("resultDb"));
        }

        /// <summary>
        /// A won battle's point: the score, or the next region once the region's points are made.
        /// </summary>
        public static void AddPoint(this CastlePeakComponent self, Role role)
        {
            CastlePeakInfo info = role.CastlePeakInfo;
            int region = info.Region;
            int score = info.Score + 1;
            if (score >= PointsPerRegion && region < MaxRegion)
            {
                region++;
                score = 0;
            }
            info.SetScore(region, score);
            info.MaxScore = Math.Max(info.MaxScore, CastlePeakConfig.BuildScore(region, score));
            self.SetPlace(self.GetOrAddMember(role), region, score);
            self.Data.SaveAsync().Coroutine();
        }

        /// <summary>
        /// The players of a region ("region", the role's own by default), best score first.
        /// </summary>
        public static async ETTask<DData> CMD_CASTLEPEAK_GET_LIST(this CastlePeakComponent self, Role role, DData args)
        {
            int region = args.QueryInt("region", role.CastlePeakInfo.Region);
            List<CastlePeakMember> members = self.GetMembers(member => member.Region == region);
            members.Sort((a, b) => b.Score.CompareTo(a.Score));
            return new DData("list", await ExportMembers(members));
        }

        /// <summary>
        /// The TopCount best players of the peak, by region and then score.
        /// </summary>
        public static async ETTask<DData> CMD_CASTLEPEAK_GET_TOPLIST(this CastlePeakComponent self, Role role, DData args)
        {
            List<CastlePeakMember> members = self.GetMembers(member => true);
            members.Sort((a, b) => CastlePeakConfig.BuildScore(b.Region, b.Score).CompareTo(CastlePeakConfig.BuildScore(a.Region, a.Score)));
            if (members.Count > TopCount)
            {
                members.RemoveRange(TopCount, members.Count - TopCount);
            }
            return new DData("list", await ExportMembers(members));
        }

        private static List<CastlePeakMember> GetMembers(this CastlePeakComponent self, Func<CastlePeakMember, bool> filter)
        {
            List<CastlePeakMember> members = new List<CastlePeakMember>();
            if (self.Data == null)
            {
                return members;
            }
            foreach (CastlePeakMember member in self.Data.Members.Values)
            {
                if (filter(member))
                {
                    members.Add(member);
                }
            }
            return members;
        }

        private static async ETTask<List<DData>> ExportMembers(List<CastlePeakMember> members)
        {
            List<DData> list = new List<DData>(members.Count);
            foreach (CastlePeakMember member in members)
            {
                list.Add(new DData("guid", member.Guid, "name", await Api.Figure.GetNameAsync(member.Guid), "region", member.Region, "score", member.Score));
            }
            return list;
        }

        /// <summary>
        /// The GM's reset of the peak (repair_data): every player back to the first region's start, or
        /// with clear, every player off the peak (what a season's reset keeps is in no file: guessed).
        /// </summary>
        public static void Reset(this CastlePeakComponent self, bool clear)
        {
            if (self.Data == null)
            {
                return;
            }
            if (clear)
            {
                self.Data.Members.Clear();
            }
            else
            {
                foreach (CastlePeakMember member in self.GetMembers(member => true))
                {
                    self.SetPlace(member, 1, 0);
                }
            }
            self.Data.SaveAsync().Coroutine();
        }
    }
}
