/*
 * Holds the runtime state of one buff instance: values copied from a UnitBuffConfig, the unit that
 * carries it, the unit that applied it, the current target, optional son and bind buffs, a stack
 * counter and the timers that drive it. Create and Awake fill the fields from config and build son
 * and bind buffs. SetUnit attaches the buff to a unit and battle, scales its values and may hook a
 * per-frame update. ReleaseBuff gates activation by trigger type, custom checks, requirements,
 * interval and probability, then computes Damage and starts timing through RefreshTask. The
 * AutoDiscard coroutine, or OnBattleUpdate for buffs with no duration, calls DoCheck on each tick
 * to apply damage, healing or helper effects, then deactivates or disposes the buff. m_PassTime
 * and m_TaskTime are shared by RefreshTime, AutoDiscard, RefreshTask, CancelTask and ReleaseBuff,
 * and OnDisposed resets every field so the instance can be reused.
 */
using System;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// Buff数据
    /// </summary>
    [HideInHierarchy]
    public class BuffData : BattleComponent
    {
        /// <summary> Buff唯一标识 </summary>
        private long m_Id;
        /// <summary> Buff配置Id </summary>
        public int BuffId;
        /// <summary>
        /// Backing field for Other; while it is null, Other returns DData.Empty, so the many Query
        /// calls in this class never need their own null check.
        /// </summary>
        private DData m_Data;
        /// <summary> 伤害值 </summary>
        private int m_Damage;
        /// <summary> 是否自定义子Buff </summary>
        private bool m_CustomSon;
        /// <summary> 是否第三方自定义子Buff </summary>
        private bool m_ThirdCustomSon;
        /// <summary> 一次引用计数数 </summary>
        private int m_OnceCount;
        /// <summary> Buff唯一标识 </summary>
        public long Id
        {
            get
            {
                // The Id is assigned lazily on the first read that finds zero: InstanceId if it is
                // positive, otherwise the next value from the battlefield's IDGenerater. If
                // neither is available it stays 0, and the next read tries again.
                if (m_Id == 0)
                {
                    if (InstanceId > 0) m_Id = InstanceId;
                    else m_Id = BattleField?.IDGenerater?.Get() ?? 0;
                }
                return m_Id;
            }
            // The setter overwrites whatever the getter or Awake stored, including a custom Id
            // taken from Other or Config.Share.
            set => m_Id = value;
        }
        /// <summary> Buff配置 </summary>
        public UnitBuffConfig Config { get; private set; }
        /// <summary> Buff其它配置 </summary>
        public DData Other { get => m_Data ?? DData.Empty; set => m_Data = value; }
        /// <summary> 特效Id </summary>
        public int EffectId { get; set; }
        /// <summary> 异常类型 </summary>
        public EffectType EffectType;
        /// <summary> 触发类型 </summary>
        public MethodTriggerType TriggerType;
        /// <summary> 概率 </summary>
        public Fix64 Prob;
        /// <summary> 区域 </summary>
        public Fix64 Area;
        /// <summary> 伤害百分比 </summary>
        public Fix64 DamagePercent;
        /// <summary> 绝对值/数值（作用值/杀伤值） </summary>
        public Fix64 Value;
        /// <summary> 持续时间 </summary>
        public Fix64 LastTime;
        /// <summary> 检测时间 </summary>
        public Fix64 CheckTime;
        /// <summary> 叠加数量 </summary>
        public int MaxCount;
        /// <summary> 是否多效果 </summary>
        public bool Multiple;
        /// <summary> 释放特效 </summary>
        public string Effect;
        /// <summary> 特效放置位置 </summary>
        public int EffectPlace;
        /// <summary> 特效放置偏移 </summary>
        public Vector2 EffectOffset;
        /// <summary> 延迟时间 </summary>
        public Fix64 DelayTime;
        /// <summary> 存储的float值 </summary>
        public float LastValue;
        /// <summary> 存储的int值 </summary>
        public int LastIntValue;
        /// <summary> 存储的Fix64值 </summary>
        public Fix64 LastFixValue;
        /// <summary> 存储的long值 </summary>
        public long LastLongValue;
        /// <summary> 存储的属性值 </summary>
        public PropertyValue LastPropertyValue;
        /// <summary> 额外任务时长 </summary>
        public Fix64 ExtTaskTime;
        /// <summary> 引用所有者技能Id </summary>
        public long FromSkillRelease;
        /// <summary> 引用所有者ID </summary>
        public int FromSkillID;
        /// <summary> 释放回调 </summary>
        public Action DisposeAction;
        /// <summary> 已经过时间 </summary>
        private Fix64 m_PassTime;
        /// <summary> 任务时间 </summary>
        private Fix64 m_TaskTime;
        /// <summary> 是否已经激活 </summary>
        private bool m_IsRelease;
        /// <summary> 上次触发时间 </summary>
        public Fix64 TriggerTime;
        /// <summary> 技能引用计数 </summary>
        public int SkillRefCount;
        /// <summary> 任务取消 </summary>
        public BattleCancellationTokenSource Cancel;
        /// <summary> 是否添加了帧更新 </summary>
        private bool m_IsAddFrame;

        #region 逻辑相关

        /// <summary> 获取目标单位 </summary>
        public SubUnit Unit { get; private set; }
        /// <summary> 施放单位 </summary>
        public SubUnit FromUnit { get; private set; }
        /// <summary> 目标单位 </summary>
        public SubUnit TargetUnit { get; set; }
        /// <summary> 战斗类型 </summary>
        public BattleType BattleType { get; private set; }
        /// <summary> 真实伤害值 </summary>
        public int Damage
        {
            get
            {
                // Crits only apply to buff types numbered 342 or more that are not accumulating
                // types (IsLast), and only while both the carrier and the target are alive. Each
                // read rolls the crit again, so two reads of Damage can return different values.
                if (CanCrit && !IsLast && TargetUnit != null && !TargetUnit.IsDie && Unit != null && !Unit.IsDie)
                {
                    bool isCrit = TargetUnit.GetIsCrit(TargetUnit.Id, 50);
                    Fix64 critRate = Fix64.one;
                    if (isCrit)
                    {
                        // The crit multiplier starts from the carrier's CritDamage. It is lowered
                        // when a ladder battle targets a castle and raised by the target's buff
                        // value 7. Example: m_Damage 200 with critRate 1.5 gives 300, and
                        // int_value truncates any fraction.
                        critRate = Unit.UnitData.CritDamage;
                        if (Unit.UnitData.InLadderBattle && TargetUnit.UnitData.IsCastle)
                            critRate -= TargetUnit.UnitData.LadderCritedDamageDec;
                        critRate += TargetUnit.UnitData.GetBuffValue(7);
                        return (m_Damage * critRate).int_value;
                    }
                }
                return m_Damage;
            }
            // Only Awake, which clears it to 0, and ReleaseBuff write this value; everyone else
            // reads it through the crit-aware getter.
            private set => m_Damage = value;
        }
        /// <summary> 自定义子Buff </summary>
        public bool IsCustomSon => m_CustomSon && m_ThirdCustomSon;
        /// <summary> 子BuffData </summary>
        public BuffData SonBuffData { get; private set; }
        /// <summary> 绑定BuffData </summary>
        public BuffData BindBuffData { get; private set; }
        /// <summary> 引用计数 </summary>
        public RefCounter RefCounter { get; set; }
        /// <summary> 一次引用计数数 </summary>
        public int OnceCount
        {
            get
            {
                // Resolution order is an explicit override, then a positive config value, then 1.
                // Example: m_OnceCount 0 and Config.OnceCount 3 gives 3; with both at 0 the result
                // is 1.
                if (m_OnceCount != 0) return m_OnceCount;
                if (Config.OnceCount > 0) return Config.OnceCount;
                return 1;
            }
            set => m_OnceCount = value;
        }
        /// <summary> 是否相加类型 </summary>
        public bool IsLast => (int)Config.BuffType < 300 && (int)Config.BuffType > 100;
        /// <summary> 是否已经激活 </summary>
        public bool IsActive => m_IsRelease;
        /// <summary> 是否处理型Buff </summary>
        public bool IsHandleType => Config.BuffType == BuffType.PeriodSelfBuff || (int)Config.BuffType >= 900 && (int)Config.BuffType < 1000;
        /// <summary> 是否自定义添加子Buff </summary>
        public bool IsCustomAddSon => Config.CustomSon || Other.QueryBoolean("DisposeAddChildBuff") || Other.QueryBoolean("FullRefCountBuff");
        /// <summary> 是否异常 </summary>
        public bool Abnormal => Config.BuffType == BuffType.AllReduce ||
                                (Config.BuffType >= BuffType.VirtualBeat && Config.BuffType <= BuffType.DefenceReduce) ||
                                (Config.BuffType >= BuffType.SlowWeakness && Config.BuffType <= BuffType.BindSoul) ||
                                Other.QueryBoolean("IsAbnormal");
        /// <summary> 是否可重用状态（支持修改持续时间） </summary>
        public bool IsReuse => Multiple || MaxCount > 1 || IsHandleType;
        /// <summary> 是否从界面打印日志 </summary>
        public bool PrintLog
        {
            get
            {
                // These three types never print; every other type prints unless Other sets
                // NoPrint.
                switch (Config.BuffType)
                {
                    case BuffType.Effect_LastBuffRatio:
                    case BuffType.AddLastPercentPercent:
                    case BuffType.ElectricReturn:
                        return false;
                }
                return !Other.QueryBoolean("NoPrint");
            }
        }
        /// <summary> Buff属性 </summary>
        public UnitAttr BuffAttr
        {
            get
            {
                // A positive configured attribute always wins over the type-based defaults below.
                if (Config.Attr > 0) return (UnitAttr)Config.Attr;
                switch (Config.BuffType)
                {
                    case BuffType.LastVoidFire: return UnitAttr.Fire;
                    case BuffType.LastFrozen: return UnitAttr.Frozen;
                    case BuffType.LastElectric: return UnitAttr.Electric;
                    case BuffType.LastPoison: case BuffType.TwilightImprintBroken: return UnitAttr.Poison;
                }
                return UnitAttr.None;
            }
        }
        /// <summary> 是否护盾类型 </summary>
        public bool ShieldBuff => SpecialBuff.Shields.ContainsKey(Config.BuffType) || SpecialShieldBuff;
        /// <summary> 是否特殊护盾类型 </summary>
        public bool SpecialShieldBuff => SpecialBuff.SpecialShields.ContainsKey(Config.BuffType);
        /// <summary> 虚血Buff </summary>
        public bool VirtualHpBuff => Config.BuffType == BuffType.CureVirtualHp;
        /// <summary> 无限制控制 </summary>
        public bool UnlimitedControl
        {
            get
            {
                // True for every buff type except Slow.
                switch (Config.BuffType)
                {
                    case BuffType.Slow: return false;
                }
                return true;
            }
        }
        /// <summary> 软控制 </summary>
        public bool SoftControl
        {
            get
            {
                // Slow and Blindness are the only soft controls.
                switch (Config.BuffType)
                {
                    case BuffType.Slow: case BuffType.Blindness: return true;
                }
                return false;
            }
        }
        /// <summary> 硬控制 </summary>
        public bool HartControl
        {
            get
            {
                // The hard-control set; ReleaseBuff uses it through IsLimitControl and
                // IsAllControl to clear buffs and publish control messages.
                switch (Config.BuffType)
                {
                    case BuffType.Dazy: case BuffType.Frozen: case BuffType.Imprison: case BuffType.Slience:
                    case BuffType.Dread: case BuffType.DazyAll: case BuffType.CantAction: case BuffType.StopSkill:
                    case BuffType.Chaos: case BuffType.OffField: case BuffType.Mutiny: return true;
                }
                return false;
            }
        }
        /// <summary> 强控制 </summary>
        public bool StrongControl
        {
            get
            {
                // HitFly is the only strong control.
                switch (Config.BuffType)
                {
                    case BuffType.HitFly: return true;
                }
                return false;
            }
        }
        /// <summary> 控制类型 </summary>
        public bool IsControl => SoftControl || HartControl;
        /// <summary> 控制 </summary>
        public bool IsLimitControl => HartControl || StrongControl;
        /// <summary> 控制 </summary>
        public bool IsAllControl => SoftControl || HartControl || StrongControl;
        /// <summary> 判断是否异常状态 </summary>
        public bool IsYiChang
        {
            get
            {
                // The shared list can hold buff type numbers and buff Ids. A match on either
                // counts; Id is cast to int for the lookup.
                var list = SingleComponent<BattleValueComponent>.Instance.YiChangList;
                if (list == null) return false;
                return list.Contains((int)Config.BuffType) || list.Contains((int)Id);
            }
        }
        /// <summary> 可减速 </summary>
        public bool SlowDown
        {
            get
            {
                switch (Config.BuffType)
                {
                    case BuffType.Slow: return true;
                }
                return false;
            }
        }
        /// <summary> 多倍状态 </summary>
        public bool MultiValue => Config.BuffType == BuffType.ToughnessBuff ||
                                  (Config.BuffType >= BuffType.PowerBuff && Config.BuffType <= BuffType.MoveSpeedBuff);
        /// <summary> 多倍提升状态 </summary>
        public bool MultiUpValue => Config.BuffType >= BuffType.PowerUpBuff && Config.BuffType <= BuffType.PhysicalAndMagicDefenceUpBuff;
        /// <summary> 可以暴击 </summary>
        public bool CanCrit => (int)Config.BuffType >= 342;
        /// <summary> 设置次数类型 </summary>
        public bool IsCount => Other.QueryBoolean("IsCount");
        /// <summary> 设置数值类型 </summary>
        public bool IsValue => Other.QueryBoolean("IsValue");
        /// <summary> 减益效果 </summary>
        public bool IsReduce
        {
            get
            {
                switch (Config.BuffType)
                {
                    case BuffType.AbnormalReset:
                    case BuffType.BadStates: return true;
                    // FinalSkillHurtPlus counts as a reduction only when its Value is below 100.
                    case BuffType.FinalSkillHurtPlus: return Value < (Fix64)100;
                }
                return false;
            }
        }
        /// <summary> 反转类型 </summary>
        public bool IsReverse
        {
            get
            {
                switch (Config.BuffType)
                {
                    case BuffType.AbnormalReverse:
                    case BuffType.BadStatesReverse: return true;
                }
                return false;
            }
        }
        /// <summary> 保持死亡状态 </summary>
        public bool KeepDead => Config.BuffType == BuffType.TrialNoRelive;
        /// <summary> 单位类型 </summary>
        public UnitType UnitType => (UnitType)Other.QueryInt("UnitType");
        /// <summary> 是否使用计数 </summary>
        public bool IsUseCount => Other.QueryBoolean("IsUseCount");
        /// <summary> 是否自定义法术 </summary>
        public bool IsCustomMagic => Config.CustomMagic || Other.QueryBoolean("LastCheckMagic") || Other.QueryBoolean("IsCustomMagic");
        /// <summary> 是否触发中 </summary>
        public bool IsTrigger { get { return CheckTrigger(TriggerType); } }
        /// <summary> 是否只执行一次Buff </summary>
        public bool IsOnce => MaxCount == 1 && LastTime <= 0;

        #endregion

        /// <summary>
        /// 创建数据
        /// </summary>
        public static BuffData Create(UnitBuffConfig config, Component parent = null, bool isPool = true)
        {
            // Only the data object is created here; Parent is set before Awake runs, and the
            // RefCounter comes from the pool inside Awake.
            var data = new BuffData() { };
            if (parent != null) data.Parent = parent;
            data.Awake(config, isPool);
            return data;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Awake(UnitBuffConfig buffConfig, bool isPool = true)
        {
            // Awake resets every config-driven field, because pooled or reused instances can still
            // hold old values.
            Config = buffConfig;
            Other = buffConfig.Other;
            EffectType = buffConfig.EffectType;
            TriggerType = buffConfig.MethodTriggerType;
            Multiple = buffConfig.Multiple;
            // Negative config values are clamped to zero here and below, so a negative Prob, for
            // example, acts as no probability roll.
            Prob = buffConfig.Prob > 0 ? buffConfig.Prob : Fix64.zero;
            Area = buffConfig.Area > 0 ? buffConfig.Area : Fix64.zero;
            DamagePercent = buffConfig.DamagePercent > 0 ? buffConfig.DamagePercent : Fix64.zero;
            Value = buffConfig.Value > 0 ? buffConfig.Value : Fix64.zero;
            LastTime = buffConfig.LastTime > 0 ? buffConfig.LastTime : Fix64.zero;
            CheckTime = buffConfig.CheckTime > 0 ? buffConfig.CheckTime : (Fix64)0;
            MaxCount = buffConfig.MaxCount > 0 ? buffConfig.MaxCount : 0;
            m_OnceCount = buffConfig.OnceCount > 0 ? buffConfig.OnceCount : 0;
            DelayTime = buffConfig.DelayTime;
            // The config placeholder "无" is stored as an empty Effect string.
            Effect = buffConfig.Magic == "无" ? string.Empty : buffConfig.Magic;
            EffectPlace = buffConfig.MagicPlace;
            EffectOffset = GlobalConstant.DefaultVector2;
            BuffId = Config.Id;
            EffectId = Config.Id;
            // A positive custom id, taken from Other "Id" or else from Config.Share, becomes both
            // Id and EffectId. Example: Share 5001 gives Id 5001 and EffectId 5001. With neither
            // set, Id stays lazy and EffectId stays at Config.Id.
            int customId = Other.QueryFix64("Id").int_value;
            if (customId == 0) customId = Config.Share;
            if (customId > 0) { Id = customId; EffectId = customId; }
            // Activation, damage, dispose callback and frame-hook state are cleared for the new
            // configuration.
            m_IsRelease = false;
            Damage = 0;
            DisposeAction = null;
            m_IsAddFrame = false;
            // Each instance owns its RefCounter; OnDisposed disposes it and sets it to null.
            RefCounter = Pool<RefCounter>.Take(isPool);
            // Other "SonRefId" overrides Config.SonBuff. A son that points at itself is logged and
            // not created.
            int sonID = Other.QueryInt("SonRefId");
            if (sonID == 0) sonID = Config.SonBuff;
            if (sonID == Config.Id) Log.Error($"{Config.Id} 配置子Buff错误，请校正！");
            else if (sonID > 0)
            {
                var sonConfig = UnitBuffConfigCategory.Instance.Get(sonID);
                if (sonConfig == null)
                {
                    Log.Error($"{Config.Id} 配置了不存在的子BuffID： {sonID}，请检查！");
                }
                else if (sonConfig.SonBuff == Config.Id)
                {
                    Log.Error($"{sonID} 子Buff配置的SonBuff是父Buff{Config.Id}, 套娃了，请检查！");
                }
                else
                {
                    // Create runs Awake on the son, so the son builds its own son and bind buffs
                    // in turn.
                    SonBuffData = Create(sonConfig);
                    SonBuffData.Parent = this;
                }
            }
            if (Config.BindBuff == Config.Id) Log.Error($"{Config.Id} 配置绑定Buff错误，请校正！");
            else if (Config.BindBuff > 0)
            {
                var bindConfig = UnitBuffConfigCategory.Instance.Get(Config.BindBuff);
                // The same direct-loop check as for the son, applied to the bind buff.
                if (bindConfig.BindBuff == Config.Id)
                {
                    Log.Error($"{Config.BindBuff} 子Buff配置的BindBuff是父Buff{Config.Id}, 套娃了，请检查！");
                }
                else
                {
                    BindBuffData = Create(bindConfig);
                    BindBuffData.Parent = this;
                }
            }
            // Buffs triggered by an enemy's death listen for the "UnitDie" message and pass it to
            // OnEnemyDie.
            if (TriggerType == MethodTriggerType.EnemyDie)
                this.Subscribe<long>("UnitDie", OnEnemyDie, true);
        }
        /// <summary>
        /// 释放
        /// </summary>
        protected override void OnDisposed()
        {
            // The teardown order matters: timing is stopped and the frame hook removed first, then
            // effects are cleared while Unit and FromUnit are still set, because the son, bind and
            // record steps below still use them.
            base.OnDisposed();
            CancelTask();
            // m_IsAddFrame is true only when SetUnit subscribed OnBattleUpdate, so a buff that was
            // never hooked is never unhooked.
            if (BattleField != null && m_IsAddFrame)
                BattleField.FrameTimer.BattleFrameUpdate -= OnBattleUpdate;
            Unit?.UnitData?.SetEffectType(EffectType, false);
            // Removal from the parent UnitBuffComponent happens only when the buff was attached to
            // a unit.
            if (Parent != null && Unit != null) GetParent<UnitBuffComponent>()?.RemoveBuffEx(this);
            if (SonBuffData != null)
            {
                // FullRefCountBuff without FullRefCountDispose, or a BindBuff type, removes the
                // son buff instance that was applied to the unit, by its Id. DisposeAddChildBuff
                // instead applies the son to the unit on disposal. In every case the son data is
                // disposed afterwards.
                if (Other.QueryBoolean("FullRefCountBuff") && !Other.QueryBoolean("FullRefCountDispose") || Config != null && Config.BuffType == BuffType.BindBuff)
                {
                    GetParent<UnitBuffComponent>()?.RemoveBuff(SonBuffData.Id);
                }
                else if (Other.QueryBoolean("DisposeAddChildBuff"))
                {
                    SingleComponent<BuffHelper>.Instance.AddBuff(SonBuffData, Unit, FromUnit, SonBuffData.Other?.QueryBoolean("IgnoreDead") ?? false);
                }
                SonBuffData.Dispose();
                SonBuffData = null;
            }
            if (BindBuffData != null)
            {
                //解绑Buff 不驱散（配置 BindDispose 才会移除Buff）
                if (Config != null && Config.Other.QueryBoolean("BindDispose")) GetParent<UnitBuffComponent>()?.RemoveBuff(BindBuffData.Id);
                BindBuffData.Dispose();
                BindBuffData = null;
            }
            // Other "DisposeList" names further buff ids that are removed from the parent together
            // with this buff.
            var buffIdList = Other.QueryIntList("DisposeList");
            if (buffIdList != null)
            {
                for (int i = 0; i < buffIdList.Count; i++)
                    GetParent<UnitBuffComponent>()?.RemoveBuff(buffIdList[i]);
            }
            // TriggerTime is saved on the carrier under a key built from Id; InitValue reads it
            // back, so the trigger interval carries over when the buff is applied again.
            bool record = Other.QueryBoolean("IsRecordTrigger");
            if (record)
            {
                var str = SingleComponent<BattleValueComponent>.Instance.Long2Str(Id);
                Unit?.BattleData?.SetOther(str, TriggerTime);
            }
            // The callback runs at most once, because it is cleared right after it is invoked.
            if (DisposeAction != null)
            {
                DisposeAction.Invoke();
                DisposeAction = null;
            }
            // Everything is reset to defaults so the instance holds no references to units or old
            // values once it has been disposed.
            Unit = null;
            FromUnit = null;
            TargetUnit = null;
            LastPropertyValue = null;
            m_IsRelease = false;
            TriggerTime = Fix64.zero;
            SkillRefCount = 0;
            LastValue = 0;
            LastIntValue = 0;
            LastFixValue = Fix64.zero;
            LastLongValue = 0;
            ExtTaskTime = Fix64.zero;
            FromSkillRelease = 0;
            FromSkillID = 0;
            RefCounter?.Dispose();
            RefCounter = null;
            // Both son flags are cleared, so IsCustomSon reads false for any later reuse.
            m_CustomSon = m_ThirdCustomSon = false;
        }
        /// <summary> 敌方Buff Buff单位死亡 </summary>
        private void OnEnemyDie(long id)
        {
            // Only deaths in the other camp fire the EnemyDie trigger, and the dying unit is
            // passed as the target to every buff on the carrier.
            if (Unit != null)
            {
                var del = BattleField.GetUnit(id);
                if (del != null && Unit.RealCamp != del.RealCamp)
                    Unit.BuffComponent.ReleaseBuff(MethodTriggerType.EnemyDie, del);
            }
        }
        /// <summary>
        /// 设置触发类型 
        /// </summary>
        public void SetTriggerType(MethodTriggerType triggerType)
        {
            // Changing to EnemyDie later adds the same "UnitDie" subscription that Awake makes for
            // configured EnemyDie buffs.
            TriggerType = triggerType;
            if (TriggerType == MethodTriggerType.EnemyDie)
                this.Subscribe<long>("UnitDie", OnEnemyDie, true);
        }
        /// <summary>
        /// 添加BuffData
        /// </summary>
        public void AddSonBuff(BuffData sonBuff, bool isCustom = false, bool thirtCustomSon = false)
        {
            // A null argument leaves the current son untouched; a non-null one first disposes the
            // son that is already there.
            if (sonBuff == null) return;
            if (SonBuffData != null)
            {
                SonBuffData.Dispose();
                SonBuffData = null;
            }
            SonBuffData = sonBuff;
            SonBuffData.Parent = this;
            // IsCustomSon needs both flags. RefreshSonBuff skips any son whose isCustom flag is
            // set, so the parent's values are not pushed into it.
            m_CustomSon = isCustom;
            m_ThirdCustomSon = thirtCustomSon;
        }
        /// <summary>
        /// 重置子BuffData
        /// </summary>
        public void ResetSonBuff()
        {
            // The son is detached without being disposed, so the caller takes over its ownership.
            SonBuffData = null;
        }
        /// <summary>
        /// Buff激活
        /// </summary>
        public bool ActiveBuff(bool isNewAdd = false)
        {
            // 显示Buff提示
            if (Config.Icon > 0 && Other.QueryBoolean("AddShowTip") && Unit != null && Unit.UnitData != null)
                BattleField.MsgManager.Publish("RefreshBattleBuff", Id, Unit.Id, true);
            // 激活判定
            bool isActiveState = ReleaseBuff(MethodTriggerType.Active, TargetUnit, 0, isNewAdd);
            // 对方切换单位检测
            if (TriggerType == MethodTriggerType.ChgAtkTarget && Unit != null)
            {
                // For ChgAtkTarget, the enemy unit this unit currently faces becomes the target,
                // and its result replaces the earlier one.
                long target = BattleField.FightComponent.GetEnemyUnitId(Unit.Id);
                var tar = BattleField.BattleUnit.Get(target);
                if (tar != null) isActiveState = ReleaseBuff(TriggerType, tar);
            }
            // 死亡触发判定
            if (!isActiveState && TriggerType == MethodTriggerType.Dead && Unit.IsDie)
                isActiveState = ReleaseBuff(TriggerType);
            // 血量变化触发判定
            if (!isActiveState)
            {
                // The carrier's own HP-change trigger is tried first, then the summoner's
                // HP-change trigger.
                isActiveState = ReleaseBuff(MethodTriggerType.ChangeHp, TargetUnit);
                if (!isActiveState)
                    isActiveState = ReleaseBuff(MethodTriggerType.SummonerChgHp, TargetUnit);
            }
            // 开始时触发（非触发类型技能触发）
            if (!isActiveState && Other.QueryBoolean("StartActive"))
                isActiveState = ReleaseBuff(TriggerType);
            // 绑定Buff操作
            if (isActiveState)
            {
                // The bind buff is applied on every successful activation. A BindBuff type also
                // applies its son once here.
                ReleaseBindBuff(MethodTriggerType.Active, TargetUnit);
                // 绑定Buff（激活时主动添加一次）
                if (Config.BuffType == BuffType.BindBuff && SonBuffData != null)
                    SingleComponent<BuffHelper>.Instance.AddBuff(SonBuffData, Unit, FromUnit);
            }
            // 开启自动驱散计时
            Fix64 autoTime = Other.QueryFix64("AutoDiscardTime");
            // AutoDisposeCount only affects the effect display here; only AutoDiscardTime starts a
            // timer, through RefreshTask with a custom time.
            int autoCount = Other.QueryInt("AutoDisposeCount");
            if (autoTime > 0 || autoCount > 0)
            {
                // 不生效显示特效
                if (!isActiveState)
                    GetParent<UnitBuffComponent>()?.ShowEffect(true, this);
                // 刷新任务
                if (autoTime > 0) RefreshTask(autoTime);
            }
            return isActiveState;
        }
        /// <summary>
        /// 战斗更新
        /// </summary>
        private void OnBattleUpdate()
        {
            // Used only for buffs with no duration that SetUnit hooked to the frame update;
            // RefreshTime limits DoCheck to one call per CheckTime.
            if (!RefreshTime()) return;
            DoCheck();
        }
        /// <summary>
        /// 执行检测
        /// </summary>
        private void DoCheck()
        {
            // Does nothing while the carrier is dead or the battle is not running. Types below 200
            // are damage-over-time and return at the end of their branch; all other types are
            // handled by the switch further down.
            if (Unit.IsDie || !BattleField.InBattle) return;
            if ((int)Config.BuffType < 200)
            {
                // 这里检查DO
                if (Damage == 0 || TargetUnit == null) return;
                int count = 1;
                // Stacks multiply the damage only when MaxCount is above 1, and a stack count of 0
                // still counts as 1. Example: Damage 50 with 3 stacks gives 150.
                if (MaxCount > 1) count = Mathf.Max(1, RefCounter.RefCount);
                switch (Config.BuffType)
                {
                    case BuffType.LastPercent:
                        {
                            int randomD = Damage * count;
                            // With AccumulateAtkLimit, Upper caps the total dealt over all ticks,
                            // tracked in LastIntValue; otherwise it caps each tick. Example: upper
                            // 500, LastIntValue 420, randomD 150 gives 80, and later ticks give 0.
                            var upper = Other.QueryFix64("Upper").int_value;
                            if (upper > 0)
                            {
                                if (Other.ContainsKey("AccumulateAtkLimit"))
                                {
                                    if ((LastIntValue + randomD) > upper)
                                        randomD = upper - LastIntValue;
                                }
                                else
                                {
                                    if (randomD > upper) randomD = upper;
                                }
                            }
                            int dv = Unit.DamageEx(randomD, false, TargetUnit.Id, 50, 0, this);
                            // The requested amount is what accumulates toward the cap, not the
                            // amount returned by DamageEx.
                            LastIntValue += randomD;
                        }
                        break;
                    case BuffType.LastVoidFire:
                        {
                            Fix64 damage = (Fix64)(Damage * count);
                            var buff = Unit.BuffComponent.GetBuff(BuffType.VoidFire);
                            // When the carrier also has VoidFire and its HpPercent is below that
                            // buff's Value/100, damage rises by that buff's DamagePercent.
                            // Example: Value 30 and DamagePercent 50 give ×1.5 below 0.3.
                            if (buff != null && Unit.HpPercent < (buff.Value / 100)) damage *= (1 + (buff.DamagePercent / 100f));
                            int result = Unit.Damage(damage.int_value, false, TargetUnit.Id, 50, 0, this);
                            // If this tick killed the carrier, the source unit casts the KillSkill
                            // skill id at the carrier's position.
                            if (result > 0 && Unit.IsDie)
                            {
                                var killSkill = Other.QueryFix64("KillSkill");
                                int skillId = killSkill.int_value;
                                if (skillId > 0 && TargetUnit != null && TargetUnit.SkillComponent != null)
                                    TargetUnit.SkillComponent.ReleaseSkill(skillId, Unit.Position);
                            }
                        }
                        break;
                    default:
                        {
                            if (Other.QueryBoolean("LastCheckMagic"))
                                GetParent<UnitBuffComponent>()?.ShowEffect(true, this);
                            // When the helper reports that it handled this type, the generic
                            // damage below is skipped.
                            if (SingleComponent<BuffHelper>.Instance.Invoke(Config.BuffType, this, true)) break;
                            Fix64 dmg = (Fix64)(Damage * count);
                            // Extra damage applies at low HP. Example: DeepDamage 40 and
                            // DeepDamageValue 25 give ×1.25 once HpPercent is at or below 0.4.
                            var deepDamage = Other.QueryFix64("DeepDamage") / 100;
                            if (deepDamage > 0 && Unit.HpPercent <= deepDamage)
                                dmg *= 1 + Other.QueryFix64("DeepDamageValue") / 100;
                            // The multiplier starts at 1 and adds the carrier's type-specific buff
                            // value for LastFire or Bleeding.
                            Fix64 hurt = 1;
                            switch (Config.BuffType)
                            {
                                case BuffType.LastFire: hurt += Unit.UnitData.GetBuffValue(730); break;
                                case BuffType.Bleeding: hurt += Unit.UnitData.GetBuffValue(731); break;
                            }
                            dmg *= hurt;
                            if (Abnormal)
                            {
                                // Abnormal damage is scaled by one minus the carrier's reduction
                                // plus the source's bonus, never below MinDamagePercent. Example:
                                // reduction 0.3 and bonus 0.1 give 0.8.
                                hurt = 1 - Unit.UnitData.AbnormalDamageReduce;
                                if (FromUnit?.UnitData != null) hurt += FromUnit.UnitData.ToAbnormalDamage;
                                if (hurt < CommonConfig.MinDamagePercent) hurt = CommonConfig.MinDamagePercent;
                                dmg *= hurt;
                            }
                            // The helper makes the final adjustment to the amount before it is
                            // dealt.
                            int randomDamage = SingleComponent<BuffHelper>.Instance.CheckDamage(this, Unit, dmg.int_value);
                            int result = Unit.Damage(randomDamage, false, TargetUnit.Id, 50, 0, this);
                        }
                        break;
                }
                return;
            }
            // Types at 200 and above are healing, periodic or helper-driven.
            switch (Config.BuffType)
            {
                case BuffType.Cure:
                case BuffType.ShieldCure:
                case BuffType.CureValue:
                    {
                        // 护盾类型需要有护盾才醒回复
                        if (Config.BuffType == BuffType.ShieldCure && Unit.UnitData.Shield.TotalRemainShield <= 0) break;
                        var life = Unit.LifeComponent;
                        if (life != null)
                        {
                            int cv;
                            // CureValue heals by Damage, which ReleaseBuff sets from Value. The
                            // others heal Value percent of MaxHp, using the source's MaxHp when
                            // DamagePercent is positive and 0 if there is no source. Example:
                            // MaxHp 10000 and Value 5 heal 500.
                            if (Config.BuffType == BuffType.CureValue) cv = Damage;
                            else
                            {
                                // DamagePercent > 0 使用源头属性回血
                                cv = ((DamagePercent > 0 ? FromUnit?.MaxHp ?? 0 : Unit.MaxHp) / 100f * Value).int_value;
                            }
                            int val = life.DoCure(cv, FromUnit, "None", false, GetSkillKind(), -1, this, null);
                            // A log line is written for timed buffs, or when HP really changed;
                            // with no BattleField it falls back to the parent component's
                            // battlefield.
                            if (GlobalConstant.PrintBattleLog)
                            {
                                if (LastTime > 0 || val > 0)
                                {
                                    if (BattleField != null)
                                        BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(Unit.UnitData.UnitId)}] [{Config.BuffType}] 回血[{cv}], 实际变化[{val}] {Value}%", Unit.IsEnemy, true);
                                    else
                                    {
                                        UnitBuffComponent bf = Parent as UnitBuffComponent;
                                        LogicUnit by = life.Parent as LogicUnit;
                                        SubUnit ch = by?.Unit as SubUnit;
                                        if (ch != null && bf != null)
                                            bf.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(ch.UnitData.UnitId)}]血量变化[{cv}], 实际变化[{val}] {Value}%", ch.IsEnemy, true);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case BuffType.PeriodSelfBuff:
                    {
                        // Each tick applies the son buff. With AccumulateCount N the buff disposes
                        // itself on tick N, counting in LastIntValue. Example: N 3 ends after the
                        // third tick.
                        SingleComponent<BuffHelper>.Instance.AddBuff(SonBuffData, Unit, FromUnit);
                        Fix64 accCount = Other.QueryFix64("AccumulateCount");
                        int count = accCount.int_value;
                        if (count > 0)
                        {
                            LastIntValue++;
                            if (LastIntValue >= count)
                                Dispose();
                        }
                        break;
                    }
                case BuffType.LastAtkPercent:
                    // Heals by Damage; IsFromUnit credits the source as the healer, otherwise the
                    // carrier heals itself.
                    if (Other.QueryBoolean("IsFromUnit")) Unit.LifeComponent?.DoCure(Damage, FromUnit, "None", false, GetSkillKind(), -1, this, null);
                    else Unit.LifeComponent?.DoCure(Damage, Unit, "None", false, GetSkillKind(), -1, this, null);
                    break;
                default: SingleComponent<BuffHelper>.Instance.Invoke(Config.BuffType, this, true); break;
            }
        }
        /// <summary>
        /// 设置其它数据
        /// </summary>
        public void SetUnit(SubUnit unit, SubUnit targetUnit, long id = 0)
        {
            // The source and the initial target are both the unit passed as targetUnit;
            // ReleaseBuff later replaces TargetUnit.
            Unit = unit;
            FromUnit = targetUnit;
            TargetUnit = targetUnit;
            // The battle must be set before OnInit and before the frame hook below, which uses
            // BattleField.
            SetBattle(unit.BattleField);
            OnInit();
            // 别直接赋值Id，会覆盖自定义Id
            Id = id == 0 ? InstanceId : id;
            BattleType = Unit.BattleType;
            if (FromUnit != null && FromUnit.UnitData != null)
                MaxCount += FromUnit.UnitData.GetBuffIntValue(455);
            // InitValue runs after the battle and Id are set, because it reads attributes from
            // TargetUnit and uses Id to restore TriggerTime.
            InitValue();
            // Son values are synced from this buff after InitValue has scaled them.
            RefreshSonBuff(this);
            m_PassTime = Fix64.zero;
            m_TaskTime = Fix64.zero;
            // 根据类型设置触发值
            if (IsLast && !IsOnce && BattleType != BattleType.None && LastTime <= Fix64.zero)
            {
                m_IsAddFrame = true;
                BattleField.FrameTimer.BattleFrameUpdate += OnBattleUpdate;
            }
            // 存在子Buff，且自身不是处理型，需要自定义触发添加时，伤害值计算完毕再添加
            if (SonBuffData != null && !IsHandleType && !IsCustomAddSon && LastTime <= Fix64.zero)
                SingleComponent<BuffHelper>.Instance.AddBuff(SonBuffData, Unit, FromUnit);
        }
        /// <summary>
        /// 刷新时间
        /// </summary>
        private bool RefreshTime()
        {
            // Ticks only count while the buff is attached and active.
            if (Unit == null || !m_IsRelease) return false;
            m_PassTime += 0.2f;
            var checkTime = CheckTime;
            // A CheckTime of 0 falls back to 1. Example: with CheckTime 0.6, the first two calls
            // return false and the third returns true and resets to zero, up to fixed-point
            // rounding.
            if (checkTime == (Fix64)0) checkTime = 1;
            if (m_PassTime >= checkTime)
            {
                m_PassTime = Fix64.zero;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检测触发
        /// </summary>
        public bool CheckTrigger(MethodTriggerType triggerType, bool isNewAdd = false)
        {
            bool flag = true;
            if (BattleField == null || BattleField.FrameTimer == null) return false;
            // 触发间隔时间
            Fix64 triggerInteval = Other.QueryFix64("TriggerInteval");
            // An interval in Other wins; otherwise the configured interval applies.
            if (triggerInteval == Fix64.zero) triggerInteval = Config.TriggerInteval;
            if (triggerInteval > 0)
            {
                // 某些类型不计算，否则会导致有些Buff或技能无法触发
                if (triggerType == MethodTriggerType.ChangeHp || triggerType == MethodTriggerType.ChangeLife)
                    triggerInteval = 0;
            }
            // 如果大于间隔时间不做判断
            if (triggerInteval > 0 && TriggerTime > 0 && (BattleField.FrameTimer.FixedTime - TriggerTime) < triggerInteval)
                flag = false;
            if (flag)
            {
                // A newly added buff with trigger type None skips the probability roll.
                if (!isNewAdd || TriggerType != MethodTriggerType.None)
                    flag = CheckProp();
            }
            // 触发成功，记录当前时间
            if (triggerInteval > 0 && flag)
                TriggerTime = (Fix64)BattleField.FrameTimer.FixedTime;
            return flag;
        }
        /// <summary>
        /// 概率检测
        /// </summary>
        public bool CheckProp()
        {
            // 不支持负概率
            if (Prob > 0)
            {
                // Prob of 0 or less always passes; a positive Prob with no fight random source
                // always fails.
                if (BattleField?.BattleInfo?.FightRandom == null) return false;
                var rate = BattleField.BattleInfo.FightRandom.Next(Fix64.hundred, 10000);
                // The roll comes from FightRandom.Next(Fix64.hundred, 10000), and the check passes
                // only when the roll is below Prob.
                if (rate >= Prob) return false;
            }            
            return true;
        }
        /// <summary>
        /// 初始化默认值
        /// </summary>
        private void InitValue()
        {
            // When SetUnit calls this, TargetUnit is still the source unit, so the UB overrides
            // read the source's attributes.
            var from = TargetUnit;
            if (from != null)
            {
                Prob = GetUBValue(from, Config.PropUB, Prob);
                Area = GetUBValue(from, Config.AreaUB, Area);
                DamagePercent = GetUBValue(from, Config.DamagePercentUB, DamagePercent);
                Value = GetUBValue(from, Config.ValueUB, Value);
                LastTime = GetUBValue(from, Config.LastTimeUB, LastTime);
            }
            // Restores the TriggerTime that OnDisposed saved under the same Id-based key.
            bool record = Other.QueryBoolean("IsRecordTrigger");
            if (record)
            {
                var str = SingleComponent<BattleValueComponent>.Instance.Long2Str(Id);
                TriggerTime = Unit.UnitData.BattleData.QueryFix64(str);
            }
        }
        /// <summary>
        /// 获取数组
        /// </summary>
        private Fix64 GetUBValue(SubUnit fromUnit, int ub, Fix64 value)
        {
            // An ub of 0 keeps the configured value. Below 50 the attribute is read as a long and
            // turned into a whole-number Fix64; otherwise it is read as a double.
            if (ub == 0) return value;
            if (ub < 50) return Fix64.New((int)fromUnit.UnitData.GetLong((UnitAttribute)ub));
            return fromUnit.UnitData.GetDouble((UnitAttribute)ub);
        }
        /// <summary>
        /// 刷新子Buff 非独立
        /// </summary>
        private void RefreshSonBuff(BuffData buffData)
        {
            var son = SonBuffData;
            // Skipped when there is no son or when the son was added as custom.
            if (son == null || m_CustomSon) return;
            if (buffData.IsHandleType)
            {
                // Handle types push their positive values into the son. LastTime is not pushed for
                // BindBuff, so the son keeps its own duration.
                if (buffData.DamagePercent > 0) son.DamagePercent = buffData.DamagePercent;
                if (buffData.Value > 0) son.Value = buffData.Value;
                if (buffData.LastTime > 0 && buffData.Config.BuffType != BuffType.BindBuff) son.LastTime = buffData.LastTime;
                if (buffData.MaxCount > 0) son.MaxCount = buffData.MaxCount;
                if (buffData.Multiple) son.Multiple = buffData.Multiple;
            }
            // HandleExtend shares this buff's Other with the son and recurses. The recursion
            // passes the original buffData, so deeper sons get the top buff's values as well.
            if (son.Config.Other.QueryBoolean("HandleExtend"))
            {
                son.Other = buffData.Other;
                son.RefreshSonBuff(buffData);
            }
        }
        /// <summary>
        /// 复制
        /// </summary>
        public BuffData CopyFull()
        {
            // Create runs Awake, which builds a fresh son and bind buff from config. Copy then
            // overwrites the values, and Id is copied even over a custom id.
            var buff = BuffData.Create(Config);
            buff.Copy(this);
            buff.Id = Id;
            // A custom son is deep-copied and added with only the first custom flag, so
            // IsCustomSon is false on the copy. Otherwise the son made by Awake is overwritten by
            // CopySonBuff.
            if (SonBuffData != null && IsCustomSon)
                buff.AddSonBuff(SonBuffData.CopyFull(), true);
            else if (SonBuffData != null)
                buff.CopySonBuff(SonBuffData);
            if (BindBuffData != null)
                buff.CopyBindBuff(BindBuffData);
            return buff;
        }
        /// <summary>
        /// 复制
        /// </summary>
        public void Copy(BuffData buffData)
        {
            // Only configuration-like values are copied: no units, Damage, stacks, timers or
            // Config. OnceCount is copied through the property, so its resolved value becomes an
            // explicit override.
            BattleField = buffData.BattleField;
            TriggerType = buffData.TriggerType;
            Prob = buffData.Prob;
            Area = buffData.Area;
            DamagePercent = buffData.DamagePercent;
            Value = buffData.Value;
            LastTime = buffData.LastTime;
            CheckTime = buffData.CheckTime;
            OnceCount = buffData.OnceCount;
            DelayTime = buffData.DelayTime;
            Other = buffData.Other;
            MaxCount = buffData.MaxCount;
            Multiple = buffData.Multiple;
            Effect = buffData.Effect;
            EffectPlace = buffData.EffectPlace;
            EffectOffset = buffData.EffectOffset;
            EffectId = buffData.EffectId;
            FromSkillRelease = buffData.FromSkillRelease;
            FromSkillID = buffData.FromSkillID;
            // This runs after Other has been copied, so SonId is read from the copied settings.
            if (SonBuffData != null)
            {
                // 子Id设置必须在这，其他位置不行
                int sonId = Other.QueryFix64("SonId").int_value;
                if (sonId > 0) SonBuffData.Id = sonId;
            }
            // 若有Buff属性类型，则为自定义属性
            if (Other.ContainsKey("EffectType"))
                EffectType = (EffectType)Other.QueryFix64("EffectType").int_value;
        }
        /// <summary>
        /// 复制子Buff
        /// </summary>
        public void CopySonBuff(BuffData sonBuff)
        {
            // A null source removes and disposes the current son, so both chains end at the same
            // depth.
            if (sonBuff == null)
            {
                if (SonBuffData != null)
                {
                    SonBuffData.Dispose();
                    SonBuffData = null;
                }
                return;
            }
            // A missing son is created from the source's config; an existing one keeps its own
            // Config and only receives the copied values.
            if (SonBuffData == null)
            {
                SonBuffData = Create(sonBuff.Config);
                SonBuffData.Parent = this;
            }
            SonBuffData.Copy(sonBuff);
            // The call recurses down the son chain.
            SonBuffData.CopySonBuff(sonBuff.SonBuffData);
        }
        /// <summary>
        /// 复制绑定Buff
        /// </summary>
        public void CopyBindBuff(BuffData bindBuff)
        {
            // Mirrors CopySonBuff for the bind-buff chain: a null source disposes, a missing bind
            // buff is created, and the call recurses.
            if (bindBuff == null)
            {
                if (BindBuffData != null)
                {
                    BindBuffData.Dispose();
                    BindBuffData = null;
                }
                return;
            }
            if (BindBuffData == null)
            {
                BindBuffData = Create(bindBuff.Config);
                BindBuffData.Parent = this;
            }
            BindBuffData.Copy(bindBuff);
            BindBuffData.CopyBindBuff(bindBuff.BindBuffData);
        }
        /// <summary>
        /// 自动驱散
        /// </summary>
        private async ETTask AutoDiscard(Fix64 checkTime, Fix64 lastTime, bool isCustom)
        {
            try
            {
                // Custom timers and buffs triggered by None, Dying or BeforeDead are disposed when
                // time runs out, unless NoAutoDispose is set; the others are only deactivated at
                // the end.
                bool isDispose = isCustom || TriggerType == MethodTriggerType.None || TriggerType == MethodTriggerType.Dying || TriggerType == MethodTriggerType.BeforeDead;
                isDispose = isDispose && !Other.QueryBoolean("NoAutoDispose");
                // m_TaskTime holds the remaining time; RefreshTask subtracts m_PassTime from it to
                // decide whether a new duration is longer.
                m_TaskTime = lastTime;
                if (IsLast)
                {
                    // Number of ticks. Example: lastTime 5 and checkTime 1 give 5 ticks, and
                    // ExtTaskTime 2 adds 2 more ticks to the loop condition.
                    int count = Fix64.Floor(lastTime / checkTime).int_value;
                    // 一开始就检测
                    if (m_PassTime == Fix64.zero)
                    {
                        m_TaskTime -= checkTime;
                        DoCheck();
                        count--;
                    }
                    // 避免DoCheck释放后还执行演句
                    if (IsDisposed) return;
                    if (count + (ExtTaskTime / checkTime).int_value > 0)
                    {
                        while (true)
                        {
                            // Each loop step adds 0.2 to the pass time and then waits a frame. A
                            // cancelled token makes WaitAsync return false, which ends the task
                            // without disposing or deactivating.
                            m_PassTime += 0.2f;
                            if (m_PassTime >= checkTime)
                            {
                                m_TaskTime -= checkTime;
                                m_PassTime = Fix64.zero;
                                DoCheck();
                                count--;
                                if (count + (ExtTaskTime / checkTime).int_value <= 0) break;
                            }
                            if (IsDisposed)
                                return;
                            if (!await BattleField.FrameTimer.WaitAsync(0, Cancel.Token)) return;
                        }
                    }
                }
                else
                {
                    // 只执行一次的Buff
                    m_PassTime = Fix64.zero;
                    // Non-accumulating buffs only wait. Example: lastTime 1 with no extension ends
                    // after about 5 steps.
                    while (true)
                    {
                        m_PassTime += 0.2f;
                        if (m_PassTime >= (lastTime + ExtTaskTime))
                        {
                            m_TaskTime = Fix64.zero;
                            m_PassTime = Fix64.zero;
                            break;
                        }
                        if (IsDisposed)
                            return;
                        if (!await BattleField.FrameTimer.WaitAsync(0, Cancel.Token)) return;
                    }
                }
                if (IsDisposed) return;
                // A buff that is not disposed is deactivated instead: it loses its effect and its
                // stacks, and a later ReleaseBuff can activate it again.
                if (!isDispose && Parent != null && Unit != null)
                {
                    m_IsRelease = false;
                    GetParent<UnitBuffComponent>()?.RemoveBuffEffect(this);
                    RefCounter.Reset(0);
                }
                if (isDispose) Dispose();
            }
            catch (Exception e) { Log.Error(e); }
        }
        /// <summary>
        /// 取消Buff计时器
        /// </summary>
        public void CancelTask()
        {
            // With a running task, cancelling it keeps the pass and task times, so a refresh
            // continues from the current progress. Without a task, both times are reset.
            if (Cancel != null)
            {
                Cancel.Cancel();
                Cancel = null;
                return;
            }
            m_PassTime = Fix64.zero;
            m_TaskTime = Fix64.zero;
        }
        /// <summary>
        /// 刷新Buff计时器
        /// </summary>
        public void RefreshTask(bool isCustom = false)
        {
            // A custom refresh uses AutoDiscardTime; otherwise zero is passed, which selects
            // LastTime.
            var ct = isCustom ?  Other.QueryFix64("AutoDiscardTime") : Fix64.zero;
            RefreshTask(ct);
        }

        /// <summary>
        /// 刷新BUff计时器
        /// </summary>
        public void RefreshTask(Fix64 customTime)
        {
            Fix64 lastTime;
            // Any positive customTime counts as a custom timer and takes priority over LastTime.
            bool isCustom = customTime > 0;
            if (isCustom) lastTime = customTime;
            else lastTime = LastTime;
            if (lastTime > Fix64.zero)
            {
                // 仅Buff类型或者自定义时触发
                if (Config.BuffType == BuffType.BindBuff || isCustom || !IsHandleType)
                {
                    var checkTime = CheckTime;
                    if (checkTime <= 0) checkTime = 1;
                    // 添加持续时间公式计算
                    switch (Config.BuffType)
                    {
                        // The duration grows by the carrier's type-specific buff value. Example:
                        // lastTime 2 with value 0.5 becomes 3.
                        case BuffType.Dazy: lastTime *= 1 + Unit.UnitData.GetBuffValue(474); break;
                        case BuffType.LastFire: lastTime *= 1 + Unit.UnitData.GetBuffValue(475); break;
                        case BuffType.Frozen: lastTime *= 1 + Unit.UnitData.GetBuffValue(476); break;
                        case BuffType.Slow: lastTime *= 1 + Unit.UnitData.GetBuffValue(477); break;
                        case BuffType.Bleeding: // 流血受伤要求持续时间引发的受伤大于20% 否则不受伤
                            BattleField?.MsgManager?.Publish("BattleUnitCheck", FromUnit, Unit, "Check_Bleeding");
                            break;
                    }
                    // Round trip through the source: the duration and Id are written, the source's
                    // CalBuffLastTime buffs may rewrite BuffLastTime, and the result is read back
                    // as the final duration.
                    if (FromUnit != null && FromUnit.BattleData != null)
                    {
                        FromUnit.BattleData.SetOther("BuffLastTime", lastTime);
                        FromUnit.BattleData.SetOther("FromBuffId", Id);
                        FromUnit.BuffComponent?.ReleaseBuff(MethodTriggerType.CalBuffLastTime, Unit);
                        lastTime = FromUnit.BattleData.QueryFix64("BuffLastTime");
                    }
                    // The remaining time before the refresh. Example: m_TaskTime 4 and m_PassTime
                    // 0.4 leave 3.6, so a new 5 restarts the timer while a new 3 keeps it.
                    var jg = m_TaskTime - m_PassTime;
                    // 当且仅当持续时间变长生效 禁止剩余时间为小于0 大于新持续时间的情况
                    if (jg < lastTime)
                    {
                        // 这儿有一点要注意！ 重刷Buff计时一定要是直接更改m_PassTime 不能是m_TaskTime
                        CancelTask();
                        // A new cancellation source must exist before the coroutine starts,
                        // because AutoDiscard waits on its token.
                        Cancel = Create<BattleCancellationTokenSource>(BattleField);
                        AutoDiscard(checkTime, lastTime, isCustom).Coroutine();
                        // 显示持续时间改变
                        if (GlobalConstant.PrintBattleLog && Unit != null && (PrintLog || isCustom))
                        {
                            BattleInfo info = BattleField.BattleInfo;
                            info.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(Unit.UnitId)}]持续时间刷新 [{Config.BuffType}]:[{lastTime}]秒\n间隔: {checkTime}秒, 当前时间: {m_PassTime.Format(4)}秒, 剩余时间：{(jg > 0 ? jg : (Fix64)0)}秒", Unit.IsEnemy, false);
                        }
                    }
                    // Timed buffs that are not handle or custom-add types apply their son again on
                    // every refresh.
                    if (SonBuffData != null && !IsHandleType && !IsCustomAddSon)
                        SingleComponent<BuffHelper>.Instance.AddBuff(SonBuffData, Unit, FromUnit);
                }
            }
            // On every refresh of an active non-handle buff, even one with no duration, the
            // carrier's AfterActiveBuff trigger fires with FromBuffId set to this buff.
            if (!IsHandleType && IsActive)
            {
                // 子Buff激活
                if (Unit?.BattleData != null)
                {
                    Unit.BattleData.SetOther("FromBuffId", Id);
                    Unit.BuffComponent?.ReleaseBuff(MethodTriggerType.AfterActiveBuff, FromUnit);
                }
            }
        }
        /// <summary>
        /// 激活失败
        /// </summary>
        private void OnReleaseFail()
        {
            // Only buffs with trigger type None dispose themselves when activation fails;
            // NoAutoDispose keeps them.
            if (TriggerType == MethodTriggerType.None &&
                !Other.QueryBoolean("NoAutoDispose")) Dispose();
        }
        /// <summary>
        /// 释放
        /// </summary>
        public bool ReleaseBuff(MethodTriggerType triggerType, SubUnit target = null, int damage = 0, bool isNewAdd = false)
        {
            // Gates run in a fixed order: disposed state, trigger type, custom check, race,
            // required buff, forbidden buff, attack count, then interval and probability.
            if (IsDisposed) return false;
            if (TriggerType != triggerType) return false;
            // The target is stored before any check, so it stays set even when the activation
            // fails.
            TargetUnit = target;
            // 每种类型buff先自定义检测（支持进入战斗前调用，必须在IsActive前面）
            var customCheck = SingleComponent<BuffHelper>.Instance.CustomCheck(this, true);
            if (!customCheck)
            {
                OnReleaseFail();
                return false;
            }
            // 是否需要种族
            var needRace = Other.QueryInt("NeedRace");
            // A positive NeedRace must equal the carrier's race.
            if (needRace > 0 && (int)Unit.RefData.UnitRace != needRace)
            {
                OnReleaseFail();
                return false;
            }
            // 是否需要Buff类型
            var needBuffType = Other.QueryInt("NeedBuffType");
            if (needBuffType > 0)
            {
                UnitBuffComponent targetUnitBuffComponent;
                // 是否是敌方Buff
                if (Config.BuffType == BuffType.EnemyBuff)
                    targetUnitBuffComponent = target?.BuffComponent;
                else
                    targetUnitBuffComponent = GetParent<UnitBuffComponent>();
                if (targetUnitBuffComponent == null) //是否是敌方Buff
                {
                    OnReleaseFail();
                    return false;
                }
                var has = targetUnitBuffComponent.ExistBuffEx(needBuffType);
                if (!has)
                {
                    OnReleaseFail();
                    return false;
                }
            }
            var needNoBuffType = Other.QueryInt("NeedNoBuffType");
            if (needNoBuffType > 0)
            {
                UnitBuffComponent targetUnitBuffComponent;
                if (Config.BuffType == BuffType.EnemyBuff)
                    targetUnitBuffComponent = target?.BuffComponent;
                else
                    targetUnitBuffComponent = GetParent<UnitBuffComponent>();
                if (targetUnitBuffComponent == null) //是否是敌方Buff
                {
                    OnReleaseFail();
                    return false;
                }
                var has = targetUnitBuffComponent.ExistBuffEx(needNoBuffType);
                if (has) //含有目标buff，不触发
                {
                    OnReleaseFail();
                    return false;
                }
            }
            int atkNums = Other.QueryInt("NeedAtkNum");
            if (atkNums > 0)
            {
                int atkCount = Unit.UnitData.BattleData.AtkNums;
                // Passes only on attack counts that are multiples of NeedAtkNum. Example: 3 passes
                // at 3, 6 and 9 and fails at 0. This failure returns without calling
                // OnReleaseFail.
                if (atkCount == 0 || (atkCount % atkNums) != 0) return false;
            }
            bool flag = CheckTrigger(TriggerType, isNewAdd);
            if (!flag)
            {
                OnReleaseFail();
                return false;
            }
            // Read before m_IsRelease is set, so first-time setup runs once until the buff is
            // deactivated or disposed.
            bool firstActive = !IsActive;
            m_IsRelease = true;
            if (target != null)
            {
                if (IsLast)
                {
                    // 持续性Buff无需读表
                    switch (Config.BuffType)
                    {
                        case BuffType.LastPercent:
                            {
                                // Per-tick damage is Value percent of the carrier's MaxHp.
                                // Example: MaxHp 8000 and Value 2 give 160. Upper becomes
                                // AccumulateAtkLimit percent of the source's Attack, so 300 with
                                // Attack 1000 gives 3000.
                                Fix64 dmg = (Unit.MaxHp / 100) * Value;
                                Damage = dmg.int_value;
                                Fix64 upper = Other.QueryFix64("AccumulateAtkLimit");
                                if (upper > 0) Other.SetFix64("Upper", upper / 100 * FromUnit.UnitData.Attack);
                            }
                            break;
                        case BuffType.LastHurt: case BuffType.CureValue: Damage = Value.int_value; break;
                        case BuffType.SecondLostFixLife: Damage = Value.int_value; break;
                        case BuffType.LastAtkPercent:
                            if (Other.QueryBoolean("IsFromUnit"))
                            {
                                Fix64 dmg = FromUnit.UnitData.Attack * (DamagePercent / 100);
                                Damage = dmg.int_value;
                            }
                            else
                            {
                                Fix64 dmg = Unit.UnitData.Attack * (DamagePercent / 100);
                                Damage = dmg.int_value;
                            }
                            break;
                        // Other accumulating types ask the target for damage scaled by
                        // DamagePercent/100.
                        default: Damage = TargetUnit.GetDamage(Unit.Id, DamagePercent / 100); break;
                    }
                }
                else
                {
                    switch (Config.BuffType)
                    {
                        case BuffType.Barb: // 伤害
                        case BuffType.TwilightImprintBroken:
                        case BuffType.AttrChainTM: // 伤害
                        case BuffType.SummonResilient:
                            Damage = TargetUnit.GetDamageEx(Unit.Id);
                            break;
                        case BuffType.TwilightImprintDamage: // 伤害
                            Damage = Unit.GetDamageEx(TargetUnit.Id);
                            break;
                        default:
                            // An explicit damage argument wins. Otherwise Attack, Hit and Damage
                            // triggers take the target's last damage, and every other trigger
                            // takes the carrier's.
                            if (damage > 0) Damage = damage;
                            else
                            {
                                // 伤害相关
                                if (triggerType == MethodTriggerType.Attack || triggerType == MethodTriggerType.Hit || triggerType == MethodTriggerType.Damage)
                                    Damage = TargetUnit.LastDamage;
                                else Damage = Unit.LastDamage;
                            }
                            break;
                    }
                }
            }
            else Damage = 0;
            if (firstActive)
            {
                Unit?.UnitData?.SetEffectType(EffectType, true);
                if (IsLast)
                {
                    // 判断持续性时间 在initConfig里面已经判断
                    if (Other.QueryBoolean("FirstWait"))
                    {
                        // 一开始不执行
                        m_PassTime = 0;
                        m_TaskTime = 0;
                    }
                    else
                    {
                        // 一开始执行
                        m_PassTime = CheckTime;
                        if (m_PassTime == Fix64.zero) m_PassTime = 1;
                    }
                }
                // 自动消除时间设置
                Fix64 autoTime = Other.QueryFix64("AutoDiscardTime");
                // With AutoDiscardTime set, ActiveBuff starts the custom timer instead.
                if (autoTime == 0) RefreshTask();
                // 只执行一次的Buff任务驱动
                if (LastTime <= Fix64.zero && IsLast && IsOnce) DoCheck();
            }
            // These control side effects run on every successful release, not only the first.
            if (Unit != null)
            {
                // 控制Buff 驱散 处理 显控制 规后临时处理 后边行为树改了这里需要重新修改
                if (Config.BuffType == BuffType.Slow)
                    SingleComponent<BuffHelper>.Instance.ClearBuff(BattleField, Unit.Id, CommonConfig.RB_Slow);
                if (Config.BuffType == BuffType.Dazy)
                    SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, Unit.Id, target?.Id ?? 0, MethodTriggerType.Dazy);
                // Control messages carry the target's Id, or 0 without a target.
                if (IsAllControl) BattleField.MsgManager.Publish("UnitAllControled", target?.Id ?? 0, Unit.Id, Config.BuffType);
                if (IsLimitControl)
                {
                    // 限制类控制
                    SingleComponent<BuffHelper>.Instance.ClearBuff(BattleField, Unit.Id, CommonConfig.RB_Control);
                    BattleField.MsgManager.Publish("UnitLimitControled", Unit.Id);
                }
                if (StrongControl) BattleField.MsgManager.Publish("UnitStrongControled", Unit.Id);
            }
            return true;
        }
        /// <summary>
        /// 释放绑定BUff
        /// </summary>
        public void ReleaseBindBuff(MethodTriggerType triggerType, BaseUnit target)
        {
            // Applies the bind buff to the carrier with FromUnit as the source whenever a bind
            // buff exists.
            if (BindBuffData != null)
                SingleComponent<BuffHelper>.Instance.AddBuff(BindBuffData, Unit, FromUnit);
        }
        /// <summary>
        /// 增加使用次数
        /// </summary>
        public void AddUseCount()
        {
            Fix64 useCount = Other.QueryFix64("LowHpLine");
            int lineCount = useCount.int_value;
            // LowHpLine is the use limit; 0 or less disables counting. Example: a limit of 2
            // disposes the buff on the second call.
            if (lineCount <= 0) return;
            LastIntValue++;
            if (LastIntValue >= lineCount) Dispose();
        }
        /// <summary>
        /// 获得技能类型
        /// </summary>
        public int GetSkillKind()
        {
            // A buff not created from a skill reports kind 0.
            if (FromSkillID == 0) return 0;
            return UnitSkillConfigCategory.Instance.GetSkillKind(FromSkillID);
        }
        /// <summary>
        /// 播放Buff音效
        /// </summary>
        public void PlayAudio()
        {
            // Audio id 0 means the buff plays no sound.
            if (Config.Audio != 0)
                SingleComponent<AudioComponent>.Instance.PlaySound(Config.Audio, BattleField.BattleId);
        }
        /// <summary>
        /// 增加引用次数
        /// </summary>
        /// <param name="count">增加次数</param>
        /// <param name="isCheck">只是判定</param>
        public bool AddCounter(int count = 0, bool isCheck = false)
        {
            // Handle types always gain one stack per call with no cap; isCheck only reports
            // success.
            if (IsHandleType)
            {
                if (!isCheck) RefCounter.Retain(1);
                return true;
            }
            var max = MaxCount;
            // add is the free room; a MaxCount of 0 means no cap, so add is ignored in that case.
            var add = max - RefCounter.RefCount;
            // 判断是否可叠加
            if (max > 0 && add <= 0) return false;
            if (!isCheck)
            {
                if (count <= 0) count = OnceCount;
                // The amount defaults to OnceCount and is clipped to the free room. Example:
                // MaxCount 5, RefCount 4, OnceCount 2 gives 1 stack. Because add 1 is not more
                // than count 1, FullRefCountBuff applies the son as the stacks fill.
                if (max >= 1) count = Mathf.Min(count, MaxCount - RefCounter.RefCount);
                if (count != 0)
                {
                    RefCounter.Retain(count);
                    // 满层才添加 只添加一次
                    if (add <= count && Other.QueryBoolean("FullRefCountBuff"))
                        SingleComponent<BuffHelper>.Instance.AddBuff(SonBuffData, Unit, FromUnit);
                }
            }
            return true;
        }
        /// <summary>
        /// 获取一次计数值
        /// </summary>
        public int GetOnceCount(bool isAdd)
        {
            // Returns a signed change in stacks: OnceCount when adding, a negative value or 0 when
            // removing.
            int count = 1;
            if (!isAdd)
            {
                bool onlyOnce = Other.QueryBoolean("OnlyOnce");
                if (onlyOnce)
                {
                    // With OnlyOnce, one release is made, and the result is -OnceCount only when
                    // the remaining count equals OnceCount. Example: OnceCount 1 with 1 stack left
                    // gives -1; otherwise 0.
                    if (RefCounter.RefCount > 0)
                    {
                        RefCounter.Release();
                        count = RefCounter.RefCount == OnceCount ? -OnceCount : 0;
                    }
                    else count = 0;
                }
                else
                {
                    // Reusable buffs remove all their stacks at once; others remove OnceCount.
                    count = IsReuse ? -RefCounter.RefCount : -OnceCount;
                }
            }
            else
            {
                count = OnceCount;
            }
            return count;
        }
    }
}
