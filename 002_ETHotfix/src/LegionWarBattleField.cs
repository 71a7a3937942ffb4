/*
 * Runs a real-PvP battle for a map point. The player is boosted by mop-up level and the enemy by
 * the point's star rating. FillData supplies Star, PointId and MopUpLv; OnEnterBattle lets the
 * base set up first, logs the three values, refreshes group attributes on every team of each camp
 * and sets BattleTime to 180. For each of attack, HP, defence and resistance, a positive config
 * value is applied as the "Percent" attribute and a negative one as the "Dec" attribute with its
 * sign flipped. A zero value applies nothing.
 */
using ETModel;

namespace ETHotfix
{
    public class LegionWarBattleField : PlayerBattleField
    {
        public string PointGuid;
        public int PointId;
        /// <summary>
        /// Star and PointId together select the enemy's star config; both must be non-zero for any
        /// enemy bonus.
        /// </summary>
        public int Star;
        /// <summary>
        /// 0 means no player bonus.
        /// </summary>
        public int MopUpLv;

        public override BattleType BattleType => BattleType.LegionWar;

        public override TeamType TeamType => TeamType.Ladder;

        public override bool CloseTacticsSet => true;

        public override bool ExitJump => true;

        public override bool BeforeBattleResult => true;

        public override bool PreJumpBeforeFight => true;

        public override bool CantExit => true;

        public override bool IsRealPvp => true;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();
            FillLogDb.SetInt("star", Star);
            FillLogDb.SetInt("pointId", PointId);
            FillLogDb.SetInt("mopuplv", MopUpLv);
            // The player bonus is applied first, then the enemy bonus; each touches only its own
            // camp.
            AddPlayerAttr();
            AddEnemyAttr();
            BattleTime = 180;
        }

        public override void FillData(DData data)
        {
            Star = data.QueryInt("star");
            PointId = data.QueryInt("pointId");
            MopUpLv = data.QueryInt("mopuplv");
        }

        //基于星级参数才用加成 策划就是这样定的 所以救了吧
        void AddEnemyAttr()
        {
            // Unlike the player side, there is no fallback to the highest entry. A missing config
            // or a zero Star or PointId is logged, and no enemy bonus applies.
            var config = LegionWarStarConfigCategory.Instance.GetConfig(PointId, Star);
            if (config == null || Star == 0 || PointId == 0)
            {
                Log.Error($"不存在的军团战星级{PointId}{Star}");
                return;
            }

            Fix64 atk = config.Atk;
            Fix64 hp = config.Hp;
            Fix64 def = config.Def;
            Fix64 res = config.Res;

            var teams = GetCampTeams(BattleCamp.Enemy);
            if (teams != null)
            {
                for (int i = 0; i < teams.Count; i++)
                {
                    var team = teams[i];
                    if (team != null)
                    {
                        // Example: atk 20 refreshes AtkPercent with 20, while atk -20 refreshes
                        // AtkDec with 20.
                        if (atk > 0)
                        {
                            team.Groups.Refresh(29, "AtkPercent", atk);
                        }
                        else if (atk < 0)
                        {
                            team.Groups.Refresh(29, "AtkDec", atk * -1);
                        }

                        if (hp > 0)
                        {
                            team.Groups.Refresh(29, "HpPercent", hp);
                        }
                        else if (hp < 0)
                        {
                            team.Groups.Refresh(29, "HpDec", hp * -1);
                        }

                        if (def > 0)
                        {
                            team.Groups.Refresh(29, "DefPercent", def);
                        }
                        else if (def < 0)
                        {
                            team.Groups.Refresh(29, "DefDec", def * -1);
                        }

                        if (res > 0)
                        {
                            team.Groups.Refresh(29, "ResPercent", res);
                        }
                        else if (res < 0)
                        {
                            team.Groups.Refresh(29, "ResDec", res * -1);
                        }
                    }
                }
            }
        }

        void AddPlayerAttr()
        {
            // Level 0 means no bonus and is not an error.
            if (MopUpLv == 0)
            {
                return;
            }
            var config = LegionWarMopUpLvConfigCategory.Instance.Get(MopUpLv);
            // Levels above the highest id fall back to the top entry; a missing id within range is
            // logged and skipped.
            if (config == null && MopUpLv > LegionWarMopUpLvConfigCategory.Instance.MaxId)
            {
                config = LegionWarMopUpLvConfigCategory.Instance.GetMax();
            }

            if (config == null)
            {
                Log.Error($"不存在的军团战扫荡等级{MopUpLv}");
                return;
            }

            Fix64 atk = config.Atk;
            Fix64 hp = config.Hp;
            Fix64 def = config.Def;
            Fix64 res = config.Res;

            // Uses the same sign rule as the enemy side, applied to every player team.
            var teams = GetCampTeams(BattleCamp.Player);
            if (teams != null)
            {
                for (int i = 0; i < teams.Count; i++)
                {
                    var team = teams[i];
                    if (team != null)
                    {
                        if (atk > 0)
                        {
                            team.Groups.Refresh(29, "AtkPercent", atk);
                        }
                        else if (atk < 0)
                        {
                            team.Groups.Refresh(29, "AtkDec", atk * -1);
                        }

                        if (hp > 0)
                        {
                            team.Groups.Refresh(29, "HpPercent", hp);
                        }
                        else if (hp < 0)
                        {
                            team.Groups.Refresh(29, "HpDec", hp * -1);
                        }

                        if (def > 0)
                        {
                            team.Groups.Refresh(29, "DefPercent", def);
                        }
                        else if (def < 0)
                        {
                            team.Groups.Refresh(29, "DefDec", def * -1);
                        }

                        if (res > 0)
                        {
                            team.Groups.Refresh(29, "ResPercent", res);
                        }
                        else if (res < 0)
                        {
                            team.Groups.Refresh(29, "ResDec", res * -1);
                        }
                    }
                }
            }
        }
    }
}
