/*
 * Keeps every buff on one battle unit and turns buff additions, removals and trigger events into
 * stat, speed, shield and state changes. Each buff instance is stored by instance id in
 * m_BuffDatas and is also indexed by config id, by buff type and by trigger type, and all four
 * indexes change together. Types below 100 are exclusive: RefreshBuff sorts their instances and
 * applies only the head, recorded in m_TypeUseBuffs, while other types stack through
 * InvokeOnceBuff. Buffs arrive through the AddBuff overloads, which run veto, probability and
 * control-resistance checks first, and they fire through ReleaseBuff when a trigger occurs.
 */
using System;
using System.Collections.Generic;

using ETModel;
using Vector3 = UnityEngine.Vector3;

namespace ETHotfix
{
    /// <summary>
    /// 单位Buff组件
    /// </summary>
    [HideInHierarchy]
    public class UnitBuffComponent : BattleComponent
    {
        /// <summary>
        /// 异常Buff数量
        /// </summary>
        private int m_InAbnormalNum;

        /// <summary>
        /// 控制Buff数量
        /// </summary>
        private int m_ControlNum;

        /// <summary>
        /// 动作单位
        /// </summary>
        private SubUnit m_Unit;

        /// <summary>
        /// Set once the start-of-battle buffs have been loaded. OnBattleUpdate does nothing until
        /// then, and a local hero-drill presentation reads it so the load does not run twice.
        /// </summary>
        private bool m_IsInit;

        /// <summary>
        /// Set by ClearBuffs and reset to false in OnAwake. While it is set, RemoveBuffEx only
        /// drops indexes, and InvokeOnceBuff skips most new applications.
        /// </summary>
        private bool m_InDispose;

        /// <summary>
        /// 全部Buff
        /// </summary>
        private Dictionary<long, BuffData> m_BuffDatas;

        /// <summary>
        /// id类型Buff
        /// </summary>
        private Dictionary<int, List<long>> m_IdBuffs;

        /// <summary>
        /// Buff类型
        /// </summary>
        private Dictionary<int, List<long>> m_TypeBuffs;

        /// <summary>
        /// Buff触发类型
        /// </summary>
        private Dictionary<int, List<long>> m_TriggerBuffs;

        /// <summary>
        /// 最优单位Buff
        /// </summary>
        private Dictionary<int, long> m_TypeUseBuffs;

        /// <summary>
        /// 警戒半径检测区域
        /// </summary>
        private Dictionary<long, Vector3> m_CheckBuff;

        /// <summary>
        /// 不可移动
        /// </summary>
        public bool UnableMove
        {
            get
            {
                // Each check goes through ExistBuff(BuffType), which reports a type only when the
                // first listed instance of that type is active.
                return ExistBuff(BuffType.Dazy) || ExistBuff(BuffType.DazyAll)
                    || ExistBuff(BuffType.Frozen) || ExistBuff(BuffType.Imprison) || ExistBuff(BuffType.Dread)
                    || ExistBuff(BuffType.CantAction) || ExistBuff(BuffType.OffField);
            }
        }

        /// <summary>
        /// 不可攻击
        /// </summary>
        public bool UnableAtk
        {
            get
            {
                // Same state set as UnableMove plus CantAtk, so anything that stops movement here
                // also stops attacks.
                return ExistBuff(BuffType.Dazy) || ExistBuff(BuffType.DazyAll)
                    || ExistBuff(BuffType.Frozen) || ExistBuff(BuffType.Imprison) || ExistBuff(BuffType.CantAtk)
                    || ExistBuff(BuffType.Dread) || ExistBuff(BuffType.CantAction) || ExistBuff(BuffType.OffField);
            }
        }

        /// <summary>
        /// 不可使用技能
        /// </summary>
        public bool UnableSkill
        {
            get
            {
                // Unlike the movement checks, Imprison and Dread do not block skills here, while
                // Slience and StopSkill do.
                return ExistBuff(BuffType.Dazy) || ExistBuff(BuffType.DazyAll)
                    || ExistBuff(BuffType.Frozen) || ExistBuff(BuffType.Slience)
                    || ExistBuff(BuffType.CantAction) || ExistBuff(BuffType.StopSkill) || ExistBuff(BuffType.OffField);
            }
        }

        /// <summary>
        /// 不可复活
        /// </summary>
        public bool UnableRelive
        {
            get
            {
                return ExistBuff(BuffType.CantRelive) || ExistBuff(BuffType.TrialNoRelive);
            }
        }

        /// <summary>
        /// 不可使用技能（除被动技能）
        /// </summary>
        public bool UnableSkillPass
        {
            get
            {
                // A narrower set than UnableSkill: plain Dazy, Frozen and Slience are not
                // included, but CantCooldown is.
                return ExistBuff(BuffType.DazyAll) || ExistBuff(BuffType.CantCooldown) || ExistBuff(BuffType.StopSkill)
                    || ExistBuff(BuffType.OffField);
            }
        }

        /// <summary>
        /// 不可命中
        /// </summary>
        public bool UnableHit
        {
            get
            {
                return ExistBuff(BuffType.Blindness);
            }
        }

        /// <summary>
        /// 是否减速
        /// </summary>
        public bool SlowDown
        {
            get
            {
                return ExistBuff(BuffType.Slow);
            }
        }

        /// <summary>
        /// 是否无敌
        /// </summary>
        public bool Invincible
        {
            get
            {
                return ExistBuff(BuffType.Invincible);
            }
        }

        /// <summary>
        /// 是否濒死
        /// </summary>
        public bool KeepAlive
        {
            get
            {
                return ExistBuff(BuffType.KeepAlive);
            }
        }

        /// <summary>
        /// 异常Buff数量
        /// </summary>
        public int InAbnormalNum
        {
            get
            {
                return m_InAbnormalNum;
            }
        }

        /// <summary>
        /// 有异常状态
        /// </summary>
        public bool InAbnormal
        {
            get
            {
                // m_InAbnormalNum is raised and lowered by AddBuff, RefreshBuff, RemoveBuffEx and
                // RemoveBuffEffect, so this reflects the net number of abnormal applications
                // currently in force.
                return m_InAbnormalNum > 0;
            }
        }

        /// <summary>
        /// 控制中
        /// </summary>
        public bool InControl
        {
            get
            {
                // m_ControlNum follows the same add and remove paths as the abnormal counter,
                // counting only buffs with IsAllControl.
                return m_ControlNum > 0;
            }
        }

        /// <summary>
        /// 控制Buff数量
        /// </summary>
        public int ControlNum
        {
            get
            {
                return m_ControlNum;
            }
        }

        protected override void OnAwake()
        {
            // The owner must be a BasicUnit whose Unit is a SubUnit. The back-reference set next
            // lets other code reach this component through the unit.
            m_Unit = GetParent<BasicUnit>().Unit as SubUnit;
            m_Unit.BuffComponent = this;

            m_InAbnormalNum = 0;
            m_ControlNum = 0;
            m_InDispose = false;
            m_IsInit = false;

            // In BossRush this method hooks up neither the start-of-battle load nor the per-frame
            // update, so m_IsInit stays false unless PrepareHeroDrill sets it.
            if (m_Unit.BattleType != BattleType.BossRush)
            {
                // A unit created mid-battle loads its buffs at once; otherwise loading waits for
                // the StartBattle message.
                if (!m_Unit.BattleField.InBattle)
                {
                    BattleMsgExtend.Subscribe(this, "StartBattle", OnStartBattle, true);
                }
                else
                {
                    OnStartBattle();
                }

                m_Unit.BattleField.FrameTimer.BattleFrameUpdate += OnBattleUpdate;
            }
        }

        protected override void OnDisposed()
        {
            // The frame hook is removed before ClearBuffs runs, so OnBattleUpdate cannot fire
            // against collections being released. ClearBuffs returns the pooled collections only
            // when IsDisposed reports true.
            base.OnDisposed();
            m_IsInit = false;

            if (m_Unit.BattleType != BattleType.BossRush) 
            {
                m_Unit.BattleField.FrameTimer.BattleFrameUpdate -= OnBattleUpdate;
            }

            ClearBuffs();

            // The unit's back-reference is cleared last because ClearBuffs still reads m_Unit
            // while it undoes buff effects.
            m_Unit.BuffComponent = null;
            m_Unit = null;
        }

        public void OnBattleUpdate()
        {
            // No area is checked before the battle runs or before InitBuff has been called.
            if (!m_Unit.BattleField.InBattle || !m_IsInit)
            {
                return;
            }

            if (m_CheckBuff != null)
            {
                // Each m_CheckBuff entry stores an area on the x axis: Value.x is the centre and
                // Value.y is the allowed distance. With x = 10 and y = 3, a unit at x = 14 is 4
                // away, which is more than 3, so the buff with that id is removed. Ids that no
                // longer exist are ignored, and RemoveBuff treats ids below 99999 as buff types.
                foreach (KeyValuePair<long, Vector3> kv in m_CheckBuff)
                {
                    if (ExistBuff(kv.Key) && Fix64.Abs(kv.Value.x - m_Unit.Position.x) > (Fix64)kv.Value.y)
                    {
                        RemoveBuff(kv.Key);
                    }
                }
            }
        }

