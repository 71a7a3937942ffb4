/*
 * Holds one battle's shared state and records on top of BattleComponent. It subscribes to battle
 * messages and turns them into skill triggers, buff grants, forge energy, death counts and the
 * final win or lose state. A spatial record counts every live unit by side, land or air, x slot
 * and floor, and keeps the near and far extreme units for targeting queries. Player inputs are
 * queued per frame, executed, and kept for the operation log, which OnOverBattle writes into the
 * battle record with the seed, tactics and team data. RunBattle and RunBattleServer step frames
 * while the Fighting state keeps m_UpdateFrame on, then chain into a continued battle built from
 * the data RecordCustomContinue stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using ETModel;

namespace ETHotfix
{
    [HideInHierarchy]
    public class BattleInfo : BattleComponent
    {
        /// <summary>
        /// Analytics object released in OnDisposed; FinalizeAnalytics exports it only when it is
        /// set.
        /// </summary>
        private BattleAnalytics m_Analytics;
        /// <summary>
        /// Cached id behind AnalyticsBattleId, cleared in OnDisposed.
        /// </summary>
        private string m_AnalyticsBattleId;

        /// <summary>
        /// 分析日志用的随机战斗ID（仅本地调试导出，不进入离线包/监管日志）
        /// </summary>
        public string AnalyticsBattleId
        {
            get
            {
                // With capture off no id is made or cached, and the getter returns null.
                if (!AnalyticsCaptureEnabled)
                {
                    return null;
                }
                // The first read with capture on creates a GUID in the "N" format, 32 hex digits
                // without hyphens, and later reads return that same value until OnDisposed clears
                // it.
                return m_AnalyticsBattleId ?? (m_AnalyticsBattleId = Guid.NewGuid().ToString("N"));
            }
        }

        public void SetAnalyticsBattleId(string value)
        {
        }

        /// <summary>
        /// Exports with no file and false as the second argument, while OnOverBattle passes the log
        /// file path and true to the Analytics property's Export.
        /// </summary>
        public void FinalizeAnalytics()
        {
            m_Analytics?.Export(null, false);
        }

        /// <summary>
        /// Fixed at false, so the branches guarded by this flag are skipped: no id is stored in the
        /// battle record, DoCustomContinue passes none on, and ExportAnalyzeLog removes the key.
        /// </summary>
        public bool AnalyticsCaptureEnabled
        {
            get => false;
        }

        /// <summary>
        /// Returns null, so the Analytics?. calls in OnStateChange and OnOverBattle do nothing.
        /// </summary>
        public BattleAnalytics Analytics => null;

        /// <summary>
        /// Scratch data cleared at each Register call.
        /// </summary>
        private DData args = new DData();

        /// <summary>
        /// Returns how long a shot takes and spawns nothing here: the flight time from
        /// BulletFactory is rounded up to the next 0.2 step, then stayTime is added.
        /// </summary>
        public Fix64 Shoot(ETRuntimeTree runtimeTree, MoveType moveType, string name, Fix64 speed, Fix3 startPos, Fix3 endPos,
            Fix64 stayTime, bool keepBullet = false, SingleSpecialCurveList curves = null, List<string> skins = null)
        {
            Fix64 moveTime = Fix64.zero;
            if (moveType == MoveType.Fall)
            {
                // A falling shot starts above its target: the start is the end position plus the
                // BulletOffset vector from the runtime tree's data, and the passed startPos is
                // replaced.
                startPos = endPos + runtimeTree.DData.QueryFix3("BulletOffset");
            }

            moveTime = BulletFactory.GetShootTime(moveType, startPos, endPos, speed);
            // Takes the integer part of time / 0.2 and always adds one step: 0.5 gives 2.5, then
            // 2, then 3 × 0.2 = 0.6; 0.1 gives 0.5, then 0, then 0.2.
            moveTime = (Fix64)(((moveTime / 0.2f).int_value + 1) * 0.2f);
            moveTime += stayTime;
            return moveTime;
        }

        /// <summary>
        /// OnAwake calls this only when the battle type is not None, and each handler below then
        /// runs for the message name it is subscribed to.
        /// </summary>
        protected virtual void Register()
        {
            //战斗开始前
            args.Clear();
            this.Subscribe("StartBattle", this.OnStartBattle, true);
            this.Subscribe("AfterStartBattle", this.OnAfterStartBattle, true);
            this.Subscribe<SkillData>("AfterAddSkill", this.OnAfterAddSkill, true);
            this.Subscribe<SubUnit, SubUnit, string>("BattleUnitCheck", this.OnBattleUnitCheck, true);
            this.Subscribe<long, long, BuffType>("UnitAllControled", this.OnUnitAllControled, true);
            this.Subscribe<long>("OnReleaseSkill", this.OnReleaseSkill, true);
            this.Subscribe<long>("AfterReleaseSkill", this.OnAfterReleaseSkill, true);
            this.Subscribe<int, long, long>("AfterSummonData", this.OnAfterSummonData, true);
            this.Subscribe<long, SubUnit>("AfterSummon", this.OnAfterSummon, true);
            this.Subscribe<SubUnit, SubUnit, int>("Crit", this.OnCrit, true);
            this.Subscribe<SubUnit, SubUnit, long>("SkillHited", this.OnSkillHited, true);
            this.Subscribe<SubUnit, SubUnit, long, int>("BeforeHeroHurt", this.OnBeforeHeroHurt, true);
            this.Subscribe<long, SubUnit>("SkilledTarget", this.OnSkilledTarget, true);
            this.Subscribe<TeamData, int, bool>("RefreshTeamHp", this.OnRefreshTeamHp, true);
            this.Subscribe<int, long>("AddNewEnemy", this.OnAddNewEnemy, true);
            this.Subscribe<long>("UnitDie", this.OnUnitDie, true);
            this.Subscribe<long>("AfterUnitDie", this.OnAfterUnitDie, true);
            this.Subscribe<bool, bool>("BattleOverEvent", this.OnBattleOver, true);

            this.Subscribe<long, Action<SubUnit>>("AddBattleUpdateAction", this.OnAddBattleUpdateAction, true);
            this.Subscribe<long>("RemoveBattleUpdateAction", this.OnRemoveBattleUpdateAction, true);
        }

        private void OnStartBattle()
        {
        }

        /// <summary>
        /// Gives every unit of every team its start-of-battle buffs, each unit acting as both
        /// source and target with the StarBattle trigger. Teams are walked in BattleTeams order and
        /// looked up in BattleTeamDict, and a key missing from the dictionary is skipped.
        /// </summary>
        private void OnAfterStartBattle()
        {
            for (int i = 0; i < this.BattleField.BattleTeams.Count; i++)
            {
                TeamData battleTeam;
                if (this.BattleField.BattleTeamDict.TryGetValue(this.BattleField.BattleTeams[i], out battleTeam))
                {
                    List<Int64> allAlive = battleTeam.GetAllUnit();
                    for (int j = 0; j < allAlive.Count; j++)
                    {
                        UnitData unit = battleTeam.GetUnit(allAlive[j]);
                        // A unit id with no unit ends the whole method, so the teams and units
                        // after it get no start buffs.
                        if (unit == null)
                        {
                            return;
                        }
                        SingleComponent<BuffHelper>.Instance.ReleaseBuff(this.BattleField, unit.Id, unit.Id, MethodTriggerType.StarBattle, 0);
                    }
                }
            }
        }

        private void OnAfterAddSkill(SkillData skillData)
        {
        }

        /// <summary>
        /// Turns a check key into a skill trigger: Hit and Damage fire on the attacker's skills
        /// against the target, while Hited, AnyHited and AnySkillHited fire on the target's skills
        /// against the attacker. A null unit or missing skill component skips the call.
        /// </summary>
        private void OnBattleUnitCheck(SubUnit fromUnit, SubUnit toUnit, string key)
        {
            // Keys not listed here, such as the Check_AllControl and Check_FrozenControl that
            // OnUnitAllControled publishes, do nothing in this handler.
            switch (key)
            {
                case "Check_Hit":
                    fromUnit?.SkillComponent?.OnTriggerSkill(RefTriggerType.Hit, toUnit);
                    break;
                case "Check_Hited":
                    toUnit?.SkillComponent?.OnTriggerSkill(RefTriggerType.Hited, fromUnit);
                    break;
                case "Check_AnyHited":
                    toUnit?.SkillComponent?.OnTriggerSkill(RefTriggerType.AnyHited, fromUnit);
                    break;
                case "Check_AnySkillHited":
                    toUnit?.SkillComponent?.OnTriggerSkill(RefTriggerType.AnySkillHited, fromUnit);
                    break;
                case "Check_Damage":
                    fromUnit?.SkillComponent?.OnTriggerSkill(RefTriggerType.Damage, toUnit);
                    break;
            }
        }

        /// <summary>
        /// Republishes a full-control event as BattleUnitCheck so handlers of that message see it;
        /// the ids are resolved to units that may be null.
        /// </summary>
        private void OnUnitAllControled(long fromId, long toId, BuffType buffType)
        {
            SubUnit fromUnit = BattleField.GetUnit(fromId);
            SubUnit toUnit = BattleField.GetUnit(toId);
            BattleField.MsgManager.Publish("BattleUnitCheck", fromUnit, toUnit, "Check_AllControl");

            // A frozen control sends a second, more specific check after the general one, so
            // listeners for the two keys fire in that order.
            if (buffType == BuffType.Frozen)
            {
                BattleField.MsgManager.Publish("BattleUnitCheck", fromUnit, toUnit, "Check_FrozenControl");
            }
        }

        /// <summary>
        /// Skipped when the release id is no longer usable, before any release data is read.
        /// </summary>
        private void OnReleaseSkill(long releaseID)
        {
            if (BattleField.UnAvailableSkill(releaseID))
            {
                return;
            }

            DData skillReleaseData = BattleField.SkillRelease.Get(releaseID);
            SkillData skillData = skillReleaseData.Query<SkillData>("SkillData");

            //重置主技能cd
            if (skillData.Unit?.UnitData != null && skillData.Unit.UnitData.GetBuffValue((int)BuffType.终极战争黑白) > 0)
            {
                // When the caster holds the 終极战争黑白 buff with a positive value, the
                // cooldown-reduction buff is removed and the base cooldown is set to zero; the
                // reset is reported through Log.Error.
                skillData.Unit.BuffComponent?.RemoveBuffByType(BuffType.AllSkillCDDesc);
                skillData.BaseSkillCD = Fix64.zero;
                Log.Error($"重置单位冷却时间：{skillData.Config.Id}--{skillData.BaseSkillCD}");
            }
        }

        /// <summary>
        /// Skipped when the release id is no longer usable.
        /// </summary>
        private void OnAfterReleaseSkill(long releaseId)
        {
            if (BattleField.UnAvailableSkill(releaseId))
            {
                return;
            }

            DData skillReleaseData = BattleField.SkillRelease.Get(releaseId);
            SkillData skillData = skillReleaseData.Query<SkillData>("SkillData");

            // Only a hero's main skill of Active release type adds forge energy, and it goes to
            // the castle of the caster's RealCamp; a missing castle or skill component skips it.
            if (skillData?.Unit != null
                && skillData.IsMainSkill
                && skillData.Config.SkillReleaseType == SkillReleaseType.Active
                && skillData.Unit.RefData.IsHero)
            {
                //主动技能发动，增加升晋能量
                BattleField.GetCastle(skillData.Unit.UnitData.RealCamp)?.SkillComponent?.AddEngramForgeHeroSkillEnergy();
            }
        }

        private void OnAfterSummonData(int skillId, long id, long releaseID)
        {
            if (BattleField.UnAvailableSkill(releaseID))
            {
                return;
            }

            DData skillReleaseData = BattleField.SkillRelease.Get(releaseID);
            SkillData skillData = skillReleaseData.Query<SkillData>("SkillData");
            UnitData unitData = skillData.BattleField.BattleUnit.GetUnitData(id);
        }

        private void OnAfterSummon(long releaseID, SubUnit unit)
        {
            BattleField.UnAvailableSkill(releaseID);
        }

        /// <summary>
        /// Only the target reaches the attacker's Crit trigger; the crit damage is not passed on.
        /// </summary>
        private void OnCrit(SubUnit unit, SubUnit target, int damage)
        {
            if (unit != null)
            {
                unit.SkillComponent?.OnTriggerSkill(RefTriggerType.Crit, target);
            }
        }

        private void OnSkillHited(SubUnit fromUnit, SubUnit unit, long releaseID)
        {
        }

        /// <summary>
        /// Forwards to BeforeHeroHurtTrigger with the hurt unit's id and the pending damage; unit
        /// must not be null here.
        /// </summary>
        private void OnBeforeHeroHurt(SubUnit fromUnit, SubUnit unit, long releaseID, int virDamage)
        {
            BattleField.MsgManager.Publish("BeforeHeroHurtTrigger", unit.Id, virDamage);
        }

        /// <summary>
        /// Applies skill-target buffs when a main skill lands on a living target; non-main skills
        /// and release ids no longer usable are ignored. A skill configured as IsEnemy releases
        /// SkillTarget buffs and, when the target is in the caster's enemy camp, adds the caster's
        /// SkillEnemy extra buff. Any other skill releases SkillSelf buffs and adds the SkillSelf
        /// extra buff to targets outside the enemy camp.
        /// </summary>
        private void OnSkilledTarget(long releaseID, SubUnit target)
        {
            if (target == null || target.IsDie)
            {
                return;
            }

            if (BattleField.UnAvailableSkill(releaseID))
            {
                return;
            }

            DData skillReleaseData = BattleField.SkillRelease.Get(releaseID);
            SkillData skillData = skillReleaseData.Query<SkillData>("SkillData");
            if (!skillData.IsMainSkill)
            {
                return;
            }

            if (skillData.Config.IsEnemy)
            {
                SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, skillData.Unit.Id, target.Id, MethodTriggerType.SkillTarget);
                if (skillData.Unit.EnemyCamp == target.RealCamp)
                {
                    AddEnemyBuff(skillData, target);
                }
            }
            else
            {
                SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, skillData.Unit.Id, target.Id, MethodTriggerType.SkillSelf);
                if (skillData.Unit.EnemyCamp != target.RealCamp)
                {
                    AddSelfBuff(skillData, target);
                }
            }
        }

        /// <summary>
        /// The caster's SkillEnemy buff acts as a carrier: its Other data holds, under Buff, the
        /// config id of the buff to create, and the new buff takes the carrier's Value before being
        /// added to the target. Without a SkillEnemy buff on the caster nothing happens.
        /// </summary>
        private void AddEnemyBuff(SkillData skillData, SubUnit target)
        {
            BuffData buffData = skillData.Unit.BuffComponent.GetBuff(BuffType.SkillEnemy);
            if (buffData != null)
            {
                int buffId = buffData.Other.QueryInt("Buff");
                UnitBuffConfig unitBuffConfig = UnitBuffConfigCategory.Instance.Get(buffId);
                BuffData data = BuffData.Create(unitBuffConfig);
                data.Value = buffData.Value;
                SingleComponent<BuffHelper>.Instance.AddBuff(data, target, null);
            }
        }

        /// <summary>
        /// Same pattern as AddEnemyBuff, with the caster's SkillSelf buff as the carrier.
        /// </summary>
        private void AddSelfBuff(SkillData skillData, SubUnit target)
        {
            BuffData buffData = skillData.Unit.BuffComponent.GetBuff(BuffType.SkillSelf);
            if (buffData != null)
            {
                int buffId = buffData.Other.QueryInt("Buff");
                UnitBuffConfig unitBuffConfig = UnitBuffConfigCategory.Instance.Get(buffId);
                BuffData data = BuffData.Create(unitBuffConfig);
                data.Value = buffData.Value;
                SingleComponent<BuffHelper>.Instance.AddBuff(data, target, null);
            }
        }

        /// <summary>
        /// Only the team is forwarded as UpdateTotalHp; value and isInit are not passed on.
        /// </summary>
        protected virtual void OnRefreshTeamHp(TeamData teamData, int value, bool isInit)
        {
            if (teamData == null)
            {
                return;
            }
            BattleField.MsgManager.Publish("UpdateTotalHp", teamData);
        }

        /// <summary>
        /// Raises the team's max HP by a joining unit's value while the battle runs. In boss-damage
        /// battles only the boss counts, so other arrivals leave the max unchanged; units without a
        /// team are skipped.
        /// </summary>
        protected virtual void OnAddNewEnemy(int value, long id)
        {
            if (!BattleField.InBattle)
            {
                return;
            }

            SubUnit subUnit = BattleField.GetUnit(id);
            if (subUnit?.BattleTeamData == null)
            {
                return;
            }

            if (BattleField.IsBossDamage)
            {
                if (BattleField.Boss == null || subUnit != BattleField.Boss)
                {
                    return;
                }
            }
            subUnit.BattleTeamData.BattleMaxHp += value;
        }

        /// <summary>
        /// Counts deaths while the battle runs, excluding Item units, by the unit's IsEnemy flag,
        /// and clears the unit from the near land slots.
        /// </summary>
        protected virtual void OnUnitDie(long id)
        {
            if (!BattleField.InBattle)
            {
                return;
            }

            SubUnit subUnit = BattleField.GetUnit(id);
            if (subUnit != null && subUnit.UnitData.Race != UnitRace.Item)
            {
                if (subUnit.UnitData.IsEnemy)
                {
                    ++EnemyDieNum;
                }
                else
                {
                    ++PlayerDieNum;
                }

                // If the unit matches the player's near land slot, the enemy's near land slot is
                // not checked.
                if (m_NearPlayerLandUnit == subUnit)
                {
                    m_NearPlayerLandUnit = null;
                }
                else if (m_NearEnemyLandUnit == subUnit)
                {
                    m_NearEnemyLandUnit = null;
                }

                // A hero's death feeds both castles: the castle of the unit's enemy camp with true
                // and the castle of its own camp with false.
                if (subUnit.RefData.IsHero)
                {
                    //我方单位死亡，给敌方主控加能量
                    BattleField.GetCastle(subUnit.UnitData.EnemyCamp)?.SkillComponent?.AddEngramForgeHeroDieEnergy(true);
                    //敌方单位死亡，给我方主控加能量
                    BattleField.GetCastle(subUnit.UnitData.RealCamp)?.SkillComponent?.AddEngramForgeHeroDieEnergy(false);
                }
            }
        }

        private void OnAfterUnitDie(long id)
        {
            if (!BattleField.InBattle)
            {
            }
        }

        /// <summary>
        /// Only the first battle-over message sets the result; later ones return because FinalState
        /// is no longer None. AlwaysWin turns a loss into a win before RefreshBattleOver runs, and
        /// isContinue is not read here.
        /// </summary>
        protected virtual void OnBattleOver(bool isWin, bool isContinue)
        {
            if (FinalState != BattleState.None)
                return;
            isWin = isWin || BattleField.AlwaysWin;
            FinalState = isWin ? BattleState.Win : BattleState.Lose;
            BattleField.RefreshBattleOver();
        }

        /// <summary>
        /// Keeps one update action per id inside the m_UpdateAction multicast: an existing action
        /// under the id is unsubscribed first, so adding twice for id 5 leaves only the second one
        /// running. A null action stops the id's effect but keeps the key.
        /// </summary>
        private void OnAddBattleUpdateAction(long id, Action<SubUnit> action)
        {
            if (m_BattleUpdateAction.ContainsKey(id) && m_BattleUpdateAction[id] != null)
            {
                m_UpdateAction -= m_BattleUpdateAction[id];
            }
            m_BattleUpdateAction[id] = action;
            m_UpdateAction += action;
        }

        /// <summary>
        /// Unsubscribes the id's action from the multicast and drops the key; an unknown id is
        /// ignored.
        /// </summary>
        private void OnRemoveBattleUpdateAction(long id)
        {
            if (m_BattleUpdateAction.ContainsKey(id))
            {
                if (m_BattleUpdateAction[id] != null)
                {
                    m_UpdateAction -= m_BattleUpdateAction[id];
                }
                m_BattleUpdateAction.Remove(id);
            }
        }

        #region 敌我方单位统计
        /// <summary>
        /// Extreme units per side and per land or air. For enemies the near slot holds the smallest
        /// x and the far slot the largest; for the player the near slot holds the largest x.
        /// </summary>
        private SubUnit m_NearPlayerLandUnit;
        private SubUnit m_NearEnemyLandUnit;
        private SubUnit m_NearPlayerAirUnit;
        private SubUnit m_NearEnemyAirUnit;
        private SubUnit m_FarPlayerLandUnit;
        private SubUnit m_FarEnemyLandUnit;
        private SubUnit m_FarPlayerAirUnit;
        private SubUnit m_FarEnemyAirUnit;

        /// <summary>
        /// Width of one x slot, two thirds of a unit; m_HalfDist is half of it and shifts positions
        /// so that slot keys round to the slot whose centre is closest.
        /// </summary>
        private Fix64 m_Dist = Fix64.inverse_1_3 * 2;
        private Fix64 m_HalfDist = Fix64.inverse_1_3;

        /// <summary>
        /// Slot keys run from -12 to 12, 25 slots per dictionary; positions outside that range are
        /// not counted in the slot dictionaries but still count in the side totals.
        /// </summary>
        private const int m_MaxX = 12;
        /// <summary>
        /// Unit counts per x slot for player land, enemy land, player air and enemy air, plus per
        /// floor 1 to 3 for each side, all changed through RefreshUnitNum.
        /// </summary>
        private Dictionary<int, int> m_LandNum;
        private Dictionary<int, int> m_EnemyLandNum;
        private Dictionary<int, int> m_AirNum;
        private Dictionary<int, int> m_EnemyAirNum;
        private Dictionary<int, int> m_FloorNum;
        private Dictionary<int, int> m_EnemyFloorNum;
        /// <summary>
        /// Recorded unit totals of the player and enemy sides, including units whose slot is out of
        /// range.
        /// </summary>
        private int m_Num, m_EnemyNum;

        /// <summary>
        /// Called in OnAwake; every slot key and floor key is pre-filled with zero so the getters
        /// can index them without a lookup check.
        /// </summary>
        private void InitRecord()
        {
            m_LandNum = new Dictionary<int, int>();
            m_EnemyLandNum = new Dictionary<int, int>();
            m_AirNum = new Dictionary<int, int>();
            m_EnemyAirNum = new Dictionary<int, int>();
            m_FloorNum = new Dictionary<int, int>();
            m_EnemyFloorNum = new Dictionary<int, int>();
            m_Num = m_EnemyNum = 0;
            for (int i = -m_MaxX; i <= m_MaxX; i++)
            {
                m_LandNum[i] = 0;
                m_EnemyLandNum[i] = 0;
                m_AirNum[i] = 0;
                m_EnemyAirNum[i] = 0;
            }
            for (int i = 1; i <= 3; i++)
            {
                m_FloorNum[i] = 0;
                m_EnemyFloorNum[i] = 0;
            }
        }

        /// <summary>
        /// Drops every record on dispose; the counting dictionaries become null, so RefreshUnitNum
        /// and the slot getters must not run afterwards.
        /// </summary>
        private void DisposeRecord()
        {
            m_NearPlayerLandUnit = null;
            m_NearEnemyLandUnit = null;
            m_NearPlayerAirUnit = null;
            m_NearEnemyAirUnit = null;

            m_FarPlayerLandUnit = null;
            m_FarEnemyLandUnit = null;
            m_FarPlayerAirUnit = null;
            m_FarEnemyAirUnit = null;

            m_LandNum = null;
            m_EnemyLandNum = null;
            m_AirNum = null;
            m_EnemyAirNum = null;
            m_FloorNum = null;
            m_EnemyFloorNum = null;
        }

        /// <summary>
        /// Clears the unit from every near and far slot it holds, so later updates can pick a new
        /// extreme unit.
        /// </summary>
        public void ClearUnitRecord(SubUnit unit)
        {
            if (m_NearEnemyLandUnit == unit)
            {
                m_NearEnemyLandUnit = null;
            }
            if (m_NearPlayerLandUnit == unit)
            {
                m_NearPlayerLandUnit = null;
            }
            if (m_NearPlayerAirUnit == unit)
            {
                m_NearPlayerAirUnit = null;
            }
            if (m_NearEnemyAirUnit == unit)
            {
                m_NearEnemyAirUnit = null;
            }

            if (m_FarEnemyLandUnit == unit)
            {
                m_FarEnemyLandUnit = null;
            }
            if (m_FarPlayerLandUnit == unit)
            {
                m_FarPlayerLandUnit = null;
            }
            if (m_FarPlayerAirUnit == unit)
            {
                m_FarPlayerAirUnit = null;
            }
            if (m_FarEnemyAirUnit == unit)
            {
                m_FarEnemyAirUnit = null;
            }
        }

        /// <summary>
        /// Per-update refresh of one unit: units that cannot be selected, and dead units in Explore
        /// battles, leave every slot, while others replace any slot they beat on x. A slot whose
        /// holder became unselectable is taken by the next unit seen.
        /// </summary>
        private void OnUnitUpdateRecord(SubUnit unit)
        {
            if (unit == null)
            {
                return;
            }

            bool ignoreUnit = unit.CantSelected || (unit.BattleType == BattleType.Explore && unit.IsDie);
            if (ignoreUnit)
            {
                ClearUnitRecord(unit);
            }
            else
            {
                // A unit without UnitData returns before its slot counts are refreshed.
                if (unit.UnitData == null)
                {
                    return;
                }

                // IsEnemyNow is the unit's current side, so a unit whose side changes is recorded
                // under its new side.
                if (unit.UnitData.IsEnemyNow)
                {
                    if (unit.UnitData.Site == (int)UnitSitEnum.Sky)
                    {
                        if (m_NearEnemyAirUnit == null || m_NearEnemyAirUnit.CantSelected || unit.Position.x < m_NearEnemyAirUnit.Position.x)
                        {
                            m_NearEnemyAirUnit = unit;
                        }
                        if (m_FarEnemyAirUnit == null || m_FarEnemyAirUnit.CantSelected || unit.Position.x > m_FarEnemyAirUnit.Position.x)
                        {
                            m_FarEnemyAirUnit = unit;
                        }
                    }
                    else
                    {
                        if (m_NearEnemyLandUnit == null || m_NearEnemyLandUnit.CantSelected || unit.Position.x < m_NearEnemyLandUnit.Position.x)
                        {
                            m_NearEnemyLandUnit = unit;
                        }
                        if (m_FarEnemyLandUnit == null || m_FarEnemyLandUnit.CantSelected || unit.Position.x > m_FarEnemyLandUnit.Position.x)
                        {
                            m_FarEnemyLandUnit = unit;
                        }
                    }
                }
                else
                {
                    if (unit.UnitData.Site == (int)UnitSitEnum.Sky)
                    {
                        if (m_NearPlayerAirUnit == null || m_NearPlayerAirUnit.CantSelected || unit.Position.x > m_NearPlayerAirUnit.Position.x)
                        {
                            m_NearPlayerAirUnit = unit;
                        }
                        if (m_FarPlayerAirUnit == null || m_FarPlayerAirUnit.CantSelected || unit.Position.x > m_FarPlayerAirUnit.Position.x)
                        {
                            m_FarPlayerAirUnit = unit;
                        }
                    }
                    else
                    {
                        // For the player side the near slot keeps the largest x: with the holder
                        // at x 1, a new unit at x 2 takes the slot.
                        if (m_NearPlayerLandUnit == null || m_NearPlayerLandUnit.CantSelected || unit.Position.x > m_NearPlayerLandUnit.Position.x)
                        {
                            m_NearPlayerLandUnit = unit;
                        }
                        if (m_FarPlayerLandUnit == null || m_FarPlayerLandUnit.CantSelected || unit.Position.x > m_FarPlayerLandUnit.Position.x)
                        {
                            m_FarPlayerLandUnit = unit;
                        }
                    }
                }
            }

            //记录
            RefreshUnitNums(unit);
        }

        /// <summary>
        /// Adds or moves the unit's count; the overload turns an ignored unit into a removal.
        /// </summary>
        public void RefreshUnitNums(SubUnit unit)
        {
            RefreshUnitNums(unit, true);
        }

        /// <summary>
        /// Moves a unit between slot counts using its last counted position, stored under
        /// BattleRecordPos, where DefaultFix3 means not counted. Invincible units and units without
        /// battle data are left as they are, neither added nor removed.
        /// </summary>
        public void RefreshUnitNums(SubUnit unit, bool isAdd)
        {
            if (unit.BattleData == null || unit.BattleUnitData == null || unit.BattleUnitData.IsInvincible)
            {
                return;
            }

            bool ignoreUnit = unit.CantSelected || (unit.BattleType == BattleType.Explore && unit.IsDie);
            isAdd = isAdd && !ignoreUnit;

            Fix3 pos = unit.Position;
            // Positions are counted relative to BattleField.MoveX, and the slot getters add it
            // back.
            pos.x -= BattleField.MoveX;

            //已有记录，取消记录
            if (unit.BattleData.ExistKey("BattleRecordPos"))
            {
                Fix3 recordPost = unit.BattleData.QueryFix3("BattleRecordPos");
                if (recordPost != GlobalConstant.DefaultFix3)
                {
                    // An unchanged position returns early, so a unit that has not moved is not
                    // counted twice.
                    if (isAdd && recordPost == pos)
                    {
                        return;
                    }
                    // The old count is removed using the unit's current side, site and floor.
                    RefreshUnitNum(unit, recordPost, false);
                }
            }

            if (isAdd)
            {
                // The floor is refreshed before counting so RealFloor matches the new position.
                unit.BattleUnitData?.RefreshFloor(pos);
                RefreshUnitNum(unit, pos, true);
                unit.BattleData.SetOther("BattleRecordPos", pos);
            }
            else
            {
                // A removal marks the record empty, so a later add starts fresh without removing
                // anything.
                unit.BattleData.SetOther("BattleRecordPos", GlobalConstant.DefaultFix3);
            }
        }

        /// <summary>
        /// Adds or subtracts one for the unit in its slot dictionary, its floor dictionary and its
        /// side total.
        /// </summary>
        private void RefreshUnitNum(SubUnit unit, Fix3 pos, bool isAdd)
        {
            if (unit.BattleUnitData == null || unit.BattleUnitData.IsInvincible)
            {
                return;
            }
            Fix64 realX = pos.x;
            // The half-slot shift is applied away from zero; on the positive side x = 1.2 becomes
            // 1.533, divided by 0.667 gives 2.3, and the integer part gives slot 2, whose centre
            // is 1.333.
            if (realX >= 0)
            {
                realX += m_HalfDist;
            }
            else
            {
                realX -= m_HalfDist;
            }

            int key = (realX / m_Dist).int_value;
            Dictionary<int, int> numDict,  floorNumDict;
            if (unit.IsEnemyNow)
            {
                numDict = unit.UnitData.Site == (int)UnitSitEnum.Sky ? m_EnemyAirNum : m_EnemyLandNum;
                floorNumDict = m_EnemyFloorNum;
                m_EnemyNum += isAdd ? 1 : -1;
            }
            else
            {
                numDict = unit.UnitData.Site == (int)UnitSitEnum.Sky ? m_AirNum : m_LandNum;
                floorNumDict = m_FloorNum;
                m_Num += isAdd ? 1 : -1;
            }

            // Floors outside 1 to 3 are not counted.
            int floor = unit.BattleUnitData.RealFloor;
            if (floorNumDict.ContainsKey(floor))
            {
                if (isAdd)
                {
                    floorNumDict[floor]++;
                }
                else
                {
                    floorNumDict[floor]--;
                }
            }

            if (numDict.ContainsKey(key))
            {
                if (isAdd)
                {
                    numDict[key]++;
                }
                else
                {
                    numDict[key]--;
                }
            }
        }

        /// <summary>
        /// 获取我方或敌方所有派系最集中的数目坐标
        /// </summary>
        public Fix64 GetLandMoreX(bool isEnemy)
        {
            // Returns the centre x of the busiest land slot of the chosen side in world units:
            // slot key times slot width plus MoveX. Ties keep the lowest key since only a strictly
            // larger count wins, and with no units the key stays 0 so the result is MoveX alone.
            // E.g. slot 3 holding most units gives 3 × 0.667 = 2, plus MoveX.
            int key = 0, value = 0;
            Dictionary<int, int> numDict = isEnemy ? m_EnemyLandNum : m_LandNum;
            for (int i = -m_MaxX; i <= m_MaxX; i++)
            {
                if (value < numDict[i])
                {
                    value = numDict[i];
                    key = i;
                }
            }
            return key * m_Dist + BattleField.MoveX;
        }

        /// <summary>
        /// Same search as GetLandMoreX over the air slots.
        /// </summary>
        public Fix64 GetAirMoreX(bool isEnemy)
        {
            int key = 0, value = 0;
            Dictionary<int, int> numDict = isEnemy ? m_EnemyAirNum : m_AirNum;
            for (int i = -m_MaxX; i <= m_MaxX; i++)
            {
                if (value < numDict[i])
                {
                    value = numDict[i];
                    key = i;
                }
            }
            return key * m_Dist + BattleField.MoveX;
        }

        /// <summary>
        /// Side totals kept by RefreshUnitNum, including units outside the slot range.
        /// </summary>
        public int GetAllNum(bool isEnemy)
        {
            return isEnemy ? m_EnemyNum : m_Num;
        }

        /// <summary>
        /// Sums the 25 slots of one side and layer, so units outside the slot range are left out,
        /// unlike GetAllNum(bool).
        /// </summary>
        public int GetAllNum(bool isEnemy, bool isLand)
        {
            int count = 0;
            Dictionary<int, int> numDict;
            if (isLand)
                numDict = isEnemy ? m_EnemyLandNum : m_LandNum;
            else
                numDict = isEnemy ? m_EnemyAirNum : m_AirNum;
            Dictionary<int, int> numDict2 = isEnemy ? m_EnemyAirNum : m_AirNum;
            for (int i = -m_MaxX; i <= m_MaxX; i++)
            {
                count += numDict[i];
            }

            return count;
        }

        /// <summary>
        /// Returns the centre x of the slot with the most land plus air units, with the same tie
        /// and empty rules as GetLandMoreX.
        /// </summary>
        public Fix64 GetAllMoreX(bool isEnemy, out bool isLand)
        {
            int key = 0, value = 0;
            Dictionary<int, int> numDict = isEnemy ? m_EnemyLandNum : m_LandNum;
            Dictionary<int, int> numDict2 = isEnemy ? m_EnemyAirNum : m_AirNum;
            isLand = false;
            for (int i = -m_MaxX; i <= m_MaxX; i++)
            {
                int temvalue = numDict[i] + numDict2[i];
                if (value < temvalue)
                {
                    value = temvalue;
                    key = i;

                    if (numDict2[i] < numDict[i])
                    {
                        isLand = true;
                    }
                }
            }
            return key * m_Dist + BattleField.MoveX;
        }

        /// <summary>
        /// 获取敌我派系最贴近的单位
        /// </summary>
        public SubUnit GetNearLandUnit(bool isEnemy)
        {
            // isEnemy names the asking side and the result comes from the other side: true returns
            // the player's near land unit.
            return isEnemy ? m_NearPlayerLandUnit : m_NearEnemyLandUnit;
        }

        /// <summary>
        /// Same side rule as GetNearLandUnit, for air units.
        /// </summary>
        public SubUnit GetNearAirUnit(bool isEnemy)
        {
            return isEnemy ? m_NearPlayerAirUnit : m_NearEnemyAirUnit;
        }

        /// <summary>
        /// Picks between the other side's near land and air units. With no land unit, or the same
        /// unit in both slots, the air slot is returned, possibly null; otherwise the unit further
        /// along x wins, larger x for the player side and smaller x for the enemy side, and equal x
        /// returns the air unit.
        /// </summary>
        public SubUnit GetNearUnit(bool isEnemy)
        {
            SubUnit landUnit = isEnemy ? m_NearPlayerLandUnit : m_NearEnemyLandUnit;
            SubUnit airUnit = isEnemy ? m_NearPlayerAirUnit : m_NearEnemyAirUnit;

            if (landUnit == null || landUnit == airUnit)//陆地都挂了 直接返回空中
            {
                return airUnit;
            }
            else
            {
                if (airUnit == null)
                {
                    return landUnit;
                }
                if (isEnemy)//Player
                {
                    return landUnit.Position.x > airUnit.Position.x ? landUnit : airUnit;
                }
                else
                {
                    return landUnit.Position.x < airUnit.Position.x ? landUnit : airUnit;
                }
            }
        }

        /// <summary>
        /// 获取敌我派系最偏的派系角色
        /// </summary>
        public SubUnit GetFarLandUnit(bool isEnemy)
        {
            // Far slots, with the same side rule as GetNearLandUnit.
            return isEnemy ? m_FarPlayerLandUnit : m_FarEnemyLandUnit;
        }

        public SubUnit GetFarAirUnit(bool isEnemy)
        {
            return isEnemy ? m_FarPlayerAirUnit : m_FarEnemyAirUnit;
        }

        /// <summary>
        /// Like GetNearUnit but for the far extreme: smaller x wins for the player side and larger
        /// x for the enemy side, and equal x returns the air unit.
        /// </summary>
        public SubUnit GetFarUnit(bool isEnemy)
        {
            SubUnit landUnit = isEnemy ? m_FarPlayerLandUnit : m_FarEnemyLandUnit;
            SubUnit airUnit = isEnemy ? m_FarPlayerAirUnit : m_FarEnemyAirUnit;

            if (landUnit == null || landUnit == airUnit)//陆地都挂了 直接返回空中
            {
                return airUnit;
            }
            else
            {
                if (airUnit == null)
                {
                    return landUnit;
                }
                if (isEnemy)//Player
                {
                    return landUnit.Position.x < airUnit.Position.x ? landUnit : airUnit;
                }
                else
                {
                    return landUnit.Position.x > airUnit.Position.x ? landUnit : airUnit;
                }
            }
        }

        /// <summary>
        /// Floor 1 to 3 with the most units of the side; ties keep the lower floor and an empty
        /// side returns 0.
        /// </summary>
        public int GetMaxUnitFloor(bool isEnemy)
        {
            Dictionary<int, int> floorNumDict = isEnemy ? m_EnemyFloorNum : m_FloorNum;
            int maxNum = 0;
            int maxFloor = 0;
            for (int i = 1; i <= 3; i++)
            {
                int num = floorNumDict[i];
                if (maxNum < num)
                {
                    maxNum = num;
                    maxFloor = i;
                }
            }
            return maxFloor;
        }

        /// <summary>
        /// Floors other than 1 to 3 give 0.
        /// </summary>
        public int GetFloorNum(bool isEnemy, int floor)
        {
            Dictionary<int, int> floorNumDict = isEnemy ? m_EnemyFloorNum : m_FloorNum;
            return floorNumDict.TryGetValue(floor, out int num) ? num : 0;
        }

        /// <summary>
        /// Debug dump of totals, floors and per-slot land|air counts written through Log.Error;
        /// returns silently once the records are disposed.
        /// </summary>
        public void PrintFloorNum()
        {
            if (m_FloorNum == null || m_EnemyFloorNum == null)
            {
                return;
            }

            string str = string.Empty;
            str += $"敌方: 总|{m_EnemyNum} 地面|{m_EnemyFloorNum[1]}，中间|{m_EnemyFloorNum[2]}，高空|{m_EnemyFloorNum[3]}" ;
            str += "\n";
            str += $"我方: 总|{m_Num} 地面|{m_FloorNum[1]}，中间|{m_FloorNum[2]}，高空|{m_FloorNum[3]}";
            str += "\n分布情况（地面|空中）：";
            str += "\n坐标：";
            for (int i = -m_MaxX; i <= m_MaxX; i++)
                str += (i * m_Dist + BattleField.MoveX).Format(2) + "  ";
            str += "\n敌方：";
            for (int i = -m_MaxX; i <= m_MaxX; i++)
                str += m_EnemyLandNum[i].ToString() + "|" + m_EnemyAirNum[i].ToString() + "  ";
            str += "\n我方：";
            for (int i = -m_MaxX; i <= m_MaxX; i++)
                str += m_LandNum[i].ToString() + "|" + m_AirNum[i].ToString() + "  ";
            Log.Error(str);
        }
        #endregion
        #region 公共属性
        /// <summary>
        /// Set from the battle type in InitPlayer and overridden by LevelType whenever that is not
        /// Other.
        /// </summary>
        public int Chapter;
        public int Level;
        public int Wave;
        public Player Player;
        public DData PlayerData;
        public DData EnemyData;
        public DData Other;
        /// <summary>
        /// True when a TestResult is stored in Other and no jump is in progress.
        /// </summary>
        public bool IsJumpDone { get { return !IsJumping && Other != null && Other.ContainsKey("TestResult"); } }
        /// <summary>
        /// Set through SetSeed, stored in the battle record and reused for a continued battle.
        /// </summary>
        public long Seed { get; private set; }

        public Action PreloadAction;

        public Fix64 TempWidth;

        /// <summary>
        /// Multicast of the per-id actions in m_BattleUpdateAction, called for each unit in
        /// OnUnitUpdate.
        /// </summary>
        private Action<SubUnit> m_UpdateAction;
        private Dictionary<long, Action<SubUnit>> m_BattleUpdateAction;

        // 半身像边界
        public Fix64 LeftLimit, RightLimit;
        // 战场边界
        public Fix64 LeftFieldLimit, RightFieldLimit;
        public Fix64 OriginLeftLimit, OriginRightLimit;

        /// <summary>
        /// Turned on when the state reaches Fighting and off in OnOverBattle; the RunBattle loops
        /// step frames only while it is on.
        /// </summary>
        private bool m_UpdateFrame;
        /// <summary>
        /// Tactic switches indexed by (int)TacticsSet.
        /// </summary>
        protected List<bool> TacticsSets;

        /// <summary>
        /// Inputs waiting for their frame; m_FullInputs keeps, in order, those that executed, for
        /// the operation log.
        /// </summary>
        protected ArrayX<ABattleInput> m_Inputs;
        protected List<ABattleInput> m_FullInputs;
        protected StringBuilder m_Logs;
        /// <summary>
        /// Battle record holding type, seed, tactics, team data and, at the end, the operation log
        /// and fill data; copied by ExportAnalyzeLog and GetFullLog.
        /// </summary>
        protected DData m_BattleDb;
        protected StringBuilder m_DetailLogs;

        /// <summary>
        /// One-shot callbacks run on the next fixed frame with true, or on dispose with false.
        /// </summary>
        protected Action<bool> m_FixedUpdateAction;

        /// <summary>
        /// 左右边界
        /// </summary>
        public Fix3 LandLimit { get; set; }
        public Fix3 AirLimit { get; set; }
        public Fix3 MiddleLimit { get; set; }

        /// <summary>
        /// 高度
        /// </summary>
        public Fix64 MapStartY { get; private set; }
        public Fix64 LandCenterY { get; private set; }
        public Fix64 MiddleStartY { get; private set; }
        public Fix64 HighStartY { get; private set; }

        /// <summary>
        /// 战斗随机数
        /// </summary>
        public RandomX FightRandom
        {
            // Each read appends the current seed to the log when PrintBattleLog is on, so reading
            // the property writes log lines in logging builds.
            get
            {
                if (GlobalConstant.PrintBattleLog && m_FightRandom != null)
                {
                    AddLog(m_FightRandom.GetSeed().ToString(), 0, false, true);
                }
                return m_FightRandom;
            }
        }

        /// <summary>
        /// UI随机数
        /// </summary>
        public RandomX DisplayRandom
        {
            // Shared UI random, a different object from m_FightRandom, so display rolls do not
            // draw from the fight sequence.
            get => RandomX.I;
        }

        /// <summary>
        /// 死亡数
        /// </summary>
        public int PlayerDieNum { get; private set; }
        public int EnemyDieNum { get; private set; }

        /// <summary>
        /// 最终随机数
        /// </summary>
        public long FinalSeed { get; private set; }

        /// <summary>
        /// 战斗状态
        /// </summary>
        public BattleState FinalState { get; private set; }

        /// <summary>
        /// 战斗是否超时(用于客户端结束战斗后，通知服务器结束处理)
        /// </summary>
        public bool IsTimeOut;
        public bool IsJumping;
        public bool IsJump;

        /// <summary>
        /// 退出
        /// </summary>
        public bool IsExit;

        /// <summary>
        /// 过渡百分比
        /// </summary>
        public float ViewPercent
        {
            get
            {
                // Fraction of the current fixed step already shown, clamped to 0..1: with
                // UpdateTime 0.95, FixedUnscaledTime 1.0 and a step of 0.1, 1 + (-0.05 / 0.1)
                // gives 0.5.
                return UnityEngine.Mathf.Clamp01(1 + (BattleField.FrameTimer.UpdateTime - BattleField.FrameTimer.FixedUnscaledTime) / BattleField.FrameTimer.FixedUnscaledDeltaTime);
            }
        }

        private RandomX m_FightRandom;
        public ETTask BattleOverTask;
        public Action EndAction;

        /// <summary>
        /// Test, replay and debug modes are flagged by the presence of their key in Other, whatever
        /// its value.
        /// </summary>
        public bool IsTestBattle { get { return Other != null && Other.ContainsKey("IsTest"); } }
        public bool IsReplayBattle { get { return Other != null && Other.ContainsKey("IsReplay"); } }
        public bool IsDebugBattle { get { return Other != null && Other.ContainsKey("IsDebug"); } }
        public virtual bool IsFocusBattle => false;
        public virtual bool RecordLog => false;

        #endregion

        /// <summary>
        /// Sets up a fresh battle: data containers, the fight random seeded from the instance id
        /// until SetSeed, zeroed limits and counters, the pending BattleOverTask, the input queues
        /// and the record dictionaries.
        /// </summary>
        protected override void OnAwake()
        {
            PlayerData = new DData();
            EnemyData = new DData();
            Other = new DData();

            m_FightRandom = new RandomX(this.InstanceId);
            LeftLimit = RightLimit = Fix64.zero;
            LeftFieldLimit = RightFieldLimit = Fix64.zero;
            OriginLeftLimit = OriginRightLimit = Fix64.zero;
            PlayerDieNum = EnemyDieNum = 0;
            BattleOverTask = ETTask.Create(false);
            FinalState = BattleState.None;

            if (BattleField.LevelType != LevelType.Other)
            {
                Chapter = (int)BattleField.LevelType;
            }

            m_UpdateAction = null;
            m_BattleUpdateAction = new Dictionary<long, Action<SubUnit>>();
            TacticsSets = new List<bool>();
            m_Inputs = ArrayX<ABattleInput>.Create(1);
            m_FullInputs = new List<ABattleInput>();
            IsTimeOut = false;
            IsJumping = false;
            IsJump = false;

            FinalSeed = 0;
            Wave = 1;
            m_BattleDb = new DData();
            m_BattleDb.SetInt("type", (int)BattleField.BattleType);

            InitRecord();
            // The detailed log exists only when RecordLog and PrintBattleLog are both on, and
            // AddLog writes to it only then.
            if (RecordLog && GlobalConstant.PrintBattleLog)
            {
                m_DetailLogs = new StringBuilder();
                AddLog($"[{DateMgr.Game.GetFormatTime("yyyy/MM/dd-HH:mm:ss")}] 创建战斗：[{BattleField.BattleType}]");
            }

            if (BattleField.BattleType != BattleType.None)
            {
                Register();
            }
        }

        /// <summary>
        /// Releases the battle in a set order: pending fixed-frame callbacks run with false, update
        /// actions and records are dropped, and EndAction runs once before being cleared.
        /// </summary>
        protected override void OnDisposed()
        {
            m_Analytics?.Dispose();
            m_Analytics = null;
            m_AnalyticsBattleId = null;
            base.OnDisposed();
            if (m_FixedUpdateAction != null)
            {
                // The field is cleared before the call, so the callbacks run once and any callback
                // they add is not part of this call.
                Action<bool> act = m_FixedUpdateAction;
                m_FixedUpdateAction = null;
                act.Invoke(false);
            }
            m_BattleUpdateAction.Clear();
            m_BattleUpdateAction = null;

            m_FightRandom = null;
            m_UpdateAction = null;

            DisposeRecord();
            Chapter = 0;
            Level = 0;
            Player = null;
            PlayerData = null;
            EnemyData = null;
            Other = null;
            PreloadAction = null;
            TacticsSets = null;
            EndAction?.Invoke();
            EndAction = null;
            m_UpdateFrame = false;
            m_Inputs.Dispose();
            m_Inputs = null;
            m_FullInputs = null;
            m_BattleDb = null;
            m_DetailLogs?.Clear();
            m_DetailLogs = null;
        }

        /// <summary>
        /// Runs the callbacks queued since the last fixed frame once, with true; a callback must
        /// add itself again to run on a later frame.
        /// </summary>
        public virtual void OnFixedBattleFrameUpdate()
        {
            if (m_FixedUpdateAction != null)
            {
                Action<bool> act = m_FixedUpdateAction;
                m_FixedUpdateAction = null;
                act.Invoke(true);
            }
        }

        /// <summary>
        /// Callbacks are combined, so several can wait for the same frame.
        /// </summary>
        public virtual void AddFixedUpdateAction(Action<bool> action)
        {
            m_FixedUpdateAction += action;
        }

        public virtual async ETTask BeforeEnterBattle()
        {
        }

        /// <summary>
        /// Sets the fight heights from the map: MapStartY is the battle height plus the skill y
        /// offset, and the middle, high and land-centre heights are offsets from it. Without a
        /// MapComponent the heights keep their previous values.
        /// </summary>
        public virtual async ETTask AfterEnterBattle()
        {
            if (RecordLog)
            {
                AddLog($"[{DateMgr.Game.GetFormatTime("yyyy/MM/dd-HH:mm:ss")}] 开始战斗：[{Chapter}-{Level}]]");
            }
            BattleField.DamageCount.InitData();
            if (SingleComponent<MapComponent>.Instance != null)
            {
                MapStartY = SingleComponent<MapComponent>.Instance.GetBattleHeight((int)BattleField.BattleType) + SingleComponent<MapComponent>.Instance.GetSkillYOffset(BattleField.BattleType);
                MiddleStartY = GlobalConstant.MiddleStart + MapStartY;
                HighStartY = GlobalConstant.AirStart + MapStartY;
                // The land centre is LandStart plus the row interval times the maximum row count
                // divided by 2, above MapStartY.
                LandCenterY = GlobalConstant.LandStart + GlobalConstant.RowInteval * SingleComponent<MapComponent>.Instance.GetMaxRow(true) / 2 + MapStartY;
            }
        }

        public virtual async ETTask AfterReadyBattle()
        {
        }

        public virtual async ETTask<bool> PreloadBattle(bool isMove = true)
        {
            await ETTask.CompletedTask;
            return true;
        }

        /// <summary>
        /// On entering Fighting: applies forced tactics, records team data, seed and tactics into
        /// the battle record, and turns m_UpdateFrame on, which RunBattle needs to step any frame.
        /// </summary>
        public virtual async ETVoid OnStateChange(BattleState oldState)
        {
            if (BattleField.State == BattleState.Fighting)
            {
                if (AnalyticsCaptureEnabled)
                {
                    m_BattleDb.SetString("analyticsBattleId", AnalyticsBattleId);
                }
                Analytics?.RegisterRoster();
                if (BattleField.CloseTacticsSet)
                {
                    SetTacticsSetAuto(true);
                }
                if (BattleField.LockSkillAnim)
                {
                    SetTacticsSet(TacticsSet.SkillRelease, true);
                }
                BattleField.RecordTeamData(m_BattleDb);
                m_BattleDb.SetLong("seed", Seed);
                m_BattleDb.SetString("tactics", BattleHelper.GetTacticsLog(TacticsSets));
                m_UpdateFrame = true;
            }
        }

        /// <summary>
        /// Stops the frame loop and writes the end of the record. FinalSeed is taken only while
        /// still 0, so a value set by CopyBattleResult is kept. Explore battles stop after the
        /// operation log and fill data, with no continuation data and no file.
        /// </summary>
        public virtual void OnOverBattle()
        {
            m_UpdateFrame = false;
            FinalState = BattleState.Finish;
            if (FinalSeed == 0)
            {
                FinalSeed = FightRandom.GetSeed();
            }

            List<string> logList = GetOperateLog();
            if (logList != null && logList.Count > 0)
            {
                m_BattleDb.Set("opt", logList);
            }
            if (BattleField.FillLogDb.Count > 0)
            {
                m_BattleDb.SetData("fill", BattleField.FillLogDb);
            }
            if (BattleField.BattleType == BattleType.Explore)
            {
                return;
            }

            // Continuation data is stored here so DoCustomContinue can read it from Other after
            // the loop.
            RecordCustomContinue();
            if (Other.ContainsKey("IsTest"))
            {
                m_BattleDb.SetFloat("PassTime", BattleHelper.Frame2Time(BattleField.FrameTimer.FrameCount));
            }

            // RecordLog is false in this class, so a file is written only by subclasses that turn
            // it on.
            bool recordable = RecordLog;
            if (recordable)
            {
                // The file name joins battle type, seed, begin time and wave with dashes; non-test
                // battles add -S.
                string fileName = $"{BattleField.BattleType}-{Seed}-{DateMgr.Game.GetTimeDesc((long)BattleField.BeginTime, "MMdd-HH_mm_ss")}-{Wave}";
                string folder = "../Logs/Battle";
                bool isAuto = BattleField.FrameTimer.TimeScale == 0 || BattleField.FrameTimer.FrameCount == 0;
                string testWindow = Other.QueryString("IsTest", null);
                bool isTest = !string.IsNullOrEmpty(testWindow);
                if (Player != null && !isTest)
                {
                    string raceName = null;
                    if (BattleField.BattleType == BattleType.RaceTower)
                    {
                        raceName = (BattleField as RaceTowerBattleField).Race.GetRaceLogType("联合作战-");
                    }
                }
                // Without PrintBattleLog the folder is emptied and no file is written; a test
                // battle writes to ../Logs/BattleTest/Logs under the test window name.
                if (!GlobalConstant.PrintBattleLog)
                    folder = string.Empty;
                else if (isTest)
                {
                    folder += "Test/Logs";
                    fileName = testWindow ?? "";
                }
                else
                    fileName += "-S";

                if (!string.IsNullOrEmpty(folder))
                {
                    AddLog($"[v{BattleMgr.FVersion}-{DateMgr.Game.GetFormatTime("yyyy/MM/dd-HH:mm:ss")}] 战斗结束：{(BattleField.State == BattleState.WinOver ? "胜利" : "失败")} [总帧数|{BattleField.FrameTimer.FrameCount}]  [总伤害|{BattleField.DamageCount.TotalUnitDamage}]");
                    string file = Path.Combine(folder, fileName + ".txt");
                    // Write failures are logged through Log.Error and do not stop the battle end.
                    try
                    {
                        if (!Directory.Exists(folder))
                        {
                            Directory.CreateDirectory(folder);
                        }
                        File.WriteAllText(file, this.GetLog() + "\n" + m_DetailLogs?.ToString());
                        Analytics?.Export(file, true);
                    }
                    catch (Exception e)
                    {
                        Log.Error($"导出战斗日志失败: {file} {e}");
                    }
                }
            }
        }

        public virtual void OnFinishBattle() { }

        /// <summary>
        /// Prepares the next segment of a multi-wave battle. On a win the enemy moves to its next
        /// wave, the player advances too only in independent mode, and otherwise the team cache
        /// from GetTeamCache(false) is kept; a loss mirrors this unless OverIfAnyFail is set. If
        /// any next team is missing, nothing is stored. E.g. a win at enemy wave 2 and player wave
        /// 1, not independent, stores lwave 1, rwave 3 and the cache.
        /// </summary>
        protected virtual void RecordCustomContinue()
        {
            // Jumped battles, marked by CopyBattleResult, store no continuation.
            if (!BattleField.EnableCustomContinue || IsJump)
            {
                return;
            }

            DData multiContinueData = new DData();
            BattleField.DamageCount.RecordMultiTeamData(multiContinueData);
            int nextEnemyWave = BattleField.GetTeamWave(true);
            int nextPlayerWave = BattleField.GetTeamWave(false);
            DData curPlayerData;
            DData curEnemyData;
            DData cacheData = null;
            if (BattleField.IsWin)
            {
                ++nextEnemyWave;
                curEnemyData = BattleField.GetFullTeamDb(BattleCamp.Enemy, nextEnemyWave);
                if (curEnemyData == null)
                {
                    return;
                }
                if (BattleField.IsIndependentContinue)
                {
                    ++nextPlayerWave;
                }
                curPlayerData = BattleField.GetFullTeamDb(BattleCamp.Player, nextPlayerWave);
                if (curPlayerData == null)
                {
                    return;
                }
                if (!BattleField.IsIndependentContinue)
                {
                    cacheData = BattleField.GetTeamCache(false);
                }
            }
            else
            {
                if (BattleField.OverIfAnyFail)
                {
                    return;
                }
                ++nextPlayerWave;
                curPlayerData = BattleField.GetFullTeamDb(BattleCamp.Player, nextPlayerWave);
                if (curPlayerData == null)
                {
                    return;
                }
                if (BattleField.IsIndependentContinue)
                {
                    ++nextEnemyWave;
                }
                curEnemyData = BattleField.GetFullTeamDb(BattleCamp.Enemy, nextEnemyWave);
                if (curEnemyData == null)
                {
                    return;
                }
                if (!BattleField.IsIndependentContinue)
                {
                    cacheData = BattleField.GetTeamCache(true);   
                }
            }
            multiContinueData.SetInt("lwave", nextPlayerWave);
            multiContinueData.SetInt("rwave", nextEnemyWave);
            multiContinueData.Set("left", curPlayerData);
            multiContinueData.Set("right", curEnemyData);
            if (cacheData != null)
            {
                multiContinueData.Set("cache", cacheData);
            }
            BattleField.RecordMultiTeamData(multiContinueData);
            Other.SetData("ContinueData", multiContinueData);
            Other.SetBoolean("IsMultipleContinueBattle", true);
        }

        /// <summary>
        /// Builds and enters the next battle from ContinueData, or returns null when there is none.
        /// The new battle reuses the seed, type and logic flag, is filled from the fill log with
        /// the team caches removed, and gets the cache back under teamcache after a win or
        /// eteamcache after a loss.
        /// </summary>
        public virtual async ETTask<BaseBattleField> DoCustomContinue()
        {
            DData continueData = Other.QueryData("ContinueData");
            if (continueData == null)
                return null;
            if (continueData.Count <= 0)
                return null;

            DData curPlayerData = continueData.QueryData("left");
            DData curEnemyData = continueData.QueryData("right");
            DData cacheData = continueData.QueryData("cache");
            bool prevIsWin = BattleField.IsWin;
            BaseBattleField battle = SingleEntity<BattleMgr>.Instance.CreateBattle(this.Seed, BattleField.BattleType, BattleField.IsLogic);
            battle.FillOtherData(BattleField.FillLogDb);
            battle.FillLogDb.Remove("teamcache");
            battle.FillLogDb.Remove("eteamcache");
            battle.BattleInfo.Wave = Wave + 1;
            if (AnalyticsCaptureEnabled)
            {
                battle.BattleInfo.SetAnalyticsBattleId(AnalyticsBattleId);
            }
            battle.SetChapter(Chapter);
            battle.SetLevel(Level);
            battle.CreateFullTeam(curPlayerData);
            battle.CreateFullTeam(curEnemyData, true);
            if (cacheData != null)
            {
                battle.FillLogDb.SetData(prevIsWin ? "teamcache" : "eteamcache", cacheData);
            }

            DData ttestResult = Other.QueryData("TestResult");
            if (ttestResult != null)
            {
                battle.BattleInfo.Other.SetData("TestResult", ttestResult);

                // 防止下一段继续测试和相似战斗匹配，使用当前战斗的测试战斗日志索引继续
                battle.BattleInfo.Other.SetString("FromLogIndex", ttestResult.QueryString("logIndex", null));
            }

            DData opposeResult = Other.QueryData("OpposeResult");
            if (opposeResult != null)
            {
                battle.BattleInfo.Other.SetData("OpposeResult", opposeResult);
            }

            // Waves default to 1 when missing.
            battle.ReadMultiTeamData(continueData, continueData.QueryInt("lwave", 1), continueData.QueryInt("rwave", 1));
            battle.DamageCount.ReadMultiTeamData(continueData);
            // Independent continuation moves both teams in; otherwise only the side that got a new
            // team moves, the enemy after a win and the player after a loss.
            if (battle.IsIndependentContinue)
            {
                battle.BattleInfo.Other.SetBoolean("PlayerMove", true);
                battle.BattleInfo.Other.SetBoolean("EnemyMove", true);
            }
            else
            {
                battle.BattleInfo.Other.SetBoolean(prevIsWin ? "EnemyMove" : "PlayerMove", true);
            }
            // A battle shown inside UI hands its view scale, parent and callbacks to the next one.
            if (BattleField.InUIView)
            {
                DData preOther = BattleField.BattleInfo.Other;
                DData curOther = battle.BattleInfo.Other;
                curOther.SetFloat("UIViewScale", preOther.QueryFloat("UIViewScale"));
                curOther.Set("UIViewParent", preOther.Query("UIViewParent"));
                curOther.Set("UIViewReadyAction", preOther.Query("UIViewReadyAction"));
                curOther.Set("UIViewEndTask", preOther.Query("UIViewEndTask"));
                curOther.Set("UIViewEndAction", preOther.Query("UIViewEndAction"));
            }
            await battle.OnCustomContinue();
            await battle.EnterBattle(false);
            // Returns null when either battle ended or was disposed while entering, so the caller
            // stops instead of running it.
            if (this.IsDisposed || battle.IsDisposed || battle.IsOver)
            {
                return null;
            }

            battle.ReadyBattle();
            return battle;
        }

        /// <summary>
        /// 战斗
        /// </summary>
        public async ETTask<BattleState> RunBattle(Action<BaseBattleField> overAction = null)
        {
            // Returns None when the fight never reached the Fighting state. Frames are stepped
            // synchronously until OnOverBattle turns the flag off; then any continuation replaces
            // this battle and runs recursively with the same overAction, so overAction runs only
            // for the last battle.
            if (!m_UpdateFrame)
            {
                return BattleState.None;
            }

            //战斗中
            BattleField.RefreshTimeScale(1000);
            while (m_UpdateFrame)
            {
                BattleField.FrameTimer.UpdateFrame(true);
            }

            // DoCustomContinue returns null when no ContinueData is stored, so a single battle
            // falls through to its result.
            BaseBattleField battle = await DoCustomContinue();
            if (battle != null)
            {
                BattleField.Dispose();
                return await battle.BattleInfo.RunBattle(overAction);
            }

            BattleState state = BattleField.State;
            overAction?.Invoke(BattleField);
            return state;
        }

        /// <summary>
        /// Server form of RunBattle: it also stops on IsTimeOut, continues only when the
        /// multiple-continue flag is set, and once running finishes and disposes the current battle
        /// itself on both paths.
        /// </summary>
        public async ETTask<BattleState> RunBattleServer(Action<BaseBattleField> overAction = null)
        {
            // A battle already over when it is run (won as it loaded: an enemy team with no unit) still
            // ends below, with its over action.
            if (!m_UpdateFrame && FinalState != BattleState.Finish)
            {
                return BattleState.None;
            }

            BattleField.RefreshTimeScale(1000);
            while (m_UpdateFrame)
            {
                BattleField.FrameTimer.UpdateFrame(true);

                // A timeout leaves the loop with m_UpdateFrame still on, and the state read below
                // is whatever the battle reached.
                if (IsTimeOut)
                {
                    break;
                }
            }

            if (Other.QueryBoolean("IsMultipleContinueBattle", false))
            {
                BaseBattleField battle = await DoCustomContinue();
                if (battle != null)
                {
                    BattleField.FinishBattle();
                    BattleField.Dispose();
                    return await battle.BattleInfo.RunBattleServer(overAction);
                }
            }

            BattleState state = BattleField.State;
            overAction?.Invoke(BattleField);
            BattleField.FinishBattle();
            BattleField.Dispose();
            return state;
        }

        /// <summary>
        /// Schedules the input for the frame after the current one, so it runs in the ExecuteInputs
        /// pass once the frame counter has advanced.
        /// </summary>
        public void AddOperate(ABattleInput inputData)
        {
            inputData.BattleField = BattleField;
            inputData.SetFrame(BattleField.FrameTimer.FrameCount + 1);
            m_Inputs.Add(inputData);
        }

        /// <summary>
        /// Executes the inputs due at exactly this frame. Each matched input leaves its slot
        /// whether it succeeded or not, but only successful ones join m_FullInputs and the
        /// operation log; inputs for other frames are left in place.
        /// </summary>
        public void ExecuteInputs()
        { 
            int frame = BattleField.FrameTimer.FrameCount;
            int len = m_Inputs.Length;
            for (int i = 0; i < len; ++i)
            {
                ABattleInput inputData = m_Inputs[i];
                if (inputData != null && inputData.Frame == frame)
                {
                    if (inputData.Execute())
                    {
                        m_FullInputs.Add(inputData);
                        if (RecordLog)
                        {
                            AddLog("指令:" + inputData.Serialize());
                        }
                    }
                    m_Inputs[i] = null;
                }
            }
            m_Inputs.Refresh();
        }

        /// <summary>
        /// Loads serialized inputs into the queue with the frames they carry. An empty entry ends
        /// the read, so entries after it are not loaded, and entries that fail to deserialize are
        /// skipped.
        /// </summary>
        public void AnalyzeOperate(List<string> list)
        {
            if (list == null || list.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < list.Count; ++i)
            {
                string str = list[i];
                if (string.IsNullOrEmpty(str))
                {
                    break;
                }

                ABattleInput inputData = ABattleInput.Deserialize(str);
                if (inputData != null)
                {
                    inputData.BattleField = BattleField;
                    m_Inputs.Add(inputData);
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when nothing executed; callers check both.
        /// </summary>
        public List<string> GetOperateLog()
        {
            if (m_FullInputs == null || m_FullInputs.Count <= 0)
            {
                return null;
            }

            List<string> list = new List<string>();
            for (int i = 0; i < m_FullInputs.Count; i++)
            {
                list.Add(m_FullInputs[i].Serialize());
            }
            return list;
        }

        /// <summary>
        /// 战斗数据
        /// </summary>
        /// <returns></returns>
        public DData ExportAnalyzeLog()
        {
            // Works on a copy of the battle record, so the live record is not changed; the
            // analytics id is set or removed to match the capture flag.
            DData logDb = new DData();
            logDb.Copy(m_BattleDb);
            if (AnalyticsCaptureEnabled)
            {
                logDb.SetString("analyticsBattleId", AnalyticsBattleId);
            }
            else
            {
                logDb.Remove("analyticsBattleId");
            }

            List<string> logList = GetOperateLog();
            if (logList != null && logList.Count > 0)
            {
                logDb.Set("opt", logList);
            }
            if (BattleField.FillLogDb.Count > 0)
            {
                logDb.SetData("fill", BattleField.FillLogDb);
            }
            return logDb;
        }

        /// <summary>
        /// isEnemy maps to level 2, tagged Warn, and the player side to level 0, tagged None.
        /// </summary>
        public void AddLog(string content, bool isEnemy, bool isClient = false, bool isConsole = false)
        {
            AddLog(content, isEnemy ? 2 : 0, isClient, isConsole);
        }

        /// <summary>
        /// Level 99 from the logic side goes to m_Logs when it exists. Other levels reach the
        /// detailed log only when RecordLog is on, the call is not from the client and the detailed
        /// log exists; levels 0 to 3 get a tag, others none, and each line is prefixed with the
        /// frame count. Explore battles log nothing.
        /// </summary>
        public virtual void AddLog(string content, int logLevel = 0, bool isClient = false, bool logShow = false)
        {
            if (string.IsNullOrEmpty(content) || BattleField.BattleType == BattleType.Explore)
            {
                return;
            }
            if (!isClient && logLevel == 99)
            {
                m_Logs?.AppendLine(content);
                return;
            }
            if (!RecordLog | isClient)
            {
                return;
            }
            if (m_DetailLogs == null)
            {
                return;
            }
            switch (logLevel)
            {
                case 0: m_DetailLogs.Append("[None]  ~ "); break;
                case 1: m_DetailLogs.Append("[Info]  ~ "); break;
                case 2: m_DetailLogs.Append("[Warn]  ~ "); break;
                case 3: m_DetailLogs.Append("[Error] ~ "); break;
            }
            m_DetailLogs.AppendLine($"第{BattleField.FrameTimer.FrameCount}帧: {content}");
        }

        /// <summary>
        /// Battle record as text, or an empty string once disposed.
        /// </summary>
        public virtual string GetLog()
        {
            return m_BattleDb?.ToString() ?? string.Empty;          
        }

        public virtual string GetFullTextLog()
        {
            return GetLog() + "\n" + m_DetailLogs?.ToString();
        }

        /// <summary>
        /// Copy of the battle record plus damage statistics, final seed and enemy kill count; the
        /// wave is written only past the first wave.
        /// </summary>
        public DData GetFullLog()
        {
            DData jsonDB = new DData();
            jsonDB.Copy(m_BattleDb);
            jsonDB.SetData("stat", BattleField.DamageCount.Export());
            jsonDB.SetLong("fseed", FinalSeed);
            // GetDieNum(false) returns EnemyDieNum.
            jsonDB.SetInt("killenemy", GetDieNum(false));
            if (Wave > 1)
                jsonDB.SetInt("fwave", Wave);
            if (BattleField.IsReplay)
            {
                jsonDB.SetBoolean("IsReplay", true);
            }
            return jsonDB;
        }

        #region B战斗公共日志

        /// <summary>清空指令日志</summary>
        public virtual void BLog_Clear()
        {
            if (m_BLog == null)
                return; 
            m_BLog.Clear();
        }

        /// <summary>Safe的清空并设置值</summary>
        public virtual void BLog_Set(string content)
        {
            // Nothing is buffered without PrintBattleLog.
            if (!GlobalConstant.PrintBattleLog)
                return;
            if (m_BLog == null)
                m_BLog = new StringBuilder();

            m_BLog.Clear();
            if (string.IsNullOrEmpty(content))
                return;
            m_BLog.Append(content);
        }

        /// <summary>追加日志内容</summary>
        public virtual void BLog_Add(object content)
        {
            if (!GlobalConstant.PrintBattleLog)
                return;
            if (m_BLog == null)
                m_BLog = new StringBuilder();
            m_BLog.Append(content);
        }

        /// <summary>添加公共日志</summary>
        public void AddBLog(string pref, bool isEnemy, bool isClient = false, bool noPrint = false)
        {
            AddBLog(pref, isEnemy ? 2 : 0, isClient, noPrint);
        }

        /// <summary>添加公共日志</summary>
        public void AddBLog(string pref, int logLevel = 0, bool isClient = false, bool noPrint = false)
        {
            if (m_BLog == null || m_BLog.Length <= 0)
                return;
            AddLog(pref + m_BLog?.ToString(), logLevel, isClient, noPrint);
        }

        /// <summary>
        /// Scratch buffer for building one line: BLog_Set or BLog_Add fill it, AddBLog writes it
        /// with a prefix through AddLog, and it stays filled until the next BLog_Set or BLog_Clear.
        /// </summary>
        private StringBuilder m_BLog;
        #endregion

        /// <summary>
        /// 设置随机种子
        /// </summary>
        public void SetSeed(long seed)
        {
            // Draws made before this call come from the instance-id seed set in OnAwake; Seed is
            // what the record and a continued battle reuse.
            Seed = seed;
            m_FightRandom.SetSeed(seed);
        }

        /// <summary>
        /// Stores the player and picks the chapter by battle type: fixed numbers for some modes,
        /// the profile's battle chapter for others and for the default, and no change for the
        /// versus-style modes listed at the end. A positive weak index from the player's role is
        /// saved in the fill log as cacheDay.
        /// </summary>
        public void InitPlayer(Player player)
        {
            if (player == null)
                return;
            Player = player;

            int weakIndex = 0;
            switch (BattleField.BattleType)
            {
                case BattleType.DailyBoss:
                    Chapter = player.Profile.BattleChapter;
                    Other.SetInt("BossID", DailyBossConfig.GetDailyBossId());
                    break;
                case BattleType.LegionBoss:
                    Chapter = player.Profile.BattleChapter;
                    break;
                case BattleType.CarnivalDungeon:
                    Chapter = 91000;//狂欢地下城
                    break;
                case BattleType.CarnivalDungeonBoss:
                    Chapter = 91000;//狂欢地下城
                    break;
                case BattleType.Tower:
                    Chapter = 50000;
                    weakIndex = player.Role.GetBattleLevelWeakIndex(BattleField.BattleType, player.Profile.TowerLevel);
                    break;
                case BattleType.SecretMap:
                    {
                        // The attribute dictionary is copied into a DData set on the field; with
                        // no dictionary the field's Attrs is left unchanged.
                        Dictionary<string, Fix64> dict = player.SecretMapInfo.GetAttrDict();
                        if (dict == null)
                        {
                            break;
                        }
                        DData attrDb = new DData();
                        dict.Foreach((string key, Fix64 value) =>
                        {
                            attrDb.SetFix64(key, value);
                        });
                        SecretMapBattleField mapField = this.BattleField as SecretMapBattleField;
                        mapField.Attrs = attrDb;
                    }
                    break;
                case BattleType.Lode:
                    Chapter = 70000;
                    break;
                case BattleType.LodeBoss:
                    Chapter = 90000;
                    weakIndex = player.Role.GetBattleLevelWeakIndex(BattleField.BattleType, player.Profile.LodeBossLevel);
                    break;
                case BattleType.ExercisePve:
                    Chapter = 80000;
                    break;
                case BattleType.Tohno:
                case BattleType.TohnoTower:
                    Chapter = 95000;
                    break;
                case BattleType.Kuroshio:
                case BattleType.KuroshioJoy:
                    Chapter = player.Profile.BattleChapter;
                    break;
                case BattleType.DiamondAdv:
                    Chapter = 100000;
                    break;
                case BattleType.ThemeDisplay:
                    Chapter = 110000;
                    break;
                case BattleType.HomeGuard:
                    Chapter = 115000;
                    break;
                case BattleType.DiceMapPvp:
                    Chapter = 120000;
                    break;
                case BattleType.TrialTowerSingle:
                    Chapter = 125000;
                    break;
                case BattleType.TrialTowerAll:
                    Chapter = 180000;
                    break;
                case BattleType.ThemeHeroPVP:
                    Chapter = 260000;
                    break;
                case BattleType.Rift:
                    Chapter = 270000;
                    break;
                case BattleType.Normal:
                    Chapter = player.Profile.BattleChapter;
                    weakIndex = player.Role.GetBattleLevelWeakIndex(BattleField.BattleType, player.TotalPassLevel);
                    break;
                case BattleType.PvEDisplay:
                    Chapter = 900000;
                    break;
                case BattleType.HeroPoetry:
                    Chapter = 280000;
                    break;
                case BattleType.HolyVault:
                    Chapter = 290000;
                    break;
                case BattleType.Ladder:
                case BattleType.Abyss:
                case BattleType.Duel:
                case BattleType.LegionWar:
                case BattleType.LegionWarRaid:
                case BattleType.RallyMatch:
                case BattleType.LegionCup:
                case BattleType.PlayerTest:
                    break;
                default:
                    Chapter = player.Profile.BattleChapter;
                    break;
            }

            // A LevelType other than Other overrides any chapter chosen above.
            if (BattleField.LevelType != LevelType.Other)
            {
                Chapter = (int)BattleField.LevelType;
            }
            
            if (weakIndex > 0)
            {
                BattleField.FillLogDb.SetInt("cacheDay", weakIndex);
            }
        }

        /// <summary>
        /// A missing or empty list becomes one false per TacticsSet value; a given list is kept as
        /// the same object.
        /// </summary>
        public void InitTactics(List<bool> list)
        {
            if (list == null || list.Count == 0)
            {
                list = new List<bool>();
                foreach (TacticsSet tacticsSet in Enum.GetValues(typeof(TacticsSet)))
                {
                    list.Add(false);
                }
            }
            TacticsSets = list;
        }

        /// <summary>
        /// Tactics that CollectionUtil marks as auto read as false while AutoBattle is off, unless
        /// isAuto is false.
        /// </summary>
        public bool GetTacticsSet(TacticsSet tactics, bool isAuto = true)
        {
            if (isAuto && SingleComponent<CollectionUtil>.Instance.IsAuto(tactics) && !GetTacticsSetEx(TacticsSet.AutoBattle))
            {
                return false;
            }
            return GetTacticsSetEx(tactics);
        }

        /// <summary>
        /// Indexes past the end of the list read as false.
        /// </summary>
        private bool GetTacticsSetEx(TacticsSet tactics)
        {
            int tacticsId = (int)tactics;
            return TacticsSets != null && TacticsSets.Count > tacticsId && TacticsSets[tacticsId];
        }

        /// <summary>
        /// Sets every tactic up to CostSpeed in enum order to isCheck, filling the list with
        /// defaults first if it is empty.
        /// </summary>
        public void SetTacticsSetAuto(bool isCheck)
        {
            if (TacticsSets.Count == 0)
            {
                InitTactics(null);
            }
            foreach (TacticsSet tacticsSet in Enum.GetValues(typeof(TacticsSet)))
            {
                if (tacticsSet <= TacticsSet.CostSpeed)
                {
                    TacticsSets[(int)tacticsSet] = isCheck;
                }
            }
        }

        /// <summary>
        /// Grows the list with false up to the tactic's index before setting it, so any tactic id
        /// can be written.
        /// </summary>
        public void SetTacticsSet(TacticsSet tactics, bool isCheck)
        {
            int tacticsId = (int)tactics;
            for (int i = TacticsSets.Count; i <= tacticsId; i++)
            {
                TacticsSets.Add(false);
            }
            bool lastIsCheck = TacticsSets[tacticsId];
            if (lastIsCheck == isCheck)
            {
                return;
            }

            TacticsSets[(int)tactics] = isCheck;
        }

        public DData GetData(bool isEnemy)
        {
            return isEnemy ? EnemyData : PlayerData;
        }

        /// <summary>
        /// Per unit update: runs all registered update actions, then refreshes the unit's slot
        /// records. A unit without UnitData is reported but still passed to the actions.
        /// </summary>
        public void OnUnitUpdate(SubUnit unit)
        {
            if (m_UpdateAction != null)
            {
                if (unit.UnitData == null)
                {
                    Log.Error("未死亡数据为空！");
                }
                m_UpdateAction(unit);
            }
            OnUnitUpdateRecord(unit);
        }

        /// <summary>
        /// isEnemy names the asking side: true returns the player's deaths, and false returns
        /// EnemyDieNum, the kills counted for the player.
        /// </summary>
        public int GetDieNum(bool isEnemy)
        {
            return isEnemy ? PlayerDieNum : EnemyDieNum;
        }

        /// <summary>
        /// Sky units get x from MiddleLimit and y from AirLimit; other sites get LandLimit.
        /// </summary>
        public Fix3 GetSiteLimit(int site, bool isMiddle = false)
        {
            return site == (int)UnitSitEnum.Sky ? Fix3.New(MiddleLimit.x, AirLimit.y) : LandLimit;
        }

        /// <summary>
        /// Adopts the outcome of a finished battle record: enemy deaths, final seed, a wave of at
        /// least 1 and the log index. IsJump is set, so RecordCustomContinue stores no continuation
        /// for this battle.
        /// </summary>
        public void CopyBattleResult(DData other)
        {
            EnemyDieNum = other.QueryInt("enemyDieNum", 0);
            FinalSeed = other.QueryLong("fseed", 0);
            Wave = Math.Max(1, other.QueryInt("fwave", 0));
            Other.SetString("FromLogIndex", other.QueryString("logIndex", null));
            IsJump = true;
        }

        public void SetBattleFinish()
        {
            FinalState = BattleState.Finish;
        }
    }
}
