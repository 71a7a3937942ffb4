/*
 * Runs a trial node battle whose teams carry state between battles. At entry, each remains config
 * id in the player team data changes attributes, buffs or castle behaviour, and the enemy teams
 * get percentage boosts from their trial level config. Loading restores saved HP for units in the
 * guard and charger robot slots. The battle start then restores those units' main and holy skill
 * progress. When the battle ends or is exported, each side's hero HP and skill progress is
 * captured once into PlayerData and EnemyData. Player entries are keyed by unit instance id and
 * enemy entries by slot id.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class TrialBattleField : PlayerBattleField
    {
        public override BattleType BattleType => BattleType.Trial;
        public override TeamType TeamType => TeamType.Trial;
        /// <summary>
        /// Read from the "eventType" entry in FillData and written into the battle log at entry.
        /// </summary>
        public TrialEventType TrialType;
        public int NodeId;
        /// <summary>
        /// Snapshot of player hero state built by RefreshBaattleData or taken from
        /// CopyBattleResult; while it is non-null no new snapshot is taken.
        /// </summary>
        public DData PlayerData;
        public DData EnemyData;
        public override bool BeforeBattleResult => true;
        public override bool PreJumpBeforeFight => true;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            // Clearing PlayerData matters because RefreshBaattleData only builds a snapshot while
            // PlayerData is null.
            PlayerData = null;
            EnemyData = null;
        }

        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();
            // A null remains list skips all attribute changes, but enemy scaling still runs.
            var remains = PlayerTeam.Data.QueryData("team").QueryIntList("Remains");
            if (remains != null)
            {
                foreach (var configId in remains)
                {
                    RefreshAttr(configId);
                }
            }
            RefreshEnemyAttr();
            
            FillLogDb.SetInt("nodeId", NodeId);
            FillLogDb.SetInt("eventType", (int)TrialType);

            BattleTime = 180;
        }
        
        /// <summary>
        /// Unlike the sibling fields, the base FillData is not called, so only the node id and
        /// event type are set here.
        /// </summary>
        public override void FillData(DData data)
        {
            NodeId = data.QueryInt("nodeId");
            TrialType = (TrialEventType)data.QueryInt("eventType");
        }

        /// <summary>
        /// Applies one remains config, chosen by its Type. Type 1 adds each listed attribute at its
        /// own value to all player camp teams. Types 2 and 3 scale the attributes by a count. Types
        /// 4 and 5 invoke the config's buff on the player or the enemy team. Type 6 updates the
        /// player castle's behave. An unknown id or an unlisted type changes nothing.
        /// </summary>
        private void RefreshAttr(int configId)
        {
            var config = TrialRemainsConfigCategory.Instance.Get(configId);
            if (config == null)
            {
                return;
            }
            switch (config.Type)
            {
                case 1:
                    RefreshTeamAttr(BattleCamp.Player,config);
                    break;
                case 2://玩家:1次死亡(以前存活的英雄的数量)
                {
                    var remainsWin = PlayerTeam.Data.QueryData("team").QueryData("RemainsWin");
                    // The per-config win record is keyed by the config id as a string, and its "v"
                    // entry is the count to reward.
                    var subD = remainsWin.QueryData(configId.ToString());
                    if (subD?.Count > 0)
                    {
                        int num = subD.QueryInt("v");
                        if (num > 0)
                        {
                            // The count is capped at AttrValue[1], and the reward per count is
                            // AttrValue[0]. Example: AttrValue {5, 3} with v = 4 caps to 3, so
                            // every listed attribute gets 15.
                            if (num > config.AttrValue[1])
                            {
                                num = config.AttrValue[1];
                            }

                            var total = config.AttrValue[0] * num;
                            RefreshTeamAttr(BattleCamp.Player, config, (Fix64)total);
                        }
                    }
                }
                    break;
                case 3://玩家
                {
                    int nums = 0;
                    // Counts heroes whose race matches any entry in config.Race; the break keeps a
                    // hero from being counted twice.
                    var datas = PlayerTeam.GetUnitDatas();
                    for (int i = 0; i < datas.Count; i++)
                    {
                        var unit = datas[i];
                        if (unit.IsHero)
                        {
                            for (int j = 0; j < config.Race.Length; j++)
                            {
                                if ((int)unit.RefData.UnitRace == config.Race[j])
                                {
                                    nums++;
                                    break;
                                }
                            }
                        }
                    }

                    if (nums > 0)
                    {
                        // Passing zero makes each attribute use its own AttrValue entry,
                        // multiplied by the hero count. Example: 3 matching heroes and an
                        // AttrValue of 10 add 30.
                        RefreshTeamAttr(BattleCamp.Player, config, Fix64.zero, nums);
                    }
                }
                    break;
                case 4://玩家 Buff
                    SingleComponent<BuffHelper>.Instance.InvokeTrial(config, config.Buff, PlayerTeam.BattleData);
                    break;
                case 5://敌人 Buff
                    SingleComponent<BuffHelper>.Instance.InvokeTrial(config, config.Buff, EnemyTeam.BattleData);
                    break;
                case 6://城堡位置
                    PlayerTeam.Castle.BattleData.UpdateBehave(config.Behave);
                    break;
            }
        }

        /// <summary>
        /// For every team in the camp, applies each config.Attr entry through GlobalAttrHelper with
        /// the tag 35. A value equal to zero counts as absent, so each attribute then takes
        /// AttrValue[j]; otherwise the single value is used for every attribute. Either way the
        /// amount is multiplied by multiple. When value is zero, AttrValue needs at least as many
        /// entries as Attr.
        /// </summary>
        private void RefreshTeamAttr(BattleCamp battleCamp,TrialRemainsConfig config,Fix64 value = default,int multiple = 1)
        {
            bool isZero = value == default(Fix64);
            var teams = GetCampTeams(battleCamp);
            if (teams != null)
            {
                for (int i = 0; i < teams.Count; i++)
                {
                    var team = teams[i];
                    if (team != null)
                    {
                        for (int j = 0; j < config.Attr.Length; j++)
                        {
                            var finalVal = isZero ? (Fix64)config.AttrValue[j] : value;
                            SingleComponent<GlobalAttrHelper>.Instance.Invoke(team.BattleData, config.Attr[j], finalVal * multiple, 35L);
                        }
                    }
                }
            }
        }

        private void RefreshEnemyAttr()
        {
            // The enemy team data names its trial level config by "ConfigId"; if no config
            // matches, no enemy scaling is applied.
            var levelId = EnemyTeam.Data.QueryData("team").QueryInt("ConfigId");
            var level = TrialLevelConfigCategory.Instance.Get(levelId);
            if (level == null)
            {
                return;
            }
            var teams = GetCampTeams(BattleCamp.Enemy);
            if (teams != null)
            {
                for (int i = 0; i < teams.Count; i++)
                {
                    var team = teams[i];
                    if (team != null)
                    {
                        // All five percentage attributes go to every enemy camp team with the tag
                        // 37, which keeps them apart from the remains changes applied with 35.
                        SingleComponent<GlobalAttrHelper>.Instance.Invoke(team.BattleData, "HpPercent", (Fix64)level.HpPercent, 37L);
                        SingleComponent<GlobalAttrHelper>.Instance.Invoke(team.BattleData, "AtnPercent", (Fix64)level.AtnPercent, 37L);
                        SingleComponent<GlobalAttrHelper>.Instance.Invoke(team.BattleData, "IntPercent", (Fix64)level.IntPercent, 37L);
                        SingleComponent<GlobalAttrHelper>.Instance.Invoke(team.BattleData, "DefPercent", (Fix64)level.DefPercent, 37L);
                        SingleComponent<GlobalAttrHelper>.Instance.Invoke(team.BattleData, "ResPercent", (Fix64)level.ResPercent, 37L);
                    }
                }
            }
        }

        protected override void OnLoad()
        {
            // The load runs as a coroutine that is not awaited, so completion is signalled only by
            // RefreshLoadState at its end.
            LoadLevel().Coroutine();
        }

        private async ETTask LoadLevel()
        {
            // If preloading fails, the method returns before RefreshLoadState, and the saved HP is
            // not restored.
            bool result = await BattleInfo.PreloadBattle(false);
            if (!result)
            {
                return;
            }
            // The guard and charger robot slots together are the only slots whose HP is restored;
            // OnStartBattle builds the same list again.
            List<int> preRoboteOpen = new List<int>();
            foreach (var slot in GlobalConstant.GuardRoboteSlot)
            {
                preRoboteOpen.Add(slot);
            }
            foreach (var slot in GlobalConstant.ChargerRoboteSlot)
            {
                preRoboteOpen.Add(slot);
            }
            var playerRemain = PlayerTeam.Data.QueryData("team").QueryData("TrialData");
            foreach (var slot in preRoboteOpen)
            {
                var unit = PlayerTeam.GetUnitBySlot(slot);
                if (unit != null)
                {
                    // Player HP is looked up by the unit instance id as a string, under the team's
                    // "TrialData" entry.
                    var unitData = playerRemain.QueryData(unit.UnitIID.ToString());
                    unit.SubUnit?.LifeComponent.FixHpPercent(unitData.QueryInt("HpP"), false, true);
                }
            }
            var enemyData = EnemyTeam.Data.QueryData("team").QueryDataList("SlotsData", false);
            foreach (var slot in preRoboteOpen)
            {
                var unit = EnemyTeam.GetUnitBySlot(slot);
                if (unit != null)
                {
                    // Enemy HP is matched by "SlotId" within the "SlotsData" list; the first match
                    // wins and later entries for the same slot are ignored.
                    foreach (var data in enemyData)
                    {
                        if (data.QueryInt("SlotId") == slot)
                        {
                            unit.SubUnit?.LifeComponent.FixHpPercent(data.QueryInt("HpP"), false, true);
                            break;
                        }
                    }
                }
            }
            // Load state is refreshed only after both sides' HP has been restored.
            RefreshLoadState();
        }
        /// <summary>
        /// After the base start, restores skill progress for units in the robot slots, using the
        /// same sources and keys as LoadLevel. The main skill always takes "SkillP". The holy item
        /// skill is reset only when the unit has a holy item level other than -1, the holy cooldown
        /// is non-zero and the saved "HolyP" is not -1.
        /// </summary>
        public override void OnStartBattle()
        {
            base.OnStartBattle();
            List<int> preRoboteOpen = new List<int>();
            foreach (var slot in GlobalConstant.GuardRoboteSlot)
            {
                preRoboteOpen.Add(slot);
            }
            foreach (var slot in GlobalConstant.ChargerRoboteSlot)
            {
                preRoboteOpen.Add(slot);
            }
            //战斗开始先刷新
            var playerRemain = PlayerTeam.Data.QueryData("team").QueryData("TrialData");
            foreach (var slot in preRoboteOpen)
            {
                var unit = PlayerTeam.GetUnitBySlot(slot);
                if (unit != null)
                {
                    var data = playerRemain.QueryData(unit.UnitIID.ToString());
                    unit.SubUnit?.SkillComponent.MainSkill.ResetTimePercent(data.QueryInt("SkillP"));
                    if (unit.TeamData.GetHolyItemLevel(unit.UnitId) != -1 && (unit.SubUnit?.SkillComponent?.GetHolyCoolTime().int_value ?? 0) != 0 && data.QueryInt("HolyP") != -1)
                    {
                        unit.SubUnit?.SkillComponent.HolyItemSkill.ResetTimePercent(data.QueryInt("HolyP"));
                    }
                }
            }
            var enemyData = EnemyTeam.Data.QueryData("team").QueryDataList("SlotsData", false);
            foreach (var slot in preRoboteOpen)
            {
                var unit = EnemyTeam.GetUnitBySlot(slot);
                if (unit != null)
                {
                    foreach (var data in enemyData)
                    {
                        if (data.QueryInt("SlotId") == slot)
                        {
                            unit.SubUnit?.SkillComponent.MainSkill.ResetTimePercent(data.QueryInt("SkillP"));
                            // Same holy item checks as for the player side, written as an early
                            // break; either way the loop stops at the first matching slot.
                            if (unit.TeamData.GetHolyItemLevel(unit.UnitId) == -1 ||
                                (unit.SubUnit?.SkillComponent?.GetHolyCoolTime().int_value ?? 0) == 0 ||
                                data.QueryInt("HolyP") == -1)
                            {
                                break;
                            }
                            unit.SubUnit?.SkillComponent.HolyItemSkill.ResetTimePercent(data.QueryInt("HolyP"));
                            break;
                        }
                    }
                }
            }
        }

        #region 回合外自动战斗相关

        /// <summary>
        /// The snapshot is built, if it does not exist yet, after the base export, and it is then
        /// attached under "playerData" and "enemyData".
        /// </summary>
        public override DData ExportQuickData(bool isFull = true)
        {
            DData data = base.ExportQuickData(isFull);
            RefreshBaattleData();
            data.SetData("playerData", PlayerData);
            data.SetData("enemyData", EnemyData);
            return data;
        }

        /// <summary>
        /// Taking the snapshots from the result means a later OverBattle keeps them instead of
        /// re-measuring, as long as the entries are not null.
        /// </summary>
        public override void CopyBattleResult(DData db)
        {
            base.CopyBattleResult(db);
            PlayerData = db.QueryData("playerData");
            EnemyData = db.QueryData("enemyData");
        }
        
        public override void OverBattle()
        {
            // The snapshot is taken before base.OverBattle, while the units still hold their
            // end-of-battle state.
            RefreshBaattleData();
            base.OverBattle();
        }

        /// <summary>
        /// Captures hero state once, for both teams. For each hero it stores HpP as a percentage (0
        /// if dead) along with SkillP and HolyP. A hero with HpP 0 keeps -1 for both skills.
        /// Otherwise SkillP is the main skill percent, or 0 if there is none, and HolyP is the holy
        /// skill percent, or -1 without one. Example: a living hero at 0.42 HP stores HpP 42. A
        /// living hero below 0.01 HP also rounds to 0 and so keeps -1 skill values.
        /// </summary>
        private void RefreshBaattleData()
        {
            if (PlayerData != null)
            {
                return;
            }
            PlayerData = new DData();
            EnemyData = new DData();
            var units = PlayerTeam.GetUnitDatas();
            foreach (var unit in units)
            {
                if (unit.IsHero)
                {
                    int hp = unit.SubUnit.IsDie ? 0 : (unit.SubUnit.LifeComponent.HpPercent * 100).int_value;
                    int skill = -1, holy = -1;
                    if (hp > 0)
                    {
                        skill = unit.SubUnit?.SkillComponent?.MainSkill?.GetPercent() ?? 0;
                        holy = unit.SubUnit?.SkillComponent?.HolyItemSkill?.GetPercent() ?? -1;
                    }

                    PlayerData.Add(unit.UnitIID.ToString(), new DData("HpP",hp,"SkillP",skill,"HolyP" ,holy));
                }
            }
            var units1 = EnemyTeam.GetUnitDatas();
            foreach (var unit in units1)
            {
                if (unit.IsHero)
                {
                    int hp = unit.SubUnit.IsDie ? 0 : (unit.SubUnit.LifeComponent.HpPercent * 100).int_value;
                    int skill = -1, holy = -1;
                    if (hp > 0)
                    {
                        skill = unit.SubUnit?.SkillComponent?.MainSkill?.GetPercent() ?? 0;
                        holy = unit.SubUnit?.SkillComponent?.HolyItemSkill?.GetPercent() ?? -1;
                    }

                    // Enemy entries are keyed by slot rather than by instance id, matching how
                    // LoadLevel and OnStartBattle look up enemy state.
                    EnemyData.Add(EnemyTeam.GetSlot(unit.UnitIID).ToString(), new DData("HpP", hp, "SkillP", skill, "HolyP", holy));
                }
            }
        }
        #endregion
    }
}