        private void OnStartBattle()
        {
            HeroDrillBattleField localPresentation = BattleField as HeroDrillBattleField;
            // For a local hero-drill presentation, PrepareHeroDrill may already have done the
            // load, and this check stops a second run. Other battle fields load on every call.
            if (localPresentation != null && localPresentation.IsLocalPresentation && m_IsInit)
            {
                return;
            }

            m_IsInit = true;
            // The presentation's initial state is applied after InitBuff so that it sees the buffs
            // just added. For other battle fields the cast yields null and nothing happens.
            InitBuff();
            (BattleField as HeroDrillBattleField)?.ApplyPresentationInitialState(m_Unit);
        }

        public void PrepareHeroDrill()
        {
            HeroDrillBattleField localPresentation = BattleField as HeroDrillBattleField;
            // Lets a local hero-drill presentation load buffs before the StartBattle message
            // arrives. OnStartBattle then returns early when the message comes, because m_IsInit
            // is already set.
            if (localPresentation != null && localPresentation.IsLocalPresentation && !m_IsInit)
            {
                OnStartBattle();
            }
        }

        /// <summary>
        /// 初始化Buff
        /// </summary>
        private void InitBuff()
        {
            // Skips loading when the component has already been disposed and its unit detached.
            if (m_Unit == null)
            {
                return;
            }

            // 通用Buff
            ArrayX<BuffData> buffs = m_Unit.UnitData.BattleData.Buffs.GetBuffs(AttrBuffType.AllBuff, 0);
            if (buffs != null)
            {
                for (int i = 0; i < buffs.Count; i++)
                {
                    // Every buff in this method is added with isInvoke false, so exclusive types
                    // below 100 are not refreshed after each addition. The final pass at the end
                    // of InitBuff picks and applies one instance per type instead.
                    AddRefBuff(buffs[i], m_Unit, false);
                }
                // The ArrayX returned by GetBuffs is disposed after the loop because AddRefBuff
                // makes its own copy of each template.
                buffs.Dispose();
            }

            // 所属队伍的Buff
            TeamData teamData = m_Unit.UnitData.TeamData;
            // Team buffs use the team's castle as their source unit (see AddTeamBuff). Several
            // lists are pulled in turn: by unit type, then key 51 for heroes or key 99 for
            // components, key 4 for summons whose own unit type is not Summon, then by job, and
            // finally the team-wide list.
            BattleBuffData battleBuffData = teamData?.BattleData.Buffs;
            if (battleBuffData != null)
            {
                // 单位媒介
                ArrayX<BuffData> typeBuffs = battleBuffData.GetBuffs(AttrBuffType.TypeBuff, (int)m_Unit.RefData.UnitType);
                AddTeamBuff(typeBuffs, teamData);
                // Cleared so that a unit that is neither hero nor component passes null to
                // AddTeamBuff, which then returns at once.
                typeBuffs = null;

                // 英雄
                if (m_Unit.UnitData.IsHero)
                {
                    typeBuffs = battleBuffData.GetBuffs(AttrBuffType.TypeBuff, 51);
                }

                // 配件
                else if (m_Unit.UnitData.IsComponent)
                {
                    typeBuffs = battleBuffData.GetBuffs(AttrBuffType.TypeBuff, 99);
                }
                AddTeamBuff(typeBuffs, teamData);

                // 召唤物
                if (m_Unit.IsSummon && m_Unit.RefData.UnitType != UnitType.Summon)
                {
                    typeBuffs = battleBuffData.GetBuffs(AttrBuffType.TypeBuff, 4);
                    AddTeamBuff(typeBuffs, teamData);
                }

                // 单位职业
                typeBuffs = battleBuffData.GetBuffs(AttrBuffType.JobBuff, (int)m_Unit.UnitData.UnitJob);
                AddTeamBuff(typeBuffs, teamData);

                // 通用Buff
                typeBuffs = battleBuffData.GetBuffs(AttrBuffType.AllBuff, 0);
                AddTeamBuff(typeBuffs, teamData);
            }

            // 所属阵营敌方队伍的Buff
            List<TeamData> teamDatas = BattleField.GetCampTeamsByUnit(true, m_Unit);
            // Each team returned by GetCampTeamsByUnit contributes at most one list, chosen by
            // whether this unit is a castle, a hero or a monster. Other units get none.
            for (int i = 0; i < teamDatas.Count; i++) 
            {
                teamData = teamDatas[i];
                battleBuffData = teamData?.BattleData.Buffs;
                if (battleBuffData != null)
                {
                    ArrayX<BuffData> typeBuffs = null;
                    if (m_Unit.UnitData.IsCastle)
                    {
                        typeBuffs = battleBuffData.GetBuffs(AttrBuffType.EnemyCastleBuff, 0);
                    }
                    else if (m_Unit.UnitData.IsHero)
                    {
                        typeBuffs = battleBuffData.GetBuffs(AttrBuffType.EnemyHeroBuff, 0);
                    }
                    else if (m_Unit.UnitData.IsMonster)
                    {
                        typeBuffs = battleBuffData.GetBuffs(AttrBuffType.EnemyMonsterBuff, 0);
                    }

                    AddTeamBuff(typeBuffs, teamData);
                }
            }

            // 初始化最优Buff
            if (m_TypeBuffs != null)
            {
                // Every type with instances is refreshed once, starting from the first listed
                // instance; RefreshBuff sorts the list itself before choosing what to apply.
                // RefreshBuff ignores types of 100 and above.
                m_TypeBuffs.Foreach(delegate (int type) {
                    if (m_TypeBuffs[type].Count > 0)
                    {
                        BuffType buffType = (BuffType)type;
                        BuffData buffData = GetBuff(m_TypeBuffs[type][0]);
                        RefreshBuff(buffType, buffData, true);
                    }
                });
            }
        }

        private void AddTeamBuff(ArrayX<BuffData> buffs, TeamData teamData)
        {
            if (buffs == null)
            {
                return;
            }

            // Without a castle unit there is no source for team buffs, so the templates are
            // dropped. Every path that receives a non-null list disposes it.
            if (m_Unit == null || teamData.Castle?.SubUnit == null)
            {
                buffs.Dispose();
                return;
            }

            SubUnit subUnit = teamData.Castle.SubUnit;
            for (int i = 0; i < buffs.Count; i++)
            {
                AddRefBuff(buffs[i], subUnit, false);
            }

            buffs.Dispose();
        }

        /// <summary>
        /// 添加Buff
        /// </summary>
        public void AddBuff(int buffId, SubUnit targetUnit, bool isInvoke = true)
        {
            // Id 0 means no buff and is ignored. Any other id is looked up in the config table,
            // bound with SetUnit to this unit and targetUnit with an id argument of 0, and passed
            // through the full AddBuff checks.
            if (buffId == 0)
            {
                return;
            }

            UnitBuffConfig buffConfig = UnitBuffConfigCategory.Instance.Get(buffId);
            BuffData buffData = BuffData.Create(buffConfig, this);
            buffData.SetUnit(m_Unit, targetUnit, 0);

            AddBuff(buffData, isInvoke);
        }

        public void AddBuffSetControl(int buffId, SubUnit targetUnit, bool isInvoke = true, bool noControl = true)
        {
            // Works like AddBuff(int), but lets the caller pass noControl false. That skips
            // GetControl, so the buff is never blocked, shortened or cancelled by control
            // resistance.
            if (buffId == 0) 
            {
                return;
            }

            UnitBuffConfig buffConfig = UnitBuffConfigCategory.Instance.Get(buffId);
            BuffData buffData = BuffData.Create(buffConfig, this);
            buffData.SetUnit(m_Unit, targetUnit, 0);

            AddBuff(buffData, isInvoke, noControl);
        }

        public void AddBuffEx(int buffId, SubUnit targetUnit, bool isInvoke = true, long id = 0)
        {
            // The instance id is id when it is positive, otherwise the config id itself. Two calls
            // with the same buffId and no id therefore share one key in m_BuffDatas, and the later
            // call replaces the earlier entry.
            UnitBuffConfig buffConfig = UnitBuffConfigCategory.Instance.Get(buffId);
            BuffData buffData = BuffData.Create(buffConfig);
            buffData.Parent = this;
            buffData.SetUnit(m_Unit, targetUnit, id > 0 ? id : buffId);

            AddBuff(buffData, isInvoke);
        }

