/*
 * Runs a staged battle whose difficulty, level, unlock day and two-entry star list are either set
 * on the object or read back from saved DData by FillData. Entering the battle logs those four
 * values, sets BattleInfo's chapter and a combined level code, runs the base entry, sets a 180
 * battle time and then calls RefreshAttrs. RefreshAttrs looks up the config for the difficulty and
 * level pair and applies star buffs to the enemy and player camps. For an unlock day inside the
 * debuff table it also raises the enemy camp's base by a tier picked from the config Id.
 */
using System.Collections.Generic;

namespace ETHotfix
{
    public class HolyVaultBattleField : PlayerBattleField
    {
        public override BattleType BattleType => BattleType.HolyVault;
        public override ETModel.TeamType TeamType => (ETModel.TeamType)(int)ETModel.TeamType.HolyVault;
        public override bool BeforeBattleResult => true;

        /// <summary>
        /// 难度
        /// </summary>
        public int Difficulty { get; set; }
        /// <summary>
        /// 关卡编号
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// 解锁天数
        /// </summary>
        public int UnlockDay { get; set; }
        /// <summary>
        /// 星级列表
        /// </summary>
        public List<int> StarList { get; set; }

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
            // These log keys are the same keys FillData reads back.
            FillLogDb.SetInt("lv", Level);
            FillLogDb.SetInt("diff", Difficulty);
            FillLogDb.Set("star", StarList);
            FillLogDb.Set("day", UnlockDay);

            BattleInfo.Chapter = 280000;
            // Worked example: Difficulty 3 and Level 7 give 307. The codes stay distinct as long
            // as Level stays below 100.
            BattleInfo.Level = Difficulty * 100 + Level;

            base.OnEnterBattle();
            // This is assigned after the base entry, so it replaces any battle time the base call
            // left.
            BattleTime = 180;
            // RefreshAttrs runs last and indexes StarList[0] and StarList[1], so StarList must
            // hold at least two entries by this point.
            RefreshAttrs();
        }

        public override void FillData(ETModel.DData data)
        {
            base.FillData(data);
            Level = data.QueryInt("lv", 0);
            Difficulty = data.QueryInt("diff", 0);
            StarList = data.QueryIntList("star", false);
            UnlockDay = data.QueryInt("day");

            // OnEnterBattle assigns a different chapter, so whichever of the two methods runs
            // later decides BattleInfo.Chapter.
            BattleInfo.Chapter = 290000;
            BattleInfo.Level = Difficulty * 100 + Level;
        }

        private void RefreshAttrs()
        {
            var config = HolyVaultConfigCategory.Instance.GetConfig(Difficulty, Level);
            // The first star value picks the enemy buff set (type 1) and the second picks the
            // player buff set (type 2). Each entry is applied below to the whole camp under the
            // Hotfix group.
            Dictionary<string, Fix64> enemyStarAttrs = config.GetStarBuff(1, StarList[0]);
            Dictionary<string, Fix64> playerStarAttrs = config.GetStarBuff(2, StarList[1]);
            foreach (var keyValuePair in enemyStarAttrs)
            {
                string key = keyValuePair.Key;
                Fix64 value = keyValuePair.Value;
                RefreshCampAttr(BattleCamp.Enemy, key, value, AttrGroupType.Hotfix);
            }
            foreach (var keyValuePair in playerStarAttrs)
            {
                string key = keyValuePair.Key;
                Fix64 value = keyValuePair.Value;
                RefreshCampAttr(BattleCamp.Player, key, value, AttrGroupType.Hotfix);
            }

            //侵蚀
            if (UnlockDay > 0 && UnlockDay <= HolyVaultDebuffConfigCategory.Instance.MaxId)
            {
                // This lookup is only reached for an UnlockDay from 1 to MaxId. An UnlockDay of 0,
                // or one past the table, skips the base boost entirely.
                HolyVaultDebuffConfig erosionConfig = HolyVaultDebuffConfigCategory.Instance.Get(UnlockDay);
                if (erosionConfig != null)
                {
                    // Tier example with Check1 = 10 and Check2 = 20: config Id 5 gets nothing, Id
                    // 15 gets Value1 and Id 25 gets Value2. The boost is hundred plus the value,
                    // so a Value1 of 20 passes 120.
                    if (config.Id >= erosionConfig.Check1 && config.Id < erosionConfig.Check2)
                    {
                        RefreshCampBasePlus(BattleCamp.Enemy, Fix64.hundred + erosionConfig.Value1, AttrGroupType.Hotfix);
                    }
                    else if (config.Id >= erosionConfig.Check2)
                    {
                        RefreshCampBasePlus(BattleCamp.Enemy, Fix64.hundred + erosionConfig.Value2, AttrGroupType.Hotfix);
                    }
                }
                else
                {
                    // This is only reached when the day is in range but the table has no row for
                    // it. The logged text carries difficulty, level and day.
                    ETModel.Log.Error($"圣物宝库侵蚀配置不存在，难度：{Difficulty}，关卡：{Level}，解锁天数：{UnlockDay}");
                }
            }
        }
    }
}
