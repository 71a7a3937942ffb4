/*
 * A multi-team PvE challenge dungeon battle. FillData loads chapter, level, day and bless.
 * OnEnterBattle sets the combined level before the base setup, then applies a day-based enemy
 * boost and a player bless boost, and logs the same keys. SideAllTeam gives each team a side
 * number and records it in BattleTeamSideDict.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class ChallengeBattleField : MultiplePveBattleField
    {
        public int  Chapter;
        public int  Level;
        public int  Day;
        public bool IsRepeat;
        public Fix64 Bless;
        
        public override BattleType  BattleType    => BattleType.Challenge;
        public override LevelType LevelType     => LevelType.Challenge;
        public override bool        BeforeBattleResult    => true;
        /// <summary>
        /// Skip is offered on repeat runs, or from chapter 3 on.
        /// </summary>
        public override bool        ShowJump => IsRepeat || Chapter >= 3;
        

        public override void FillData(DData data)
        {
            base.FillData(data);
            Chapter  = data.QueryInt("cpt", 0);
            Level    = data.QueryInt("lv",0);
            Day      = data.QueryInt("day",0);
            Bless  = data.QueryFix64("bless");
        }

        protected override void OnEnterBattle()
        {
            int totalLevel = ChallengeDungeonInfoExtension.GetTotalMultiLevel(Chapter, Level);
            // Set before the base entry steps run.
            SetLevel(totalLevel);
            
            base.OnEnterBattle();

            RefreshAttrs();
        
            FillLogDb.SetInt("cpt", Chapter);
            FillLogDb.SetInt("lv", Level);
            FillLogDb.SetInt("day", Day);
            FillLogDb.SetFix64("bless",Bless);
        }

        protected override void SideAllTeam()
        {
            List<TeamData> myCampTeams = GetCampTeams(BattleCamp.Player);
            for (int i = 0; i < myCampTeams.Count; i++)
            {
                // Player sides run 101, 201, 102, 103 and so on: the second team takes 201 and
                // later teams step back by one, so i = 2 gives 102.
                int  sideNo = 101 + i;
                if (i == 1)
                {
                    sideNo = 201;
                }
                else if (i > 1)
                {
                    sideNo--;
                }

                myCampTeams[i].SideNo = sideNo;
                BattleTeamSideDict[sideNo] = myCampTeams[i].InstanceId;
            }

            List<TeamData> enemyCamps = GetCampTeams(BattleCamp.Enemy);
            for (int i = 0; i < enemyCamps.Count; i++)
            {
                // Enemy sides start at 202 because 201 can belong to the second player team.
                int sideNo = 202 + i;
                enemyCamps[i].SideNo = sideNo;
                BattleTeamSideDict[sideNo] = enemyCamps[i].InstanceId;
            }
        }

        private void RefreshAttrs()
        {
            // A day of 0 or below applies no enemy boost.
            if (Day > 0)
            {
                ChallengeDungeonDebuffConfig debuffConfig =
                    ChallengeDungeonDebuffConfigCategory.Instance.Get(Day);
                Fix64 erosion = Fix64.zero;
                if (debuffConfig != null)
                {
                    // The stage key is chapter * 10 + level; for example, chapter 2 and level 5
                    // give 25. A missing debuff config leaves erosion at zero.
                    erosion = BattleHelper.GetErosionValue(Chapter * 10 + Level, debuffConfig.Values);
                }

                if (erosion > Fix64.zero)
                {
                    RefreshCampBasePlus(BattleCamp.Enemy, Fix64.hundred + erosion,
                        (long) MyPropCoefficient.Last);
                }
            }

            if (Bless > Fix64.zero)
            {
                // Bless is a percent bonus on top of 100 for the whole player camp; zero or a
                // negative value applies nothing.
                RefreshCampBasePlus(BattleCamp.Player, Fix64.hundred + Bless, (long) MyPropCoefficient.Last);
            }
        }
    }
}