        /// <summary>
        /// 添加Buff
        /// </summary>
        public void AddRefBuff(BuffData refBuff, SubUnit targetUnit, bool isInvoke = true, bool isRandom = false)
        {
            // A template that has never been attached to a battle is bound to this battle field
            // and initialised once here, before it is copied.
            if (refBuff.BattleField == null)
            {
                refBuff.SetBattle(BattleField);
                refBuff.OnInit();
            }

            // The holder always receives a fresh BuffData filled by Copy from the template. That
            // copy, together with the template's FromSkillRelease, is then passed to
            // SkillHelper.RefreshBuff.
            BuffData buffData = BuffData.Create(refBuff.Config);
            buffData.Parent = this;
            buffData.Copy(refBuff);
            SingleComponent<SkillHelper>.Instance.RefreshBuff(buffData, refBuff.FromSkillRelease);

            // A custom son buff is fully copied and attached, while a normal one goes through
            // CopySonBuff. The bind buff is copied only when Copy has already given the new
            // instance bind data.
            if (refBuff.SonBuffData != null && refBuff.IsCustomSon)
            {
                buffData.AddSonBuff(refBuff.SonBuffData.CopyFull(), true);
            }
            else if (refBuff.SonBuffData != null)
            {
                buffData.CopySonBuff(refBuff.SonBuffData);
            }

            if (buffData.BindBuffData != null)
            {
                buffData.CopyBindBuff(refBuff.BindBuffData);
            }

            // With isRandom, the copy gets a new id from the battle's generator, so several copies
            // of one template can exist side by side. Otherwise it reuses the template's Id, and a
            // second addition lands on the same m_BuffDatas key.
            buffData.SetUnit(m_Unit, targetUnit, isRandom ? BattleField.IDGenerater.Get() : refBuff.Id);
            AddBuff(buffData, isInvoke);
        }

        /// <summary>
        /// 添加Buff
        /// </summary>
        public void AddBuff(BuffData buffData, bool isInvoke = true, bool noControl = true)
        {
            // A disposed buff is dropped silently. A buff arriving after the unit has been
            // detached is disposed so that it is not left alive.
            if (buffData.IsDisposed)
            {
                return;
            }

            if (m_Unit == null)
            {
                buffData.Dispose();
                return;
            }

            // The pending buff is stored under CheckBuff, and BeforeAddBuff triggers fire first. A
            // handler that removes the CheckBuff key vetoes the addition, and the buff is then
            // disposed. Otherwise the key is removed here so the next addition starts clean.
            m_Unit.BattleData.SetOther("CheckBuff", buffData);
            ReleaseBuff(MethodTriggerType.BeforeAddBuff, buffData.FromUnit);

            // 检查Buff是否可保留
            bool keepBuff = m_Unit.BattleData.ExistKey("CheckBuff");
            if (!keepBuff)
            {
                buffData.Dispose();
                return;
            }
            m_Unit.BattleData.RemoveOther("CheckBuff");

            // 检查概率
            if (buffData.TriggerType == MethodTriggerType.Independence && !buffData.CheckProp())
            {
                buffData.Dispose();
                return;
            }

            // 检查控制
            if (noControl && GetControl(buffData, buffData.Config.BuffType))
            {
                return;
            }

            //BOSS减少攻击
            if (m_Unit.IsBoss && buffData.Config.BuffType == BuffType.Atk && buffData.Value < 0)
            {
                buffData.Value = buffData.Value / 2;
            }

            //控制增强
            if (buffData.LastTime > 0)
            {
                if (buffData.IsControl && buffData.FromUnit != null && buffData.FromUnit.UnitData != null && buffData.FromUnit.UnitData.Control > 0)
                {
                    buffData.LastTime = buffData.LastTime * (1 + buffData.FromUnit.UnitData.Control);
                }
            }

            // The four indexes are created lazily from pools and filled together under the same
            // instance id. RemoveKey and RemoveBuffIndex undo them in step.
            buffData.Parent = this;
            int type = (int)buffData.Config.BuffType;
            int triggerType = (int)buffData.TriggerType;
            if (m_BuffDatas == null)
            {
                m_BuffDatas = Pools.GetDict<long, BuffData>();
            }

            if (m_IdBuffs == null)
            {
                m_IdBuffs = Pools.GetDict<int, List<long>>();
            }

            if (!m_IdBuffs.ContainsKey(buffData.Config.Id))
            {
                m_IdBuffs[buffData.Config.Id] = Pools.GetList<long>();
            }

            if (m_TypeBuffs == null)
            {
                m_TypeBuffs = Pools.GetDict<int, List<long>>();
            }

            if (!m_TypeBuffs.ContainsKey(type))
            {
                m_TypeBuffs[type] = Pools.GetList<long>();
            }

            if (m_TriggerBuffs == null)
            {
                m_TriggerBuffs = Pools.GetDict<int, List<long>>();
            }

            if (!m_TriggerBuffs.ContainsKey(triggerType))
            {
                m_TriggerBuffs[triggerType] = Pools.GetList<long>();
            }

            m_BuffDatas[buffData.Id] = buffData;
            m_IdBuffs[buffData.Config.Id].Add(buffData.Id);
            m_TypeBuffs[type].Add(buffData.Id);
            m_TriggerBuffs[triggerType].Add(buffData.Id);

            // 激活
            if (buffData.Other.QueryFix64("StartDisable") <= 0)
            {
                buffData.ActiveBuff(true);
            }

            // 执行
            if (buffData.IsActive && !buffData.IsDisposed)
            {
                if (IsTopBuff(buffData.Config.BuffType))
                {
                    if (isInvoke)
                    {
                        RefreshBuff(buffData.Config.BuffType, buffData, true);
                    }
                }
                else
                {
                    InvokeOnceBuff(buffData, true);
                    if (!buffData.IsDisposed)
                    {
                        if (buffData.Abnormal)
                        {
                            m_InAbnormalNum++;
                        }

                        if (buffData.IsAllControl)
                        {
                            m_ControlNum++;
                        }
                    }
                }
            }

            // 绑定源单位
            if (!buffData.IsDisposed && buffData.Other.QueryBoolean("IsBindFrom"))
            {
                buffData.FromUnit.OnDead += buffData.Dispose;
            }
        }

        /// <summary>
        /// Returns true when the control is blocked. The checks run in order: castle, boss,
        /// movement resistance, hero once-resistance, then ResistControl charges, and the first one
        /// that blocks ends the method.
        /// </summary>
        public bool GetControl(BuffData buffData, BuffType buffType, long fromId = 0)
        {
            // A null buffData stands for a control without a buff object, whose source comes from
            // fromId; every flag is then treated as true.
            bool isAllControl = buffData?.IsAllControl ?? true;
            bool isControl = buffData?.IsControl ?? true;
            bool isHartControl = buffData?.HartControl ?? true;
            bool isLimitControl = buffData?.IsLimitControl ?? true;

            // 检查城堡单位控制
            if ((m_Unit.UnitData.IsCastleUnit || m_Unit.IsCastle) && isAllControl)
            {
                bool unlimitedControl = true;
                if (buffData != null)
                {
                    if (m_Unit.UnitData.IsGuard)
                    {
                        if (buffData.UnlimitedControl)
                        {
                            unlimitedControl = false;
                        }
                    }
                    else if (m_Unit.UnitData.IsArmor)
                    {
                        unlimitedControl = !buffData.Other.QueryBoolean("ContainArmor");
                    }
                }

                if (unlimitedControl)
                {
                    buffData?.Dispose();
                    return true;
                }
            }

            // BOSS免疫控制
            if (m_Unit.IsBoss)
            {
                bool limitBoss = buffData?.Other.QueryBoolean("LimitBoss") ?? false;
                if (!limitBoss)
                {
                    if (isLimitControl)
                    {
                        if (buffData != null)
                        {
                            buffData.LastTime = 0;
                            buffData.ActiveBuff(false);
                            buffData.Dispose();
                        }
                        return true;
                    }
                    else if (isAllControl && buffData != null)
                    {
                        buffData.LastTime = buffData.LastTime / 2;
                    }
                }
            }

            // 移动抗控制
            if (isControl && buffType != BuffType.Dread && m_Unit.UnitState == UnitState.Run && ExistBuff(BuffType.MoveResistControl))
            {
                if (buffData != null)
                {
                    buffData.LastTime = 0;
                    buffData.ActiveBuff(false);
                    buffData.Dispose();
                }
                return true;
            }

            // 英雄控制抗性
            BuffData heroControlResistOnceBuff = GetHeroControlResistOnceBuff();
            SubUnit controlFromUnit = buffData?.FromUnit;
            if (controlFromUnit == null && fromId > 0)
            {
                controlFromUnit = BattleField.GetUnit(fromId, false);
            }
            HeroControlResistOnceDecision heroControlResistOnceDecision = HeroControlResistOnceContract.Evaluate(
                isControl,
                controlFromUnit?.UnitData?.IsHero == true,
                heroControlResistOnceBuff?.Value.int_value ?? 0);
            if (heroControlResistOnceDecision.ShouldResist)
            {
                // The id is read before the marker may be disposed, so the published message can
                // still carry it.
                long heroControlResistOnceBuffId = heroControlResistOnceBuff.Id;
                if (heroControlResistOnceDecision.ConsumeMarker)
                {
                    heroControlResistOnceBuff.Dispose();
                }
                else if (heroControlResistOnceDecision.DecrementMarker)
                {
                    heroControlResistOnceBuff.Value = heroControlResistOnceDecision.RemainingCount;
                }

                buffData?.Dispose();
                if (heroControlResistOnceDecision.PublishEvent)
                {
                    BattleField.MsgManager.Publish("HeroControlResisted", m_Unit.Id, (int)heroControlResistOnceBuffId);
                }

                return true;
            }

            // 抗控制次数
            if (isControl && ExistBuff(BuffType.ResistControl))
            {
                int buffTypeKey = 328;
                int value = m_Unit.UnitData.GetBuffValue(buffTypeKey).int_value;
                bool isGroup = value > 0;
                if (isGroup)
                {
                    bool isMax = value < 9999;
                    if (isMax)
                    {
                        value--;
                    }

                    // The new count is published and written back before the buff is disposed, so
                    // listeners and the next check see the same number.
                    BattleField.MsgManager.Publish("RefreshResistControl", m_Unit.Id, value);
                    m_Unit.BattleUnitData.UpdateBuff(buffTypeKey, value, true);
                    buffData?.Dispose();

                    // 输出调试信息
                    if (GlobalConstant.PrintBattleLog)
                    {
                        string valueInfo = !isMax ? string.Empty : $", 剩余次数： {value}";
                        m_Unit.BattleField.BattleInfo.AddLog(
                            $"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(m_Unit.UnitId)}]抵挡控制 {(buffData == null ? "击退" : buffData.Config.BuffType.ToString())}{valueInfo}", m_Unit.IsEnemy
                            );
                    }
                }

                if (value <= 0)
                { 
                    RemoveBuffByType(BuffType.ResistControl); 
                }

                if (isGroup)
                {
                    return true;
                }
            }

            return false;
        }

        private BuffData GetHeroControlResistOnceBuff()
        {
            // Returns the first matching buff in dictionary enumeration order, or null when no
            // buffs have been added.
            if (m_BuffDatas == null)
            {
                return null;
            }

            foreach (BuffData buffData in m_BuffDatas.Values)
            {
                if (buffData != null && !buffData.IsDisposed && buffData.IsActive &&
                    buffData.Other.QueryBoolean("HeroControlResistOnce"))
                {
                    return buffData;
                }
            }

            return null;
        }

        /// <summary>
        /// 执行Buff
        /// </summary>
        public void InvokeBuff(BuffData buffData, bool isActive)
        {
            // Exclusive types are re-chosen through RefreshBuff only on activation. Stacking types
            // apply once on activation; on deactivation only AddCounter(0, false) is called, and
            // their effect is not undone here.
            if (IsTopBuff(buffData.Config.BuffType))
            {
                if (isActive)
                {
                    RefreshBuff(buffData.Config.BuffType, buffData, true);
                }
            }
            else
            {
                if (isActive)
                {
                    InvokeOnceBuff(buffData, true);
                }
                else
                {
                    buffData.AddCounter(0, false);
                }
            }
        }

        /// <summary>
        /// 移除Buff
        /// </summary>
        public bool RemoveBuff(long id)
        {
            // Ids below 99999 are read as BuffType values and remove every instance of that type.
            // Larger ids name one instance, which is taken out of the config-id index and then
            // disposed.
            if (id < 99999)
            {
                return RemoveBuffByType((BuffType)id);
            }
            else if (m_BuffDatas != null && m_BuffDatas.ContainsKey(id))
            {
                if (m_IdBuffs != null && m_IdBuffs.ContainsKey(m_BuffDatas[id].Config.Id))
                {
                    RemoveKey(m_IdBuffs, m_BuffDatas[id].Config.Id, id);
                }
                m_BuffDatas[id].Dispose();

                return true;
            }

            return false;
        }

        public void RemoveBuffEx(BuffData buffData, bool isDiscard = false)
        {
            // The check blocks a stale or replaced BuffData that shares an id from removing the
            // instance now stored under that id.
            if (!IsRegisteredBuff(buffData))
            {
                return;
            }

            // While ClearBuffs runs, an ordinary removal only drops the indexes and does not undo
            // any effect.
            if (!isDiscard && m_InDispose)
            {
                RemoveBuffIndex(buffData);
                return;
            }

            // The ordinary path removes the id and master entries first. With isDiscard, as used
            // by ClearBuffs, they stay until the effects below are undone, and RemoveBuffIndex
            // clears every index at the end.
            if (!isDiscard)
            {
                RemoveKey(m_IdBuffs, buffData.Config.Id, buffData.Id);
                m_BuffDatas.Remove(buffData.Id);
            }

            // 单次执行
            if (m_TypeBuffs != null)
            {
                int typeKey = (int)buffData.Config.BuffType;
                if (m_TypeBuffs.ContainsKey(typeKey))
                {
                    if (IsTopBuff(buffData.Config.BuffType))
                    {
                        RemoveKey(m_TypeBuffs, typeKey, buffData.Id);
                        if (!buffData.IsOnce)
                        {
                            RefreshBuff(buffData.Config.BuffType, buffData, false);
                        }
                    }
                    else
                    {
                        if (buffData.Abnormal)
                        {
                            m_InAbnormalNum--;
                        }

                        if (buffData.IsAllControl)
                        {
                            m_ControlNum--;
                        }

                        InvokeOnceBuff(buffData, false, true);
                        RemoveKey(m_TypeBuffs, typeKey, buffData.Id);
                    }
                }
            }

            if (m_TriggerBuffs != null)
            {
                int triggerType = (int)buffData.TriggerType;
                RemoveKey(m_TriggerBuffs, triggerType, buffData.Id);
            }

            if (isDiscard)
            {
                RemoveBuffIndex(buffData);
            }
        }

        /// <summary>
        /// An identity check, not just key presence: the stored object must be this very instance.
        /// </summary>
        private bool IsRegisteredBuff(BuffData buffData)
        {
            return m_BuffDatas != null &&
                m_BuffDatas.TryGetValue(buffData.Id, out BuffData registeredBuff) &&
                registeredBuff == buffData;
        }

        /// <summary>
        /// Removes the instance from all four indexes in one step; RemoveKey ignores dictionaries
        /// or keys that are missing.
        /// </summary>
        private void RemoveBuffIndex(BuffData buffData)
        {
            if (!IsRegisteredBuff(buffData))
            {
                return;
            }

            RemoveKey(m_IdBuffs, buffData.Config.Id, buffData.Id);
            m_BuffDatas.Remove(buffData.Id);
            RemoveKey(m_TypeBuffs, (int)buffData.Config.BuffType, buffData.Id);
            RemoveKey(m_TriggerBuffs, (int)buffData.TriggerType, buffData.Id);
        }

        /// <summary>
        /// A list emptied here goes back to the pool and its key is removed, so this method never
        /// leaves an empty list in the dictionary.
        /// </summary>
        private void RemoveKey(Dictionary<int, List<long>> dict, int key, long value)
        {
            if (dict != null && dict.ContainsKey(key))
            {
                dict[key].Remove(value);
                if (dict[key].Count <= 0)
                {
                    Pools.Release(dict[key]);
                    dict.Remove(key);
                }
            }
        }

        /// <summary>
        /// 移除Buff
        /// </summary>
        public void RemoveBuffByRefId(int configId)
        {
            // The whole config-id list is taken out of m_IdBuffs first and released after every
            // listed instance has been disposed. Ids no longer in m_BuffDatas are skipped.
            if (m_IdBuffs != null && m_IdBuffs.ContainsKey(configId))
            {
                List<long> ids = m_IdBuffs[configId];
                m_IdBuffs.Remove(configId);
                for (int i = 0; i < ids.Count; i++)
                {
                    if (m_BuffDatas != null && m_BuffDatas.ContainsKey(ids[i]))
                    {
                        m_BuffDatas[ids[i]].Dispose();
                    }
                }
                Pools.Release(ids);
            }
        }

        /// <summary>
        /// 移除Buff
        /// </summary>
        public bool RemoveBuffByType(BuffType buffType)
        {
            // Walks the type list from the end, so the loop stays valid if disposing an instance
            // removes it from this list. Returns true whenever the type had any listed id, even if
            // none was found in m_BuffDatas.
            if (m_TypeBuffs != null)
            {
                int type = (int)buffType;
                if (m_TypeBuffs.ContainsKey(type))
                {
                    int count = m_TypeBuffs[type].Count;
                    if (count > 0)
                    {
                        for (int i = count - 1; i >= 0; i--)
                        {
                            BuffData buffData = GetBuff(m_TypeBuffs[type][i]);
                            buffData?.Dispose();
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        public void RemoveBuffEffect(BuffData buffData)
        {
            // Undoes a buff's effect with the same rules as RemoveBuffEx but leaves every index
            // untouched, so the buff remains registered.
            if (m_TypeBuffs != null)
            {
                int typeKey = (int)buffData.Config.BuffType;
                if (m_TypeBuffs.ContainsKey(typeKey))
                {
                    if (IsTopBuff(buffData.Config.BuffType))
                    {
                        if (!buffData.IsOnce)
                        {
                            RefreshBuff(buffData.Config.BuffType, buffData, false);
                        }
                    }
                    else
                    {
                        if (buffData.Abnormal)
                        {
                            m_InAbnormalNum--;
                        }

                        if (buffData.IsAllControl)
                        {
                            m_ControlNum--;
                        }

                        InvokeOnceBuff(buffData, false, true);
                    }
                }
            }
        }

        /// <summary>
        /// 移除全部Buff
        /// </summary>
        public void ClearBuffs()
        {
            // Ids are copied first so removals during the loop cannot break the enumeration, and
            // ids already gone are skipped. While the component lives on, KeepDead buffs stay;
            // once it is disposed, every buff goes. Each removed buff has its effects undone
            // through RemoveBuffEx with isDiscard before it is disposed.
            m_InDispose = true;
            if (m_BuffDatas != null)
            {
                List<long> ids = new List<long>(m_BuffDatas.Keys);
                foreach (long id in ids)
                {
                    if (m_BuffDatas.ContainsKey(id))
                    {
                        BuffData buffData = m_BuffDatas[id];
                        if (!buffData.IsDisposed)
                        {
                            if ((IsDisposed || !buffData.KeepDead))
                            {
                                RemoveBuffEx(buffData, true);
                                buffData.Dispose();
                            }
                        }
                    }
                }
            }

            // Only a disposed component returns its pooled dictionaries and lists. Otherwise the
            // collections, which may still hold KeepDead buffs, are kept.
            if (IsDisposed)
            {
                Pools.Release(m_BuffDatas);
                m_BuffDatas = null;

                if (m_IdBuffs != null)
                {
                    foreach (List<long> list in m_IdBuffs.Values)
                    {
                        Pools.Release(list);
                    }
                    Pools.Release(m_IdBuffs);
                    m_IdBuffs = null;
                }

                if (m_TypeBuffs != null)
                {
                    foreach (List<long> list in m_TypeBuffs.Values)
                    {
                        Pools.Release(list);
                    }
                    Pools.Release(m_TypeBuffs);
                    m_TypeBuffs = null;
                }

                if (m_TypeUseBuffs != null)
                {
                    Pools.Release(m_TypeUseBuffs);
                    m_TypeUseBuffs = null;
                }

                if (m_TriggerBuffs != null)
                {
                    foreach (List<long> list in m_TriggerBuffs.Values)
                    {
                        Pools.Release(list);
                    }
                    Pools.Release(m_TriggerBuffs);
                    m_TriggerBuffs = null;
                }

                if (m_CheckBuff != null)
                {
                    Pools.Release(m_CheckBuff);
                    m_CheckBuff = null;
                }
            }
        }

        /// <summary>
        /// 是否存在Buff
        /// </summary>
        public bool ExistBuff(long instId)
        {
            // Checks a single instance id, whether or not that buff is active.
            return m_BuffDatas != null && m_BuffDatas.ContainsKey(instId);
        }

        /// <summary>
        /// 是否存在Buff
        /// </summary>
        public bool ExistBuffByRefId(int buffId)
        {
            // True when any instance of the config id is registered, active or not.
            return m_IdBuffs != null && m_IdBuffs.ContainsKey(buffId) && m_IdBuffs[buffId].Count > 0;
        }

        /// <summary>
        /// 是否存在Buff
        /// </summary>
        public bool ExistBuff(BuffType buffType)
        {
            // Unlike the instance check, this needs the first listed instance of the type to be
            // active.
            return GetBuff(buffType) != null;
        }

        public bool ExistBuff(HashSet<int> hashSet)
        {
            if (hashSet == null)
            {
                return false;
            }

            // result is set on the first id that exists, and the callback returns true at that
            // point.
            bool result = false;
            hashSet.Foreach((id) => {
                if (ExistBuffEx(id))
                {
                    result = true;
                    return true;
                }
                return false;
            });
            return result;
        }

        public bool ExistBuffEx(int id)
        {
            bool exist = false;
            // Ids up to 99999 are buff types, and 9001 is checked against the GanDianList set from
            // BattleValueComponent. Larger ids are instance ids.
            if (id <= 99999)
            {
                if (id == 9001)
                {
                    exist = ExistBuff(SingleComponent<BattleValueComponent>.Instance.GanDianList);
                }
                else
                {
                    exist = ExistBuff((BuffType)id);
                }
            }
            else
            {
                exist = ExistBuff(id);
            }

            return exist;
        }

        /// <summary>
        /// Returns the live type list, not a copy, so callers that dispose buffs while walking it
        /// may see it shrink. Returns null when the type has no instances.
        /// </summary>
        public List<long> GetBuffList(BuffType buffType)
        {
            int type = (int)buffType;
            if (m_TypeBuffs != null && m_TypeBuffs.ContainsKey(type) && m_TypeBuffs[type].Count > 0)
            {
                return m_TypeBuffs[type];
            }

            return null;
        }

        /// <summary>
        /// 获取Buff数据
        /// </summary>
        public BuffData GetBuff(BuffType buffType)
        {
            // For exclusive types, the first listed instance is the one RefreshBuff sorted to the
            // front; it is returned only when active.
            int type = (int)buffType;
            if (m_TypeBuffs != null && m_TypeBuffs.ContainsKey(type) && m_TypeBuffs[type].Count > 0)
            {
                BuffData data = GetBuff(m_TypeBuffs[type][0]);
                if (data != null && data.IsActive)
                {
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取Buff数据
        /// </summary>
        public BuffData GetBuff(long buffId)
        {
            if (m_BuffDatas != null && m_BuffDatas.ContainsKey(buffId))
            {
                return m_BuffDatas[buffId];
            }

            return null;
        }

        /// <summary>
        /// 消耗Buff次数
        /// </summary>
        public Fix64 UseBuff(BuffType buffType, bool isExist = false)
        {
            // Sums Value / 100 over each live instance whose LastIntValue is not negative,
            // counting a use on each while walking from the end; values 20 and 30 give 0.5. With
            // isExist, the first usable instance sets the result to exactly 1 and stops the walk.
            Fix64 percent = 0;
            List<long> useBuffs = GetBuffList(buffType);
            if (useBuffs != null)
            {
                for (int i = useBuffs.Count - 1; i >= 0; i--)
                {
                    BuffData buffData = GetBuff(useBuffs[i]);
                    if (buffData != null && !buffData.IsDisposed && buffData.LastIntValue >= 0)
                    {
                        percent += buffData.Value / 100;
                        buffData.AddUseCount();
                        if (isExist)
                        {
                            percent = 1;
                            break;
                        }
                    }
                }
            }
            return percent;
        }

        /// <summary>
        /// 消耗次数
        /// </summary>
        public void CostBuffCount(BuffType buffType, int count = 1)
        {
            // Each active instance of the type gives back count references, and any instance that
            // reaches zero is disposed.
            List<long> buffs = GetBuffList(buffType);
            if (buffs != null)
            {
                for (int i = 0; i < buffs.Count; i++)
                {
                    BuffData buffData = GetBuff(buffs[i]);
                    if (buffData != null && buffData.IsActive)
                    {
                        buffData.RefCounter.Release(count);
                        if (buffData.RefCounter.RefCount <= 0)
                        {
                            buffData.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取Buff结果
        /// </summary>
        public Fix64 GetBuffResult(BuffType buffType, Func<BuffData, Fix64> func)
        {
            // Adds up func's result over the active instances of the type; the result is 0 when
            // there are none.
            Fix64 result = 0;
            List<long> buffs = GetBuffList(buffType);
            if (buffs != null)
            {
                for (int i = 0; i < buffs.Count; i++)
                {
                    BuffData buffData = GetBuff(buffs[i]);
                    if (buffData != null && buffData.IsActive)
                    {
                        result += func(buffData);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 获取全部Buff
        /// </summary>
        public Dictionary<long, BuffData> GetAllBuff()
        {
            // Returns the live dictionary, so changes made by the caller affect this component.
            // Returns null until the first buff is added, and again after disposal.
            if (m_BuffDatas != null)
            {
                return m_BuffDatas;
            }

            return null;
        }

        /// <summary>
        /// 是否顶级Buff
        /// </summary>
        public bool IsTopBuff(BuffType buffType)
        {
            // Types below 100 are exclusive: one instance at a time is applied through
            // RefreshBuff. Types from 100 up stack and are applied per instance through
            // InvokeOnceBuff.
            return (int)buffType < 100;
        }

        /// <summary>
        /// 释放Buff
        /// </summary>
        public void ReleaseBuff(MethodTriggerType triggerType, SubUnit targetUnit = null, int damage = 0, long damageType = 0)
        {
            // Derived triggers, and forwarding to the parent and to summons, run before this
            // unit's own buffs for triggerType.
            BeforeReleaseBuff(triggerType, targetUnit, damage);

            int type = (int)triggerType;
            if (m_TriggerBuffs == null || !m_TriggerBuffs.ContainsKey(type))
            {
                return;
            }

            // The trigger list is copied because firing a buff can add or remove buffs and so
            // change the original list.
            List<long> buffs = new List<long>(m_TriggerBuffs[type]);
            int count = buffs.Count;
            List<long> autoDisposeBuffs = null;
            for (int i = 0; i < count; i++)
            {
                long key = buffs[i];
                BuffData buffData = GetBuff(key);
                if (buffData == null)
                {
                    continue;
                }

                // 敌对Buff
                if (buffData.Config.BuffType == BuffType.EnemyBuff && targetUnit == null)
                {
                    continue;
                }

                // 执行Buff
                bool isActive = !buffData.IsActive;
                bool trigger = buffData.ReleaseBuff(triggerType, targetUnit, damage);
                if (!trigger)
                {
                    continue;
                }

                // Exclusive types are re-chosen through RefreshBuff. Stacking types run
                // InvokeOnceBuff with autoDiscard false, so once-buffs with no duration are queued
                // for removal after the loop instead.
                bool removeBuff = false;
                if (IsTopBuff(buffData.Config.BuffType))
                {
                    RefreshBuff(buffData.Config.BuffType, buffData, true);
                }
                else
                {
                    if (buffData.IsOnce && buffData.LastTime <= 0)
                    {
                        removeBuff = true;
                    }

                    InvokeOnceBuff(buffData, true, false, damageType);
                }

                // Removals are collected and carried out after the loop so the snapshot stays
                // consistent. With AutoDisposeCount 3, a buff is removed once its reference count
                // reaches 3.
                int autoDisposeCount = buffData.Other.QueryInt("AutoDisposeCount");
                if (removeBuff || (autoDisposeCount > 0 && buffData.RefCounter.RefCount >= autoDisposeCount))
                {
                    if (autoDisposeBuffs == null)
                    {
                        autoDisposeBuffs = Pools.GetList<long>();
                    }

                    autoDisposeBuffs.Add(key);
                }

                if (!isActive && !buffData.Other.QueryBoolean("NoRefreshTime"))
                {
                    buffData.RefreshTask(false);
                }

                // 绑定Buff
                buffData.ReleaseBindBuff(triggerType, targetUnit);
            }

            if (autoDisposeBuffs != null)
            {
                for (int i = 0; i < autoDisposeBuffs.Count; i++)
                {
                    RemoveBuff(autoDisposeBuffs[i]);
                }
                Pools.Release(autoDisposeBuffs);
            }
        }

        private void BeforeReleaseBuff(MethodTriggerType triggerType, SubUnit targetUnit = null, int damage = 0)
        {
            // Buff转移：自身与主人关联buff
            if (m_Unit.UnitData.ParentData != null && m_Unit.UnitData.IsArmy)
            {
                SubUnit parent = BattleField.GetUnit(m_Unit.UnitData.ParentData.Id, true);
                parent.BuffComponent.ReleaseBuff(triggerType, targetUnit);
            }

            // 主人血量改变: 触发召唤单位buff
            if (triggerType == MethodTriggerType.ChangeHp && m_Unit.SkillComponent != null && m_Unit.SkillComponent.ExistSummon)
            {
                LongArray UnitIds = m_Unit.SkillComponent.MainSkill.SummonUnit;
                if (UnitIds != null)
                {
                    for (int i = 0; i < UnitIds.Length; i++)
                    {
                        SubUnit unit = BattleField.GetUnit(UnitIds[i], true);
                        if (unit != null && !unit.IsDie)
                        {
                            unit.BuffComponent?.ReleaseBuff(MethodTriggerType.SummonerChgHp);
                        }
                    }
                }
            }

            // 攻击及被攻击buff触发
            if (triggerType == MethodTriggerType.Attack)
            {
                if (targetUnit != null)
                {
                    if (targetUnit.UnitData.AtkType == AtkType.Physics)
                    {
                        ReleaseBuff(MethodTriggerType.AtkPhysics, targetUnit, damage);
                    }
                    else if (targetUnit.UnitData.AtkType == AtkType.Magic)
                    {
                        ReleaseBuff(MethodTriggerType.AtkMagic, targetUnit, damage);
                    }

                    if (targetUnit.UnitData.IsClose)
                    {
                        ReleaseBuff(MethodTriggerType.AtkClose, targetUnit, damage);
                    }
                    else
                    {
                        ReleaseBuff(MethodTriggerType.AtkRemote, targetUnit, damage);
                    }
                }
            }
            else if (triggerType == MethodTriggerType.AnyHited)
            {
                if (targetUnit != null)
                {
                    if (targetUnit.UnitData.AtkType == AtkType.Physics)
                    {
                        ReleaseBuff(MethodTriggerType.AnyHitedPhysics, targetUnit, damage);
                    }
                    else if (targetUnit.UnitData.AtkType == AtkType.Magic)
                    {
                        ReleaseBuff(MethodTriggerType.AnyHitedMagic, targetUnit, damage);
                    }
                }
            }
            else if (triggerType == MethodTriggerType.Hited)
            {
                if (targetUnit != null)
                {
                    if (targetUnit.UnitData.AtkType == AtkType.Physics)
                    {
                        ReleaseBuff(MethodTriggerType.HitedPhysics, targetUnit, damage);
                    }
                    else if (targetUnit.UnitData.AtkType == AtkType.Magic)
                    {
                        ReleaseBuff(MethodTriggerType.HitedMagic, targetUnit, damage);
                    }
                }
            }
        }

        /// <summary>
        /// 获取Buff输出排序
        /// </summary>
        public ulong BuffScoreSort(long id)
        {
            // Builds a 64-bit sort key for one instance from scaled fields. Area × 10 fills 5 bits
            // at bit 0, LastTime × 10 8 bits from bit 5, Value × 100 30 bits from bit 13 (reversed
            // when IsReverse), DamagePercent × 100 10 bits from bit 43, Prob × 10 10 bits from bit
            // 53 (1000 when Prob is not positive), and IsActive bit 63. A missing id scores 0.
            ulong sortValue = 0;

            BuffData buff = GetBuff(id);
            if (buff == null)
            {
                return sortValue;
            }

            // 优先级
            SortHelper.SetSortValueBits(ref sortValue, 0, 5, (buff.Area * 10).int_value, false);

            // 剩余时间
            SortHelper.SetSortValueBits(ref sortValue, 5, 8, (buff.LastTime * 10).int_value, false);

            // Buff数值
            SortHelper.SetSortValueBits(ref sortValue, 13, 30, (buff.Value * 100).int_value, buff.IsReverse);

            // 百分比
            SortHelper.SetSortValueBits(ref sortValue, 43, 10, (buff.DamagePercent * 100).int_value, false);

            // Buff概率
            SortHelper.SetSortValueBits(ref sortValue, 53, 10, buff.Prob > 0 ? (buff.Prob * 10).int_value : 1000, false);

            // 当前使用
            SortHelper.SetSortValueBits(ref sortValue, 63, buff.IsActive);

            return sortValue;
        }

        /// <summary>
        /// 刷新Buff
        /// </summary>
        public void RefreshBuff(BuffType buffType, BuffData buffData, bool isAdd)
        {
            // Chooses and applies the single instance of an exclusive type. m_TypeUseBuffs[type]
            // holds the id currently applied, or 0 for none.
            if (buffData == null || !IsTopBuff(buffType))
            {
                return;
            }

            int type = (int)buffType;
            if (isAdd)
            {
                // A reusable buff records its count in LastIntValue before AddCounter, so the
                // stride applied later is the difference. A non-reusable buff that is already the
                // applied one needs no work.
                if (buffData.IsReuse)
                {
                    buffData.LastIntValue = buffData.RefCounter.RefCount;
                    buffData.AddCounter(0, false);
                }
                else if (m_TypeUseBuffs != null && m_TypeUseBuffs.ContainsKey(type) && m_TypeUseBuffs[type] == buffData.Id)
                {
                    return;
                }
            }

            // After sorting, GetBuff(buffType) returns the new head only if it is active, and
            // buffId is 0 otherwise.
            if (m_TypeBuffs.ContainsKey(type))
            {
                SortHelper.SortQ(m_TypeBuffs[type], BuffScoreSort, false);
            }

            BuffData buffData2 = GetBuff(buffType);
            long buffId = buffData2 != null ? buffData2.Id : 0;
            if (m_TypeUseBuffs == null)
            {
                m_TypeUseBuffs = Pools.GetDict<int, long>();
            }

            if (!m_TypeUseBuffs.ContainsKey(type))
            {
                m_TypeUseBuffs[type] = 0;
            }

            // cond1 marks the first application for a type; cond2 marks removal of the applied
            // instance with no active replacement. Only types below 50 change the abnormal and
            // control counters here.
            bool cond1 = m_TypeUseBuffs[type] == 0 && isAdd;
            bool cond2 = !isAdd && (buffData2 == null || !buffData2.IsActive) && m_TypeUseBuffs[type] == buffData.Id;
            if ((int)buffData.Config.BuffType < 50)
            {
                if (cond1)
                {
                    if ((int)buffData.Config.BuffType < 200)
                    {
                        m_InAbnormalNum++;
                    }

                    if (buffData.IsAllControl)
                    {
                        m_ControlNum++;
                    }
                }
                else if (cond2)
                {
                    if ((int)buffData.Config.BuffType < 200)
                    {
                        m_InAbnormalNum--;
                    }

                    if (buffData.IsAllControl)
                    {
                        m_ControlNum--;
                    }
                }
            }

            // If the added instance is already the applied one, only a reuse buff re-applies its
            // extra stacks; an added instance that did not end up at the head changes nothing.
            // Removing the applied instance undoes its effect and clears the slot.
            if (isAdd)
            {
                if (m_TypeUseBuffs[type] == buffData.Id)
                {
                    if (buffData.IsReuse)
                    {
                        InvokeBuff(buffType, buffData2, true);
                    }
                    return;
                }
                else if (buffData.Id != buffId)
                {
                    return;
                }
            }
            else if (m_TypeUseBuffs[type] == buffData.Id)
            {
                InvokeBuff(buffType, buffData, false);
                m_TypeUseBuffs[type] = 0;
            }

            // Any other instance still recorded as applied is undone before the new head is
            // applied with isFirst, so only one instance's effect is in force. For example, if A
            // is applied and B is added and sorted to the head, A is reverted, B is applied, and
            // the slot holds B's id.
            if (m_TypeUseBuffs[type] > 0 && m_TypeUseBuffs[type] != buffId && m_BuffDatas.ContainsKey(m_TypeUseBuffs[type]))
            {
                BuffData RefBuff = m_BuffDatas[m_TypeUseBuffs[type]];
                InvokeBuff(buffType, RefBuff, false);
            }

            if (m_TypeUseBuffs[type] != buffId && buffData2 != null && buffData2.IsActive)
            {
                m_TypeUseBuffs[type] = buffId;
                InvokeBuff(buffType, buffData2, true, true);
            }
        }

        /// <summary>
        /// 执行循环Buff
        /// </summary>
        public void InvokeBuff(BuffType buffType, BuffData buffData, bool isAdd, bool isFirst = false)
        {
            // No effect is applied or undone once the battle is over.
            if (m_Unit.BattleField.IsOver)
            {
                return;
            }

            int key = (int)buffType;
            bool existBuff = buffData != null && isAdd;
            if (!buffData.IsCustomMagic)
            {
                ShowEffect(existBuff, buffData, isAdd ? 0 : 10);
            }

            // oldCount is 0 on the first application, so a reusable buff applies all its stacks;
            // later calls apply only the stacks added since LastIntValue.
            int oldCount = isAdd && isFirst ? 0 : buffData.LastIntValue;

            // 显示Buff图标
            bool isIcon = buffData.Config.Icon > 0;
            if (isIcon && m_Unit != null && m_Unit.UnitData != null)
            {
                BattleField.MsgManager.Publish("RefreshBattleBuff", buffData.Id, m_Unit.Id, isAdd);
            }

            // Buff延迟时间
            Fix64 time = buffData.DelayTime;
            if (isAdd && time > 0)
            {
                m_Unit.BattleField.FrameTimer.Delay(FixHelper.MicroSec(time), delegate () { Invoke(); });
            }
            else
            {
                Invoke();
            }

            void Invoke()
            {
                if (m_Unit.IsDie || buffData == null)
                {
                    return;
                }

                // Buff值
                Fix64 value = buffData.Value;
                // For reuse buffs, value is scaled by the stack change and made positive, and the
                // sign of the final change comes from existBuff below. Value 5 with RefCount 3 and
                // oldCount 1 gives stride 2 and value 10.
                int stride = 1;
                if (buffData.IsReuse)
                {
                    if (isAdd)
                    {
                        stride = buffData.RefCounter.RefCount - oldCount;
                    }
                    else
                    {
                        stride = buffData.GetOnceCount(isAdd);
                    }
                    value *= stride;

                    if (value < 0)
                    {
                        value = -value;
                    }
                }

                if (value != 0)
                {
                    switch (buffType)
                    {
                        // Slow adds the source's buff value under key 511, times 100, to the
                        // percentage. A value of 20 with 0.1 becomes 30, and speed changes by
                        // -0.3.
                        case BuffType.Slow:
                            if (buffData.FromUnit != null && buffData.FromUnit.UnitData != null)
                            {
                                Fix64 groupValue = buffData.FromUnit.UnitData.GetBuffValue(511);
                                if (groupValue > 0)
                                {
                                    value += groupValue * 100;
                                }
                            }
                            m_Unit.MoveComponent?.RefreshBuffSpeed(-(value / 100), existBuff);
                            break;

                        case BuffType.SpeedUp:
                            m_Unit.MoveComponent?.RefreshBuffSpeed(value / 100, existBuff);
                            break;

                        default:
                            // Other types go to the unit's stat buff under the same key, as plus
                            // or minus value / 100. A removal passes the negative value to undo
                            // the addition.
                            if ((int)buffType < 300)
                            {
                                m_Unit.BattleUnitData.UpdateBuff(key, value / (100 * (existBuff ? 1 : -1)), false, buffData.IsReduce);
                            }
                            break;
                    }
                    
                    // 输出调试信息
                    if (GlobalConstant.PrintBattleLog && buffData.Unit != null)
                    {
                        Fix64 log_value = value / 100 * (existBuff ? 1 : -1);
                        m_Unit.BattleField.BattleInfo.AddLog(
                            $"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(buffData.Unit.UnitId)}]Buff[{buffType}]变化{stride} ~ Value: [{log_value} | {m_Unit.UnitData.GetBuffValue(key)}]", m_Unit.IsEnemy
                            );
                    }
                }
                else if (buffData.Value == 0 && buffData.LastTime == 0)
                {
                    // 输出调试信息
                    if (GlobalConstant.PrintBattleLog && buffData.Unit != null)
                    {
                        m_Unit.BattleField.BattleInfo.AddLog(
                            $"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(buffData.Unit.UnitId)}]Buff[{buffType}] {(existBuff ? "添加" : "移除")}]", m_Unit.IsEnemy
                            );
                        return;
                    }
                }
                else
                {
                    // 触发单位行为
                    switch (buffType)
                    {
                        case BuffType.Dread:
                            m_Unit.MoveComponent?.PlayEscape(buffData.LastTime.flt_value, buffData.FromUnit.Position, buffData.FromUnit.Id);
                            break;

                        case BuffType.OffField:
                            SingleComponent<BuffHelper>.Instance.Invoke(buffType, buffData, isAdd);
                            break;
                    }

                    // 输出调试信息
                    if (GlobalConstant.PrintBattleLog && buffData.Unit != null)
                    {
                        m_Unit.BattleField.BattleInfo.AddLog(
                            $"[{buffData.Unit.GetName()}]Buff[{buffType}] {(isAdd ? "添加" : "移除")}]", m_Unit.IsEnemy
                            );
                    }
                }
            }
        }

        /// <summary>
        /// 执行单次Buff
        /// refreshCount false: the buff's stacks are left as they are and it runs once (a buff
        /// released again by another).
        /// </summary>
        public void InvokeOnceBuff(BuffData buffData, bool isAdd = true, bool autoDiscard = true, long damageType = 0, bool refreshCount = true)
        {
            // Exclusive types are never handled here. While ClearBuffs runs, new applications are
            // skipped unless the buff fires on Dead or sets IgnoreDead.
            if (buffData == null || (m_InDispose && isAdd && buffData.TriggerType != MethodTriggerType.Dead &&
                !buffData.Other.QueryBoolean("IgnoreDead")) || IsTopBuff(buffData.Config.BuffType))
            {
                return;
            }

            // 添加类计数
            int oldCount = buffData.RefCounter.RefCount;
            // When AddCounter returns false, nothing is applied.
            if (isAdd && refreshCount && !buffData.AddCounter(0, false))
            {
                return;
            }

            // 移除类计数
            int count = 1;
            // count is the number of stacks just added, for example 1 when RefCount went from 2 to
            // 3. Removals, and runs with refreshCount false, take it from GetOnceCount instead.
            if (isAdd && refreshCount)
            {
                count = buffData.RefCounter.RefCount - oldCount;
            }
            else
            {
                count = buffData.GetOnceCount(isAdd);
            }

            // 显示Buff图标
            bool isIcon = buffData.Config.Icon > 0;
            if (isIcon && m_Unit != null && m_Unit.UnitData != null)
            {
                BattleField.MsgManager.Publish("RefreshBattleBuff", buffData.Id, m_Unit.Id, isAdd);
            }

            if (!buffData.IsCustomMagic)
            {
                ShowEffect(isAdd, buffData);
            }

            // Buff延迟时间
            Fix64 time = buffData.DelayTime;
            if (isAdd && time > 0)
            {
                m_Unit.BattleField.FrameTimer.Delay(FixHelper.MicroSec(time), delegate () { Invoke(); });
            }
            else
            {
                Invoke();
            }

            void Invoke()
            {
                if (buffData.Config == null)
                {
                    return;
                }

                // 执行效果
                if (buffData.Config.BuffType != BuffType.OnceBuff && !SingleComponent<BuffHelper>.Instance.Invoke(buffData.Config.BuffType, buffData, isAdd))
                {
                    if (buffData.ShieldBuff)
                    {
                        if (buffData.Unit != null && !buffData.Unit.IsDie)
                        {
                            int value = 0;
                            if (isAdd)
                            {
                                if (buffData.Value > 0)
                                {
                                    // The shield size starts at Value × count and is then scaled
                                    // by one rule. With Attr set or a negative DamagePercent,
                                    // IsAttackPercent takes a percentage of the source's Attack. A
                                    // positive DamagePercent multiplies it by DamagePercent / 100.
                                    // Otherwise it is a percentage of source or target HP, so
                                    // Value 10 on a target with 5000 HP gives 500.
                                    Fix64 shieldValue = buffData.Value * count;
                                    if (buffData.Config.Attr > 0 || buffData.DamagePercent < 0)
                                    {
                                        // 护盾属性
                                        bool isAttackPercent = buffData.Other.QueryBoolean("IsAttackPercent");
                                        if (isAttackPercent)
                                        {
                                            shieldValue = shieldValue / 100 * buffData.FromUnit.UnitData.Attack;
                                        }
                                    }
                                    else if (buffData.DamagePercent > 0)
                                    {
                                        Fix64 percentValue = buffData.DamagePercent / 100;
                                        shieldValue *= percentValue;
                                    }
                                    else
                                    {
                                        // 默认
                                        bool isFromUnit = buffData.Other.QueryBoolean("IsFromUnit");
                                        if (isFromUnit)
                                        {
                                            shieldValue = shieldValue / 100 * buffData.FromUnit.UnitData.Hp;
                                        }
                                        else
                                        {
                                            shieldValue = shieldValue / 100 * buffData.Unit.UnitData.Hp;
                                        }
                                    }

                                    bool isCritDamagePercent = buffData.Other.QueryBoolean("IsCritDamagePercent");
                                    if (isCritDamagePercent && buffData.FromUnit.UnitData != null)
                                    {
                                        // IsCritDamagePercent multiplies the result by the
                                        // source's CritDamage before it is truncated to an
                                        // integer.
                                        shieldValue *= buffData.FromUnit.UnitData.CritDamage;
                                    }

                                    value = shieldValue.int_value;
                                }
                            }
                            else
                            {
                                // On removal, the shield change passed on is the negated
                                // LastIntValue.
                                value = -buffData.LastIntValue;
                            }
                            SingleComponent<BuffHelper>.Instance.UpdateShield(buffData, isAdd, value);
                        }
                    }
                    else
                    {
                        // 叠加buff
                        if (buffData.MultiValue || buffData.MultiUpValue)
                        {
                            SingleComponent<BuffHelper>.Instance.MultiBuff(buffData, isAdd);
                        }
                        // 计数buff
                        else if (buffData.IsCount)
                        {
                            SingleComponent<BuffHelper>.Instance.DoCount(buffData, isAdd, oldCount);
                        }
                        // 使用buff
                        else if (buffData.IsUseCount)
                        {
                            SingleComponent<BuffHelper>.Instance.DoUseCount(buffData, isAdd);
                        }
                        else
                        {
                            // For plain stat buffs, the value may be multiplied by DamagePercent,
                            // the stat key can be overridden by AttrBuffType, and percentage buffs
                            // are divided by 100. The unit's stat then changes by value × count.
                            Fix64 value = buffData.Value;

                            // 伤害百分比
                            if (buffData.Config.ValueUB > 0 && buffData.DamagePercent > 0)
                            {
                                value = buffData.DamagePercent * value;
                            }

                            // 属性类型，用于buff属性变化
                            int type = buffData.Other.QueryInt("AttrBuffType");
                            if (type == 0)
                            {
                                type = (int)buffData.Config.BuffType;
                            }

                            if (!buffData.IsValue)
                            {
                                value /= 100; //百分比除以100
                            }

                            // 每种Buff仅一次执行
                            bool onlyOnce = buffData.Other.QueryBoolean("OnlyOnce");
                            if (onlyOnce)
                            {
                                // OnlyOnce stops further additions once oldCount has reached
                                // OnceCount. With OnceCount 1, the first stack applies, but a
                                // second, with oldCount 1, gets count 0.
                                count = isAdd ? (oldCount < buffData.OnceCount ? count : 0) : count;
                            }

                            m_Unit.BattleUnitData?.UpdateBuff(type, value * count, false, buffData.IsReduce);
                        } 
                    }
                }

                if (isAdd) //一次性buff，公共事件
                {
                    // 第一次添加或者主动技能buff 或者 这个buff每次都执行
                    bool publishEvery = oldCount == 0 || buffData.TriggerType == MethodTriggerType.SkillHit
                        || buffData.Other.QueryBoolean("CustomPublishEvery");
                    bool isCustomPublishOnce = buffData.Other.QueryBoolean("CustomPublishOnce");
                    if (!isCustomPublishOnce || publishEvery)
                    {
                        string customPublish = buffData.Other.QueryString("CustomPublish", null);
                        NPPublishMsg.Publish(buffData.BattleField, customPublish, buffData.FromUnit, buffData.Unit
                            , publish: publishEvery, damageType: damageType);
                    }
                }

                // 输出调试信息
                if (GlobalConstant.PrintBattleLog && !buffData.IsHandleType && buffData.Unit != null && !buffData.Unit.IsDie
                    && buffData.TriggerType != MethodTriggerType.ChangeHp
                    && buffData.TriggerType != MethodTriggerType.Hited
                    && buffData.TriggerType != MethodTriggerType.SummonerChgHp
                    && buffData.TriggerType != MethodTriggerType.Shoot
                    && buffData.PrintLog)
                {
                    // The log recomputes the value for display only and changes no state.
                    int type = buffData.Other.QueryInt("AttrBuffType");
                    if (type == 0)
                    {
                        type = (int)buffData.Config.BuffType;
                    }

                    Fix64 value = buffData.Value;
                    if (!buffData.IsValue)
                    {
                        value /= 100; //百分比除以100
                    }
                    if (buffData.Config.ValueUB > 0 && buffData.DamagePercent > 0)
                    {
                        value = buffData.DamagePercent * value;
                    }
                    Fix64 log_value = value * count;
                    m_Unit.BattleField.BattleInfo.AddLog(
                        $"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(buffData.Unit.UnitData.UnitId)}]Buff[{buffData.Config.BuffType}]变化{count} ~ Value: [{log_value.Format()} | {m_Unit.UnitData.GetBuffValue(type).Format()}]" +
                        $"   {buffData.Config.Id}: {buffData.RefCounter.RefCount}", m_Unit.IsEnemy, true, false
                        );
                }

                // 移除单次诱发类Buff
                if (isAdd && autoDiscard && buffData.IsOnce)
                {
                    buffData.Dispose();
                }
                else if (isAdd && buffData.RefCounter != null && buffData.Other != null && buffData.RefCounter.RefCount >= buffData.MaxCount &&
                    buffData.Other.QueryBoolean("FullRefCountDispose"))
                {
                    buffData.Dispose();
                }
            }
        }

        /// <summary>
        /// Stores the area that OnBattleUpdate checks for this buff id: pos.x is the centre on the
        /// x axis and pos.y the allowed distance. A second call for the same id replaces the area.
        /// </summary>
        public void SetCheckAreaBuff(long id, Vector3 pos)
        {
            if (m_CheckBuff == null)
            { 
                m_CheckBuff = Pools.GetDict<long, Vector3>();
            }

            m_CheckBuff[id] = pos;
        }

        public void RestoreHeroDrillEffects()
        {
        }

        public void ShowEffect(bool isAdd, BuffData buffData, long delay = 0)
        {
        }
    }
}
