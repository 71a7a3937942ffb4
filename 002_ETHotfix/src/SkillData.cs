/*
 * Models one configured skill of a battle unit: its config, the owning SubUnit, cooldown progress,
 * buff data, chained related skills and the SkillDeployer that performs the release. Most
 * properties combine the config with the unit's buffs and attributes to give effective values such
 * as cooldown, damage percent, wave count, area and summon count. Unit-derived values are copied
 * into m_ fields whenever the unit is available, so they can still be read after the unit dies or
 * is detached. Create runs Awake, RefreshData binds a config and then runs Init, and after that
 * RefreshTime, CheckSkill and CheckAutoTrigger gate TryReleaseSkill/ReleaseSkill, which hand off
 * to the deployer. AfterRelease resets the cooldown and releases the per-release DData record kept
 * in BattleField.SkillRelease under ReleaseID; a reference counter set up in Awake disposes the
 * skill when it reaches zero.
 */
using System;
using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// Skill instance attached to a SubUnit. Config is null after Awake, and most members
    /// dereference it, so RefreshData must run before the skill is queried or released.
    /// </summary>
    [HideInHierarchy]
    public class SkillData : BattleComponent
    {
        /// <summary>
        /// Assigned by RefreshData. Nearly every derived property and check reads it without a null
        /// test.
        /// </summary>
        public UnitSkillConfig Config { get; private set; }
        
        public SubUnit Unit { get; private set; }
        /// <summary>
        /// When positive, this value replaces the whole result of both DamagePercent and GetDamage,
        /// ignoring config, extra percent and damage buffs.
        /// </summary>
        public Fix64 SpecailDamage;
        public SkillDeployer Deployer { get; private set; }
        public BattleType BattleType { get; private set; }
        /// <summary>
        /// Backing field for BaseSkillCD. A nonzero value set through the setter overrides the
        /// computed base cooldown; zero means compute it from the config.
        /// </summary>
        private Fix64 baseSkillCD;
        /// <summary>
        /// Buffs built from the skill-buff config chains of Config.Buffs and Config.EndBuff, plus
        /// any added by AddBuff. The list comes from Pools and goes back to the pool in
        /// ClearBuffData.
        /// </summary>
        public List<BuffData> BuffDatas { get; private set; }
        /// <summary>
        /// Main buff created directly from Config.Buffs as a unit buff id. RefreshMainBuff fills in
        /// its values.
        /// </summary>
        public BuffData BuffData{ get; private set; }
        /// <summary>
        /// End buff created from Config.EndBuff. Its LastTime follows the main buff's LastTime
        /// whenever a LastTimeAttr is applied.
        /// </summary>
        public BuffData EndBuffData { get; set; }
        /// <summary>
        /// Child skills owned by this one. They are created with this skill as parent, marked
        /// relative, and disposed when this skill is refreshed or disposed.
        /// </summary>
        public SkillData RelativeSkill { get; private set; }
        public SkillData RelativeSkill2 { get; private set; }

        /// <summary>
        /// Wave override. When positive, Wave returns it unchanged.
        /// </summary>
        private int m_Wave;

        public Fix64 ExtDamagePercent;
        /// <summary>
        /// Stored unmirrored. The WaveOffset getter multiplies it by Forward each time it is read.
        /// </summary>
        private Fix3 m_WaveOffset;

        /// <summary>
        /// Snapshot fields. Each matching property refreshes its field from the unit while
        /// UnitAvailable is true, and otherwise returns the last stored value.
        /// </summary>
        private long m_UnitIID;
        private int m_Hp;
        private int m_Attack;
        private Fix64 m_Promotion;
        private Fix3 m_Position;
        public BattleCamp m_BattleCamp;
        public BattleCamp m_RealCamp;
        public int m_ExtAtkCount;
        public int m_Forward;
        private int m_UnitAttr;
        private int m_SummonId;
        public LongArray SummonUnit;
        public LongArray InSummonUnit;
        public bool IsReleasing;
        /// <summary>
        /// Count of active holds on release. AddReleaseHold keeps it at zero or above, and
        /// CheckSkill refuses to trigger while it is positive.
        /// </summary>
        private int m_ReleaseHoldCount;
        public Fix64 ShapeCd;

        /// <summary>
        /// Absolute battle time (FrameTimer.FixedTime) before which CheckSkill refuses to trigger.
        /// Zero disables the gate.
        /// </summary>
        private Fix64 m_StartTime;
        /// <summary>
        /// Cooldown progress measured up to CoolTime. The skill is ready when it reaches CoolTime;
        /// RefreshTime and ResetTime cap it there.
        /// </summary>
        private Fix64 m_PassTime;
        public Action OnReleaseAction;
        public bool IsRelative { get; private set; }
        public bool IsNormal { get; set; }
        public int NormalCount { get; private set; } = 0;
        public bool IsRelease;
        public int SkillID { get; private set; }
        public UnitSkillComponent SkillComponent;
        /// <summary>
        /// Created in Awake with one retain. When the count drops to zero the counter calls Dispose
        /// on this skill.
        /// </summary>
        RefCounter m_RefCounter;
        /// <summary>
        /// Never returns null: falls back to DData.Empty when there is no config or its Other is
        /// null, so query calls on it are safe before RefreshData.
        /// </summary>
        public DData Other{
            get
            {
                var config = Config?.Other;
                if (config == null)
                    config = DData.Empty;
                return config;
            }
        }


        /// <summary>
        /// A skill counts as one-shot when it has no cooldown, no reference trigger and is not an
        /// engrave skill, or when the config flag OnceSkill is set. AfterRelease returns early for
        /// such skills and leaves IsRelease as it was.
        /// </summary>
        public bool IsOnce
        {
            get
            {
                var config = Config;
                return
                    (config.CoolTime <= 0 && config.RefTriggerType == RefTriggerType.None && config.SkillReleaseType != SkillReleaseType.EngraveSkill) ||
                    config.Other.QueryBoolean("OnceSkill", false);
            }
        }

        public string FeatureType
        {
            get => Other.QueryString("FeatureType");
        }

        /// <summary>
        /// Computed base = CoolTime - Promotion * GrowCoolTime, raised to LimitCoolTime when a
        /// positive limit is set. Example: CoolTime 10, Promotion 2, GrowCoolTime 1.5 gives 7; with
        /// LimitCoolTime 8 the result becomes 8.
        /// </summary>
        public Fix64 BaseSkillCD
        {
            get
            {
                if (baseSkillCD != Fix64.zero)
                    return baseSkillCD;

                Fix64 baseCd = Config.CoolTime - Promotion * Config.GrowCoolTime;

                if (Config.LimitCoolTime > 0 && baseCd < Config.LimitCoolTime)
                    baseCd = Config.LimitCoolTime;

                return baseCd;
            }
            set { baseSkillCD = value; }
        }

        /// <summary>
        /// Effective cooldown. Release types whose enum value is 100 or more return BaseSkillCD
        /// with no modifiers, a nonpositive base returns zero, and non-hero units keep the base.
        /// The result is cd * (1 - cdPercent) * (1 + cdPlus).
        /// </summary>
        public Fix64 CoolTime
        {
            get
            {
                if ((int) Config.SkillReleaseType >= 100)
                    return BaseSkillCD;
                var cd = BaseSkillCD;
                if (cd <= 0) return Fix64.zero;
                Fix64 cdPercent = Fix64.zero, cdPlus = Fix64.zero;
                // A unit without RefData cannot be classified, so an error is logged with battle
                // state and the unmodified base is returned.
                if (Unit?.RefData == null)
                {
                    if (BattleField != null)
                        Log.Error(
                            $"[{BattleType}-{BattleField.FrameTimer?.FrameCount ?? 0}帧]: 技能为空 {BattleField.State}  {BattleField.BattleInfo?.ExportAnalyzeLog() ?? DData.Empty}");
                }
                else if (Unit.RefData.IsHero)
                {
                    // Hero main passive: first divides by (1 + HeroAttackSkillCd buff) when that
                    // sum is positive, then applies the CdSpeedUp ability as the percent
                    // reduction.
                    if (Config.SkillReleaseType == SkillReleaseType.MainPassive)
                    {
                        cdPercent = 1 + Unit.UnitData.GetBuffValue(AttributeType.HeroAttackSkillCd);
                        if (cdPercent > 0)
                            cd /= cdPercent;
                        cdPercent = Unit.UnitData.Ability.GetAbilityValue(AbilityTag.CdSpeedUp);
                    }
                    else if (Config.SkillReleaseType == SkillReleaseType.Active && Config.CoolTime > 0)
                    {
                        // Hero active skills with a configured cooldown. Example: base 20,
                        // SkillCDAdd 0, SkillFixCD 2 gives 18; SkillCD 0.6 is clamped to 0.45;
                        // SkillCDDec plus the buff giving 0.1 yields 18 * 0.55 * 1.1 = 10.89.
                        cd += Unit.UnitData.SkillCDAdd;
                        cd -= Unit.UnitData.SkillFixCD;
                        cdPercent = Unit.UnitData.SkillCD;
                        // The percent reduction is kept within 0 to 0.45, so a negative total
                        // cannot lengthen the cooldown through this factor.
                        if (cdPercent < 0)
                            cdPercent = Fix64.zero;
                        else if (cdPercent.flt_value > 0.45f)
                            cdPercent = Fix64.New(0.45f);
                        cdPlus += Unit.UnitData.SkillCDDec;
                        cdPlus += Unit.UnitData.GetBuffValue(AttributeType.Hero3SkillCD);
                    }
                }

                return cd * (1 - cdPercent) * (1 + cdPlus);
            }
        }

        public Fix64 LastTime
        {
            get
            {
                Fix64 lastTime = Config.LastTime;
                return GetLastTime(lastTime);
            }
        }

        /// <summary>
        /// Override first, then a config SkillWave of 0 means a single wave with no buff bonus.
        /// Otherwise the SkillWaveCountAdd buff is added: SkillWave 3 with a buff of 2 gives 5
        /// waves.
        /// </summary>
        public int Wave
        {
            get
            {
                if (m_Wave > 0)
                    return m_Wave;

                if (Config.SkillWave == 0)
                    return 1;

                int add = 0;
                if (Unit != null && Unit.UnitData != null)
                    add = Unit.UnitData.GetBuffIntValue(AttributeType.SkillWaveCountAdd);

                return Config.SkillWave + add;
            }
            set { m_Wave = value; }
        }

        /// <summary>
        /// Precedence: SpecailDamage if positive; otherwise config DamagePercent plus
        /// ExtDamagePercent plus every buff listed under the DamageBuffs key, then scaled by
        /// GetDamagePercent only for damage skills.
        /// </summary>
        public Fix64 DamagePercent
        {
            get
            {
                if (SpecailDamage > 0)
                    return SpecailDamage;

                var config = Config;
                Fix64 dmg = config.DamagePercent;

                if (ExtDamagePercent > 0)
                    dmg += ExtDamagePercent;

                // DamageBuffs is an optional array of attribute ids. Each one's buff value on the
                // unit is added, so Unit.UnitData must exist whenever the key is set.
                var damageBuffs = Other.QueryIntArray("DamageBuffs", false);

                if (damageBuffs != null)
                {
                    for (int i = 0; i < damageBuffs.Length; i++)
                    {
                        Fix64 buffValue = Unit.UnitData.GetBuffValue(damageBuffs[i]);
                        dmg += buffValue;
                    }
                }

                if (!IsDamageSkill)
                    return dmg;
                return GetDamagePercent(dmg);
            }
        }

        /// <summary>
        /// 检测伤害
        /// </summary>
        public Fix64 CheckDamagePercent
        {
            // Uses the config's check damage value and skips the extra-percent and damage-buff
            // steps that DamagePercent applies.
            get
            {
                Fix64 dmg = Config.CheckDamge;
                return GetDamagePercent(dmg);
            }
        }

        public Fix64 HitBackDist
        {
            get { return GetHitBack(Config.HitBackDist); }
        }

        /// <summary>
        /// Offset of the magic effect. It needs at least two config entries, and its x is mirrored
        /// by Forward so the effect sits on the facing side.
        /// </summary>
        public Vector3 MagicPos
        {
            get
            {
                Vector3 pos;
                if (Config.MagicOffset.Length > 1)
                {
                    pos = FixHelper.Array2Vector(Config.MagicOffset).Vector3;
                    pos.x = Forward * pos.x;
                }
                else
                    pos = Vector3.zero;
                return pos;
            }
        }

        /// <summary>
        /// Uses the fixed prefab when set; otherwise picks one entry of MagicPrefabs through
        /// DisplayRandom, not the FightRandom used by SummonId, Init and the relative-skill rolls.
        /// </summary>
        public string MagicPrefab
        {
            get
            {
                if (!string.IsNullOrEmpty(Config.MagicPrefab))
                    return Config.MagicPrefab;

                if (Config.MagicPrefabs.Length != 0)
                    return Config.MagicPrefabs[BattleField.BattleInfo.DisplayRandom.Next(Config.MagicPrefabs.Length)];

                return string.Empty;
            }
        }

        /// <summary>
        /// A nonpositive config scale means one.
        /// </summary>
        public Fix64 MagicScale
        {
            get
            {
                if (Config.MagicScale <= 0)
                    return Fix64.one;

                return Config.MagicScale;
            }
        }

        public Fix64 Area
        {
            get { return GetArea(Config.Area); }
        }

        /// <summary>
        /// Player camp maps to +1 and any other camp to -1.
        /// </summary>
        public int Direction
        {
            get { return BattleCamp == BattleCamp.Player ? 1 : -1; }
        }

        /// <summary>
        /// Mirrored by facing: an offset of (2, 0, 0) reads as (-2, 0, 0) when Forward is -1.
        /// </summary>
        public Fix3 WaveOffset
        {
            get { return m_WaveOffset * Forward; }
            private set { m_WaveOffset = value; }
        }

        public bool CanPlaySkillAnim { get; private set; } = false;
        public Fix64 SkillAnimTime { get; private set; } = Fix64.zero;

        /// <summary>
        /// Shoot and Link skills count as single skills.
        /// </summary>
        public bool IsSingleSkill
        {
            get { return Config.SkillType == SkillType.Shoot || Config.SkillType == SkillType.Link; }
        }

        public bool IsDamageSkill
        {
            get { return Config.IsDamageSkill; }
        }

        public bool IsCureSkill
        {
            get { return Config.IsCureSkill; }
        }
        /// <summary>
        /// These trigger types are evaluated by CheckAutoTrigger even for manual releases; the
        /// others are skipped when isAuto is false.
        /// </summary>
        public bool IsNecessaryTrigger
        {
            get {
                var triggerType = Config.SkillTriggerType;
                if(triggerType=="SkillTarget")  return true;
                if(triggerType == "ExistLeader") return true;
                if(triggerType == "ExistSummoner") return true;
                return false;
            }
        }

        /// <summary>
        /// 是否主动或主动被动技能
        /// </summary>
        public bool IsMainSkill { get; private set; }
        /// <summary>
        /// 是否是主技能关联的技能
        /// </summary>
        public bool IsMainRefSkill { get; set; }

        /// <summary>
        /// Config count plus the SkillReleaseAmountAdd buff when the unit data exists.
        /// </summary>
        public int SkillCount
        {
            get
            {
                var config = Config;
                int skillCount = config.SkillCount;
                if (Unit != null && Unit.UnitData != null)
                    skillCount += Unit.UnitData.GetBuffIntValue(AttributeType.SkillReleaseAmountAdd);
                return skillCount;
            }
        }

        /// <summary>
        /// False once disposed or detached. A dead unit stays available only for die-trigger
        /// skills, and never in Explore battles.
        /// </summary>
        public bool UnitAvailable
        {
            get
            {
                if (IsDisposed || Unit == null)
                    return false;
                if (!IsDieTrigger || BattleType == BattleType.Explore)
                {
                    if (Unit.IsDie)
                        return false;
                }

                return true;
            }
        }

        public bool IsDieTrigger { get; private set; }

        public long ReleaseID { get; private set; } = 0;

        /// <summary>
        /// Same snapshot pattern as the properties below: read the live value while the unit is
        /// available, otherwise return the cached copy.
        /// </summary>
        public long UnitIID
        {
            get
            {
                if (UnitAvailable)
                    m_UnitIID = Unit.Id;
                return m_UnitIID;
            }
        }

        public int Hp
        {
            get
            {
                if (UnitAvailable)
                    m_Hp = Unit.UnitData.Hp;
                return m_Hp;
            }
        }

        /// <summary>
        /// Units with a positive ConfigChild take their total Atk attribute instead of
        /// UnitData.Attack.
        /// </summary>
        public int Attack
        {
            get
            {
                if (UnitAvailable)
                {
                    if (Unit.UnitData.ConfigChild > 0)
                        m_Attack = (int)Unit.UnitData.GetTotalLong(UnitAttribute.Atk);
                    else
                        m_Attack = Unit.UnitData.Attack;
                }

                return m_Attack;
            }
        }

        public Fix64 Promotion
        {
            get
            {
                if (UnitAvailable)
                    m_Promotion = Unit.UnitData.SkillUp;
                return m_Promotion;
            }
        }

        public Fix3 Position
        {
            get
            {
                if (UnitAvailable)
                    m_Position = Unit.Position;
                return m_Position;
            }
        }

        /// <summary>
        /// Reading this property refreshes the camp snapshot; Direction, EnemyCamp and position
        /// helpers all go through it.
        /// </summary>
        public BattleCamp BattleCamp
        {
            get
            {
                if (UnitAvailable)
                    m_BattleCamp = Unit.BattleCamp;
                return m_BattleCamp;
            }
        }

        public BattleCamp RealCamp
        {
            get
            {
                if (UnitAvailable)
                    m_RealCamp = Unit.UnitData.RealCamp;
                return m_RealCamp;
            }
        }

        public BattleCamp EnemyCamp
        {
            get { return BattleCamp == BattleCamp.Player ? BattleCamp.Enemy : BattleCamp.Player; }
        }

        public BattleCamp RealEnemyCamp
        {
            get { return RealCamp == BattleCamp.Player ? BattleCamp.Enemy : BattleCamp.Player; }
        }

        public int ExtAtkCount
        {
            get
            {
                if (UnitAvailable)
                    m_ExtAtkCount = Unit.UnitData.AtkCount;
                return m_ExtAtkCount;
            }
        }

        public int Forward
        {
            get
            {
                if (UnitAvailable)
                    m_Forward = Unit.Forward;
                return m_Forward;
            }
        }

        /// <summary>
        /// A nonzero config attribute wins over the unit's attack attribute and is stored in the
        /// snapshot as well.
        /// </summary>
        public int UnitAttr
        {
            get
            {
                if (Config.Attr == 0)
                {
                    if (UnitAvailable)
                        m_UnitAttr = Unit.UnitData.AtkAttr;
                }
                else
                    m_UnitAttr = (int)Config.Attr;

                return m_UnitAttr;
            }
        }

        /// <summary>
        /// With IsRandom set, each read draws a new id from FightRandom, so two reads during one
        /// release can return different ids. Otherwise the id fixed in Init is returned.
        /// </summary>
        public int SummonId
        {
            get
            {
                var config = Config;
                if (config.IsRandom && config.SummonIds.Length != 0)
                    return config.SummonIds[BattleField.BattleInfo.FightRandom.Next(config.SummonIds.Length)];
                return m_SummonId;
            }
        }

        /// <summary>
        /// Relative skills use only the config count. For others the unit's SummonNum is added and,
        /// if the multiplier (plus SummonHumanMultiple for human summons) is positive, it scales
        /// the count with truncation: 2 + 1 = 3 times 1.5 gives 4. Results of zero or less become
        /// 1.
        /// </summary>
        public int SummonNum
        {
            get
            {
                int num = Config.SummonNum;

                if (!IsRelative)
                {
                    try
                    {
                        Fix64 multiple = Fix64.zero;
                        num += Unit.UnitData.SummonNum;
                        multiple = Unit.UnitData.SummonMultiple;
                        // Reading SummonId here can consume a FightRandom draw for random-summon
                        // skills.
                        var config = UnitConfigCategory.Instance.Get(SummonId);
                        if (config != null && config.UnitRace == UnitRace.Human)
                            multiple += Unit.UnitData.SummonHumanMultiple;
                        if (multiple > 0)
                            num = (int)(num * multiple.flt_value);
                    }
                    catch (Exception e)
                    {
                        // Any exception thrown in the block returns 0 straight away, so this path
                        // skips the rule that raises results of zero or less to one.
                        return 0;
                    }
                }

                if (num <= 0)
                    return 1;

                return num;
            }
        }

        public int SummonUpper{
            get
            {
                var upper = Config.SummonUpper;
                return upper;
            }
        }

        /// <summary>
        /// The unit's summon time bonus is added only when the config time is positive, so a zero
        /// config time stays zero.
        /// </summary>
        public Fix64 SummonTime
        {
            get
            {
                var config = Config;
                Fix64 result = config.SummonTime;
                if (result > 0)
                    result += Unit.UnitData.SummonTime;
                return result;
            }
        }

        public Fix64 OtherValue
        {
            get { return Config.OtherValue; }
        }

        /// <summary>
        /// Progress ratio from 0 to 1. A cooldown of zero or less reads as fully charged.
        /// </summary>
        public Fix64 CDPercent
        {
            get
            {
                Fix64 total = CoolTime;

                if (total > Fix64.zero)
                    return Fix64.Min(Fix64.one, m_PassTime / total);
                return Fix64.one;
            }
        }

        /// <summary>
        /// Integer progress percent for display. The cooldown is truncated to an int first: a pass
        /// time of 3.5 with CoolTime 7.9 uses 7 and returns 50. It returns 0 while releasing or
        /// when the unit has no RefData.
        /// </summary>
        public int GetPercent()
        {
            if (IsRelease || Unit == null || Unit.RefData == null)
                return 0;
            int total = CoolTime.int_value;
            Fix64 percent = m_PassTime / total * 100;
            return percent.int_value;
        }

        public int ReleaseHoldCount => m_ReleaseHoldCount;
        public bool InReleaseHold => m_ReleaseHoldCount > 0;

        /// <summary>
        /// Negative values remove holds, and the count is clamped at zero, so extra releases cannot
        /// leave it negative.
        /// </summary>
        public void AddReleaseHold(int value)
        {
            m_ReleaseHoldCount += value;
            if (m_ReleaseHoldCount < 0)
                m_ReleaseHoldCount = 0;
        }

        public void ClearReleaseHold()
        {
            m_ReleaseHoldCount = 0;
        }

        public bool SuppressEngraveSkillFocus { get; set; }

        public Fix64 PassTime => m_PassTime;

        /// <summary>
        /// True while the unit carries a LockCD buff. ResetTime then refuses reductions, and
        /// RefreshTime ignores the SkillCDSpeedDec slowdown.
        /// </summary>
        public bool IsLockCD
        {
            get { return Unit?.BuffComponent?.ExistBuff(BuffType.LockCD) == true; }
        }

        /// <summary>
        /// Resets state for a pooled instance and binds the unit, battle field and skill component.
        /// Config stays null until RefreshData.
        /// </summary>
        public void Awake(SubUnit unit)
        {
            Unit = unit;
            Config = null;
            m_Attack = 0;
            baseSkillCD = Fix64.zero;
            ShapeCd = Fix64.zero;
            m_Promotion = Fix64.zero;
            m_Position = Fix3.zero;
            BattleField = unit.BattleField;
            BattleType = Unit.BattleType;
            m_BattleCamp = BattleCamp.Player;
            m_RealCamp = BattleCamp.Player;
            m_ExtAtkCount = 1;
            SpecailDamage = Fix64.zero;
            IsMainSkill = false;
            SkillComponent = Unit.SkillComponent;
            // The reference counter must exist before any holder calls RetainCounter or
            // ReleaseCounter.
            InitRefCounter();

            // Each assignment reads the matching property, whose getter refreshes the snapshot
            // from the live unit while it is available. UnitAttr is left for RefreshData because
            // it reads Config.
            m_UnitIID = UnitIID;
            m_Hp = Hp;
            m_Attack = Attack;
            m_Promotion = Promotion;
            m_Position = Position;
            m_BattleCamp = BattleCamp;
            m_RealCamp = RealCamp;
            m_ExtAtkCount = ExtAtkCount;
            m_Forward = Forward;
            ExtDamagePercent = Fix64.zero;
            // A fresh release id, under which GetReleaseData creates this skill's record in
            // BattleField.SkillRelease.
            ReleaseID = BattleField.IDGenerater.Get();
        }

        /// <summary>
        /// Disposes everything this skill owns: summon id arrays, buff data, the counter, related
        /// child skills and the deployer. It also drops its release record and clears timing state
        /// so the pooled instance starts clean.
        /// </summary>
        protected override void OnDisposed()
        {
            if (SummonUnit != null)
            {
                SummonUnit.Dispose();
                SummonUnit = null;
            }
            if (InSummonUnit != null)
            {
                InSummonUnit.Dispose();
                InSummonUnit = null;
            }

            ClearBuffData();
            m_RefCounter?.Dispose();
            m_RefCounter = null;
            if (BuffData != null)
            {
                BuffData.Dispose();
                BuffData = null;
            }

            if (EndBuffData != null)
            {
                EndBuffData.Dispose();
                EndBuffData = null;
            }

            if (RelativeSkill != null)
            {
                RelativeSkill.Dispose();
                RelativeSkill = null;
            }

            if (RelativeSkill2 != null)
            {
                RelativeSkill2.Dispose();
                RelativeSkill2 = null;
            }

            Unit = null;
            IsRelative = false;
            m_ReleaseHoldCount = 0;
            m_StartTime = Fix64.zero;
            m_PassTime = Fix64.zero;
            m_Wave = 0;
            OnReleaseAction = null;
            Deployer?.Dispose();
            Deployer = null;

            // Removes this skill's release record from the shared table. ReleaseID is then zeroed,
            // so a later GetReleaseData would allocate a new id.
            BattleField.SkillRelease.Remove(ReleaseID);
            ReleaseID = 0;
            CanPlaySkillAnim = false;
            SkillAnimTime = Fix64.zero;
        }
        /// <summary>
        /// Handler subscribed in Init. When this skill's unit is reported as controlled and the
        /// skill id is configured to restart on control, the cooldown progress goes back to zero;
        /// ResetTime with isDec true keeps the old progress while a LockCD buff is present.
        /// </summary>
        private void OnUnitLimitControled(long id)
        {
            if(Unit!=null && id==Unit.Id && CommonHelper.Instance.IsControlRestartCD(Config.Id))
            {
                ResetTime(0, true);
                if(GlobalConstant.PrintBattleLog)
                    BattleField.BattleInfo.AddLog($"[{UnitHelper.Instance.GetUnitFullName(Unit.UnitData.UnitId)}]受到控制，技能[{Config.Id}]重新计时", Unit.IsEnemy);
            }
        }

        /// <summary>
        /// Second stage of RefreshData: picks the summon id, wires the control-restart
        /// subscription, resets release flags, sets up the deployer and rebuilds the release
        /// record.
        /// </summary>
        private void Init()
        {
            // With a summon id list and no IsRandom, one entry is drawn here and kept. With
            // IsRandom, SummonId draws on every read instead.
            if (Config.SummonIds.Length != 0 && !Config.IsRandom)
                m_SummonId = Config.SummonIds[BattleField.BattleInfo.FightRandom.Next(Config.SummonIds.Length)];
            else
                m_SummonId = Config.SummonId;

            // Keyed by this instance's id and run before Subscribe, so each RefreshData passes
            // through it before the subscription is made again.
            MsgExtend.Clear(InstanceId);
            if(CommonHelper.Instance.IsControlRestartCD(Config.Id))
            {
                this.Subscribe<long>("UnitLimitControled", OnUnitLimitControled);
            }
            IsRelease = false;
            ClearReleaseHold();
            NormalCount = 0;
            // The deployer is created once and reused across refreshes, but Init runs on it every
            // time, after the die-trigger flag is set from config.
            if (Deployer == null)
            {
                Deployer = SkillDeployer.Create(this);
                Deployer.Awake();
            }

            SetDieTrigger(Other.QueryBoolean("DieTrigger", false));
            Deployer.Init();
            // Rewrites the release record so it carries the new config, wave count and damage
            // percent.
            GetReleaseData(true);
        }

        public void SetDieTrigger(bool containDie = true)
        {
            IsDieTrigger = containDie;
        }


        /// <summary>
        /// Binds a config. Proxy configs only notify the hero drill field and return before buffs,
        /// related skills and Init. Pass time becomes zero when the unit has SkillCDZero; otherwise
        /// existing positive progress is kept and only a zero start takes the config StartTime.
        /// </summary>
        public void RefreshData(UnitSkillConfig skillConfig, bool isRelative = false)
        {
            Config = skillConfig;
            SkillID = skillConfig.Id;
            SuppressEngraveSkillFocus = false;
            if (skillConfig.IsProxy)
            {
                (BattleField as HeroDrillBattleField)?.InitializePresentationCooldown(this);
                return;
            }
            m_PassTime = Unit.UnitData.SkillCDZero ? Fix64.zero : m_PassTime > 0 ? m_PassTime : skillConfig.StartTime;

            // Drone skills stagger their first release through a counter stored in team data under
            // a key built from DroneIndex and the cooldown. Example with CoolTime 5: the first
            // drone reads 0, raises it to 5, starts at 5 and stores 6.6; the next one starts at
            // 6.6 and stores 8.2.
            switch (FeatureType)
            {
                case "Drone":
                    string key = "DroneIndex";
                    if(skillConfig.CoolTime > 0)
                        key += skillConfig.CoolTime.ToString();
                    Fix64 index = Unit.TeamData.OtherData.QueryFix64(key);
                    if (index < skillConfig.CoolTime)
                        index = skillConfig.CoolTime;
                    m_StartTime = index;
                    index = index + 1.6f;
                    Unit.TeamData.OtherData.SetFix64(key, index);
                    break;
            }

            // A positive StartDelay replaces the start time, including any value the drone branch
            // set.
            Fix64 startDelay = Other.QueryFix64("StartDelay");
            if (startDelay > Fix64.zero)
                m_StartTime = startDelay;

            // Forever-CD skills resume from the time stored under SkillReleaseTime_ plus the skill
            // id: progress becomes now minus that time, clamped at zero. For example, released at
            // 40 with the clock at 46 gives 6.
            if(Other.QueryBoolean("IsForeverCD", false) && Unit.BattleData != null)
            {
                var key = $"SkillReleaseTime_{SkillID}";
                if(Unit.BattleData.ExistKey(key))
                    m_PassTime = Fix64.Max(Fix64.zero, BattleField.FrameTimer.FixedTime - Unit.BattleData.QueryFix64(key));
            }

            WaveOffset = FixHelper.Array2Vector(skillConfig.SkillWaveOffset);
            IsRelative = isRelative;
            m_UnitAttr = UnitAttr;
            // Active and main passive skills are main skills. Only they go through the Chaos,
            // BeforeReleaseSkill and BeforeMainSkill steps in ReleaseSkill and the after-release
            // triggers.
            IsMainSkill = Config.SkillReleaseType == SkillReleaseType.Active || Config.SkillReleaseType == SkillReleaseType.MainPassive;
            // The pooled buff list is emptied and rebuilt from both skill-buff chains before the
            // main and end buffs are replaced below.
            ClearBuffData();
            RefreshBuffData(skillConfig.Buffs);
            RefreshBuffData(skillConfig.EndBuff);
            if (BuffData != null)
            {
                BuffData.Dispose();
                BuffData = null;
            }

            // The main buff records this skill's release id, then RefreshMainBuff fills its values
            // from the config's attribute codes.
            if (Config.Buffs > 0)
            {
                var config = UnitBuffConfigCategory.Instance.Get(Config.Buffs);
                if (config != null)
                {
                    BuffData = BuffData.Create(config);
                    BuffData.Parent = this;
                    BuffData.FromSkillRelease = ReleaseID;
                    RefreshMainBuff();
                }
            }
            if (EndBuffData != null)
            {
                EndBuffData.Dispose();
                EndBuffData = null;
            }

            if (Config.EndBuff > 0)
            {
                var config = UnitBuffConfigCategory.Instance.Get(Config.EndBuff);
                if (config != null)
                {
                    EndBuffData = BuffData.Create(config);
                    EndBuffData.Parent = this;
                }
            }

            if (RelativeSkill != null)
            {
                RelativeSkill.Dispose();
                RelativeSkill = null;
            }

            // Each related skill is a new child SkillData with this one as parent, refreshed as
            // relative. Its config may name further related skills, which are built the same way.
            if (Config.RelativeSkill > 0)
            {
                var config = UnitSkillConfigCategory.Instance.GetSkill(Config.RelativeSkill);

                RelativeSkill = Create(Unit,this);
                RelativeSkill.RefreshData(config, true);
            }

            if (RelativeSkill2 != null)
            {
                RelativeSkill2.Dispose();
                RelativeSkill2 = null;
            }

            if (Config.RelativeSkill2 > 0)
            {
                var config = UnitSkillConfigCategory.Instance.GetSkill(Config.RelativeSkill2);

                RelativeSkill2 = Create(Unit,this);
                RelativeSkill2.RefreshData(config, true);
            }
            (BattleField as HeroDrillBattleField)?.InitializePresentationCooldown(this);
            Init();
        }

        /// <summary>
        /// 添加关联技能
        /// </summary>
        public void AddRelativeSkill(UnitSkillConfig config)
        {
            if (RelativeSkill != null)
            {
                RelativeSkill.Dispose();
                RelativeSkill = null;
            }
            if (config != null)
            {
                RelativeSkill = Create(Unit,this);
                RelativeSkill.RefreshData(config, true);
            }
        }

        /// <summary>
        /// Disposes each buff before the list returns to the pool, and nulls the reference so later
        /// adds take a new pooled list.
        /// </summary>
        void ClearBuffData()
        {
            if (BuffDatas != null)
            {
                for (int i = 0; i < BuffDatas.Count; i++)
                {
                    BuffDatas[i].Dispose();
                }

                Pools.Release(BuffDatas);
                BuffDatas = null;
            }
        }

        /// <summary>
        /// Builds one BuffData from a skill-buff config, then recurses into its SonBuff, so a chain
        /// of three linked configs adds three entries. Ids of zero or less, or unknown ids, end the
        /// chain.
        /// </summary>
        void RefreshBuffData(int buffId)
        {
            if (buffId <= 0)
                return;
            UnitSkillBuffConfig skillBuffConfig = UnitSkillBuffConfigCategory.Instance.Get(buffId);
            if (skillBuffConfig == null)
                return;

            UnitBuffConfig buffConfig = UnitBuffConfigCategory.Instance.Get(skillBuffConfig.BuffId);
            BuffData buffData = BuffData.Create(buffConfig);
            buffData.Parent = this;
            buffData.FromSkillRelease = ReleaseID;

            // A positive ValueAttr is resolved through GetAttrValue; otherwise a nonzero literal
            // Value is used. If neither applies, the buff keeps the value from its own config.
            if (skillBuffConfig.ValueAttr > 0)
                buffData.Value = GetAttrValue(skillBuffConfig.ValueAttr);
            else if (skillBuffConfig.Value != 0 && skillBuffConfig.ValueAttr == 0)
                buffData.Value = Fix64.New(skillBuffConfig.Value);

            if (skillBuffConfig.PropAttr > 0)
                buffData.Prob = GetAttrValue(skillBuffConfig.PropAttr);

            if (skillBuffConfig.AreaAttr > 0)
                buffData.Area = GetAttrValue(skillBuffConfig.AreaAttr);

            if (skillBuffConfig.DamagePercentAttr > 0)
                buffData.DamagePercent = GetAttrValue(skillBuffConfig.DamagePercentAttr);

            // A lifetime override is copied to whatever EndBuffData holds when this runs.
            if (skillBuffConfig.LastTimeAttr > 0)
            {
                buffData.LastTime = GetAttrValue(skillBuffConfig.LastTimeAttr);
                if (EndBuffData != null)
                    EndBuffData.LastTime = buffData.LastTime;
            }

            // Max stack count is the attribute value truncated to an integer.
            if (skillBuffConfig.MaxCountAttr > 0)
                buffData.MaxCount = GetAttrValue(skillBuffConfig.MaxCountAttr).int_value;

            if (skillBuffConfig.BuffOther != null && skillBuffConfig.BuffOther.Count > 0)
                RefreshBuffOther(skillBuffConfig.BuffOther, buffData);

            if (BuffDatas == null)
                BuffDatas = Pools.GetList<BuffData>();

            BuffDatas.Add(buffData);

            RefreshBuffData(skillBuffConfig.SonBuff);
        }

        /// <summary>
        /// Adds a buff by unit buff id with no skill-buff attribute processing. It is appended to
        /// BuffDatas, so ClearBuffData and OnDisposed dispose it with the others.
        /// </summary>
        public BuffData AddBuff(int buffId)
        {
            var config = UnitBuffConfigCategory.Instance.Get(buffId);
            BuffData buffData = BuffData.Create(config);
            buffData.Parent = this;
            buffData.FromSkillRelease = ReleaseID;

            if (BuffDatas == null)
                BuffDatas = Pools.GetList<BuffData>();

            BuffDatas.Add(buffData);
            return buffData;
        }
        /// <summary>
        /// 刷新主buff的值
        /// </summary>
        public void RefreshMainBuff()
        {
            if (BuffData == null)
                return;

            if (Config.PropAttr > 0)
                BuffData.Prob = GetAttrValue(Config.PropAttr);

            if (Config.AreaAttr > 0)
                BuffData.Area = GetAttrValue(Config.AreaAttr);

            if (Config.DamagePercentAttr > 0)
                BuffData.DamagePercent = GetAttrValue(Config.DamagePercentAttr);

            if (Config.ValueAttr > 0)
            {
                // ValueAttr ranges: 200 and above go through GetAttrValue; 50 to 199 read a double
                // unit attribute; below 50 read a long attribute truncated to int.
                if (Config.ValueAttr >= 200)
                    BuffData.Value = GetAttrValue(Config.ValueAttr);
                else if (Config.ValueAttr >= 50)
                    BuffData.Value = Unit.UnitData.GetDouble((UnitAttribute)Config.ValueAttr);
                else
                    BuffData.Value = Fix64.New((int) Unit.UnitData.GetLong((UnitAttribute)Config.ValueAttr));
            }
            else if (Config.ValueAttr == Fix64.zero && Config.Value != Fix64.zero)
                BuffData.Value = Config.Value;

            // The AddBuffTime buff is multiplied by 100 before it is added. A buff of 0.5 adds 50
            // to the lifetime, and the end buff copies the result.
            if (Config.LastTimeAttr > 0)
            {
                BuffData.LastTime = GetAttrValue(Config.LastTimeAttr);
                Fix64 time = Unit.UnitData.GetBuffValue(AttributeType.AddBuffTime);
                if (time > 0)
                    BuffData.LastTime += time * 100;
                if (EndBuffData != null)
                    EndBuffData.LastTime = BuffData.LastTime;
            }

            if (Config.MaxCountAttr > 0)
                BuffData.MaxCount = GetAttrValue(Config.MaxCountAttr).int_value;

            if (Config.BuffOther != null && Config.BuffOther.Count > 0)
                RefreshBuffOther(Config.BuffOther, BuffData);
        }

        /// <summary>
        /// 刷新Buff的其他数据
        /// </summary>
        public void RefreshBuffOther(DData other, BuffData buffData)
        {
            var newDb = new DData();
            if (buffData.Config.Other.Count > 0)
            {
                newDb.CopyDeeply(buffData.Config.Other);
            }

            if (other.Count > 0)
            {
                other.Foreach(key =>
                {
                    object value = other.Query(key);
                    if (value != null)
                    {
                        if (value is bool || value is string || value is int[] || value is float[] || value is Fix64[])
                        {
                            newDb.Set(key, value);
                        }
                        else
                        {
                            Fix64 result = other.QueryFix64(key);
                                
                            if (result != Fix64.zero)
                            {
                                // AccumulateCount, and keys that GlobalAttrHelper reports as plain
                                // values, are converted with percent false; other keys are
                                // converted as percentages.
                                var buffModel = key == "AccumulateCount";
                                var isValue = buffModel || GlobalAttrHelper.Instance.GetAttrIsValue(key);
                                newDb.SetFix64(key, UnitHelper.Instance.GetRealValue(Unit.UnitData, result, Config, !isValue));
                            }
                                
                        }
                    }
                });
            }

            // An Id entry in the merged table, when positive, also replaces the buff's id.
            int id = newDb.QueryFix64("Id").int_value;
            if (id > 0)
                buffData.Id = id;
            buffData.Other = newDb;
        }

        /// <summary>
        /// 获取属性值
        /// </summary>
        public Fix64 GetAttrValue(int unitAttribute)
        {
            Fix64 result = Fix64.zero;
            if (UnitAvailable)
            {
                if (unitAttribute > 99000)
                {
                    UnitAttribute attr = (UnitAttribute)(unitAttribute - 99000);
                    if ((int)attr < 50)
                        result = Fix64.New((int)Unit.UnitData.GetLong(attr));
                    else
                        result = Fix64.New(unitAttribute);
                }
                else
                {
                    switch (unitAttribute)
                    {
                        case 200:
                            result = Config.Value;
                            break;                        
                        case 201:
                            result = DamagePercent;
                            break;                        
                        case 202:
                            result = SummonNum;
                            break;
                        case 203:
                            result = SummonTime;
                            break;
                        case 204:
                            result = LastTime;
                            break;
                        case 206:
                            result = Wave;
                            break;
                        case 207:
                            result = HitBackDist;
                            break;
                        case 208:
                            result = CoolTime;
                            break;
                        case 209:
                            result = SkillCount;
                            break;
                        case 210:
                            result = OtherValue;
                            break;
                        case 217:
                            // Per-tick damage times whole ticks: DamagePercent 0.4 with LastTime 5
                            // and CheckTime 1 gives 0.4 * 5 = 2.
                            result = DamagePercent * Fix64.Floor(Config.LastTime/Config.CheckTime).int_value;
                            break;
                        default:
                            if (unitAttribute >= 200 && unitAttribute < 227)
                            {
                                // Remaining codes in 200 to 226 are computed from the config and
                                // the unit's SkillUp by SkillHelper.
                                result = SkillHelper.Instance.GetSkillAttrValue(Config, (UnitAttribute)unitAttribute, Unit.UnitData.SkillUp);
                            }
                            else
                            {
                                result = Fix64.New(unitAttribute);
                            }
                            break;
                    }
                }
            }
            else
                result = Fix64.New(unitAttribute);
            
            // In Ladder battles a positive LadderDamage multiplies every result, literal codes
            // included.
            if(BattleType == BattleType.Ladder && Config.LadderDamage > 0)
            {
                result *= Config.LadderDamage;
            }

            return result;

        }

        /// <summary>
        /// Reads a number from the config Other table and converts it against the unit with
        /// GetRealValue; percent selects how it is converted.
        /// </summary>
        public Fix64 GetOtherValue(string key, bool percent = true)
        {
            var value = Other.QueryFix64(key);
            return UnitHelper.Instance.GetRealValue(Unit.UnitData, value, Config, percent);
        }

        public int GetSkillKind()
        {
            return UnitSkillConfigCategory.Instance.GetSkillKind(SkillID);
        }

        /// <summary>
        /// Applies the same extras as DamagePercent to a caller's value: SpecailDamage replaces it,
        /// then ExtDamagePercent and DamageBuffs are added. There is no GetDamagePercent scaling,
        /// and zero or negative input comes back unchanged.
        /// </summary>
        public Fix64 GetDamage(Fix64 value)
        {
            if (value > Fix64.zero)
            {
                if (SpecailDamage > 0)
                    return SpecailDamage;

                if (ExtDamagePercent > 0)
                    value += ExtDamagePercent;

                var damageBuffs = Other.QueryIntArray("DamageBuffs", false);

                if (damageBuffs != null)
                {
                    for (int i = 0; i < damageBuffs.Length; i++)
                    {
                        Fix64 buffValue = Unit.UnitData.GetBuffValue(damageBuffs[i]);
                        value += buffValue;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Adds the ExtraHitBack buff times 100 to a positive distance. A buff of 0.3 turns 150
        /// into 180.
        /// </summary>
        public Fix64 GetHitBack(Fix64 value)
        {
            if (value > Fix64.zero)
            {
                var unitData = Unit?.UnitData;
                if (unitData != null)
                    value += unitData.GetBuffValue(AttributeType.ExtraHitBack) * 100;
            }

            return value;
        }

        /// <summary>
        /// Only positive AtkAreaExt buffs widen a positive area. A missing or dead unit returns the
        /// input unchanged.
        /// </summary>
        public Fix64 GetArea(Fix64 value)
        {
            if (Unit == null || Unit.IsDie)
                return value;

            if (value > Fix64.zero)
            {
                Fix64 area = Unit.UnitData.GetBuffValue(AttributeType.AtkAreaExt);
                if (area > 0)
                    value += area;
            }

            return value;
        }

        /// <summary>
        /// Adds the AddOthersBuffTime buff times 100 to a positive time, the same scale
        /// RefreshMainBuff applies with AddBuffTime.
        /// </summary>
        public Fix64 GetLastTime(Fix64 value)
        {
            if (value > Fix64.zero)
            {
                Fix64 time = Unit.UnitData.GetBuffValue(AttributeType.AddOthersBuffTime);
                if (time > 0)
                    value += time * 100;
            }

            return value;
        }

        /// <summary>
        /// Sets cooldown progress, clamped below at zero and above at the current CoolTime. With
        /// isDec and a LockCD buff, a value lower than the current progress is ignored, so a lock
        /// keeps resets from pulling progress back.
        /// </summary>
        public void ResetTime(Fix64 passTime, bool isDec = true)
        {
            if (passTime < Fix64.zero)
                passTime = Fix64.zero;
            if (isDec && IsLockCD && passTime < m_PassTime)
                return;
            m_PassTime = passTime;

            if (passTime > Fix64.zero)
            {
                Fix64 total = CoolTime;
                if (m_PassTime > total)
                    m_PassTime = total;
            }
        }
        /// <summary>
        /// 重置时间百分比
        /// </summary>
        /// <param name="per">-1：无效果; 其他值：重置当前时间为总时间的百分比</param>
        public void ResetTimePercent(int per)
        {
            if (per == -1)
                return;

            Fix64 passTime = Fix64.New(per/100f) * CoolTime;
            ResetTime(passTime, false);
        }

        /// <summary>
        /// Advances cooldown progress by 0.2 per call, skipping skills mid-release and related
        /// skills. Heroes and monsters scale the step: SkillCDSpeed 0.5 and SkillCDSpeedDec 0.25
        /// give 0.2 * 1.5 / 1.25 = 0.24. The slowdown is ignored under LockCD.
        /// </summary>
        public void RefreshTime()
        {
            if (IsRelease || IsRelative)
                return;
            Fix64 delay = 0.2f;
            if(Unit.IsHero || Unit.UnitData.IsMonster)
            {
                Fix64 speed = Unit.UnitData.UnitAttr.Get("SkillCDSpeed");
                if (speed > Fix64.zero)
                {
                    delay *= Fix64.one + speed;
                }
                Fix64 dec = IsLockCD ? Fix64.zero : Unit.UnitData.UnitAttr.Get("SkillCDSpeedDec");
                if(dec > Fix64.zero)
                {
                    delay /= Fix64.one + dec;
                }
            }
            m_PassTime += delay;
            Fix64 total = CoolTime;

            if (m_PassTime > total)
                m_PassTime = total;
        }

        /// <summary>
        /// Decides whether an attack animation plays and how long it lasts. Custom and Link skills,
        /// and skills without an attack animation, do not play one; a single-target enemy skill
        /// searches for a target first and plays only if one is found.
        /// </summary>
        public void RefreshSkillAnim()
        {
            bool canPlay = UnitAvailable && Config.AttackAnim > 0 && Config.SkillType!=SkillType.Custom && Config.SkillType != SkillType.Link;
            Fix64 animTime = Fix64.zero;

            if (canPlay)
            {
                if (Config.SkillScope == SkillScope.Single && Config.IsEnemy)
                {
                    if (!Unit.IsCastle && BattleField.FightComponent.GetEnemyUnit(Unit.Id) == null)
                    {
                        BattleField.FightComponent.FindEnemy(Unit);
                        canPlay = BattleField.FightComponent.GetEnemyUnit(Unit.Id) != null;
                    }
                    else
                        canPlay = true;
                }

                if (canPlay)
                {
                    // A configured animation time wins over the clip length looked up by the
                    // AttackAnim state name.
                    if (Config.AtkAnimTime > 0)
                        animTime = Config.AtkAnimTime;
                    else
                        animTime = Unit.GetAnimTime(((UnitState)Config.AttackAnim).ToString());
                }
            }

            CanPlaySkillAnim = canPlay;
            SkillAnimTime = animTime;

            // With no animation time, the config DelayTime becomes the timing value, so
            // SkillAnimTime can be positive even when CanPlaySkillAnim is false.
            if (SkillAnimTime <= 0 &&  Config.DelayTime > 0)
                SkillAnimTime = Config.DelayTime;
        }

        /// <summary>
        /// Readiness gate, checked in order: hero drill permission, release holds,
        /// reference-trigger rules, start time, then the deployer's IsTrigger.
        /// </summary>
        public bool CheckSkill(bool isAuto)
        {
            if (BattleField is HeroDrillBattleField heroDrill && !heroDrill.CanReleasePresentationSkill(this))
                return false;

            if (m_ReleaseHoldCount > 0)
                return false;

            bool hasSelfTrigger = false;
            // Reference-triggered skills normally fire only through their reference trigger. With
            // IncludeSelfTrigger they may fire once on their own, and the SelfIsTrigger flag in
            // the release record blocks repeats until that record is rebuilt.
            if (Config.RefTriggerType > RefTriggerType.None)
            {
                hasSelfTrigger = Other.QueryBoolean("IncludeSelfTrigger", false) && !GetReleaseData().QueryBoolean("SelfIsTrigger", false);
                if (!hasSelfTrigger)
                    return false;
            }
            if (m_StartTime > Fix64.zero && (Fix64)BattleField.FrameTimer.FixedTime < m_StartTime)
                return false;

            bool trigger = Deployer?.IsTrigger(isAuto)==true;

            if (trigger && hasSelfTrigger)
                GetReleaseData().SetBoolean("SelfIsTrigger", true);
            return trigger;
        }

        /// <summary>
        /// Delegates to the unit's team data, passing whether the skill targets enemies; false when
        /// the unit has no team data.
        /// </summary>
        public bool CheckCamp(TeamData teamData)
        {
            bool isEnemy = Config.IsEnemy;
            return Unit.TeamData?.CheckCamp(teamData, isEnemy)==true;
        }

        public Fix64 GetDamagePercent(Fix64 value)
        {
            return SkillHelper.Instance.GetDamagePercent(Config, Unit.UnitData, value);
        }

        /// <summary>
        /// Release position from the config release mode plus the SkillPosOffset entry. Custom mode
        /// also adds the magic offset.
        /// </summary>
        public Fix3 GetPosition()
        {
            Fix3 offset = FixHelper.Array2Vector(Other.QueryFix64Array("SkillPosOffset", false));
            if (Config.SkillReleasePos == SkillReleasePos.Custom)
            {
                Fix3 fix3 = MagicPos.ToFix3();
                fix3.x *= Forward;
                offset += fix3; 
            }
            return GetPosition(Config.SkillReleasePos, offset);
        }

        /// <summary>
        /// Self mode and Halo skills keep the unit's position. Other modes move it to castles,
        /// field centers, row heights or the nearest or farthest unit, with fallbacks when no
        /// target exists. The offset's x is mirrored by Forward and added last.
        /// </summary>
        public Fix3 GetPosition(SkillReleasePos releasePosType, Fix3 offset)
        {
            Fix3 pos = Position;

            if (releasePosType != SkillReleasePos.Self && Config.SkillType != SkillType.Halo)
            {
                switch (releasePosType)
                {
                    case SkillReleasePos.Center:
                        // Center keeps the castle's y and z when there is a castle but always
                        // takes the field's MoveX as x.
                        SubUnit castle = Unit.Castle;
                        if (castle != null)
                            pos = castle.Position;
                        pos.x = BattleField.MoveX;
                        break;
                    case SkillReleasePos.WorldCenter:
                        pos.x = BattleField.MoveX;
                        pos.y = BattleField.BattleInfo.MapStartY;
                        pos.z = MapComponent.Instance.GetWorldZ(pos.y, (int)BattleField.BattleType);
                        break;
                    case SkillReleasePos.Castle:
                        SubUnit me = Unit.Castle;
                        if (me != null)
                            pos = me.Position;
                        break;
                    case SkillReleasePos.EnemyCastle:
                        SubUnit enemy = Unit.EnemyCastle;
                        if (enemy != null)
                            pos = enemy.Position;
                        break;
                    case SkillReleasePos.SiteMore:
                        // isR is true when Config.IsEnemy and Unit.IsEnemyNow differ; the same
                        // test picks the side in the modes below.
                        bool isR = Config.IsEnemy == !Unit.IsEnemyNow;
                        int maxSite = BattleField.BattleInfo.GetMaxUnitFloor(isR);

                        pos.x = Unit.IsRight ? BattleField.BattleInfo.RightLimit : BattleField.BattleInfo.LeftLimit;

                        pos.y = MapComponent.Instance.GetBattleHeight((int)BattleType) + MapComponent.Instance.GetSkillYOffset(BattleType);
                        // Height by topmost occupied floor: 1 adds LandStart plus half of eight
                        // row intervals; 2 adds MiddleStart plus half of ten; anything else adds
                        // AirStart plus half of ten.
                        if (maxSite == 1)
                            pos.y += GlobalConstant.LandStart + GlobalConstant.RowInteval * 8 / 2;
                        else
                        {
                            if (maxSite == 2)
                                pos.y += GlobalConstant.MiddleStart;
                            else
                                pos.y += GlobalConstant.AirStart;
                            pos.y += GlobalConstant.RowInteval * 10 / 2;
                        }
                        pos.z = MapComponent.Instance.GetWorldZ(pos.y, (int)BattleType);
                        break;
                    case SkillReleasePos.LandMore:
                        bool isR2 = Config.IsEnemy == !Unit.IsEnemyNow;
                        bool isExistLand = BattleField.BattleInfo.GetAllNum(isR2, true) > 0;
                        // Without land units the x is left as is and the castle's position is
                        // used; with them, a point past the castle on that side is pulled back to
                        // the castle. With no castle and no land units, MoveX is used.
                        if (isExistLand)
                            pos.x = BattleField.BattleInfo.GetLandMoreX(isR2);
                        SubUnit comp = BattleField.GetCastle(isR2);
                        if (comp != null)
                        {
                            if (!isExistLand || (isR2 ? pos.x > comp.Position.x : pos.x < comp.Position.x))
                                pos = comp.Position;
                        }
                        else
                        {
                            if (!isExistLand)
                                pos.x = BattleField.MoveX;
                        }

                        pos.y = MapComponent.Instance.GetBattleHeight((int)BattleType) + MapComponent.Instance.GetSkillYOffset(BattleType) + GlobalConstant.LandStart + GlobalConstant.RowInteval * 10 / 2;
                        break;
                    case SkillReleasePos.AireMore:
                        bool isR3 = Config.IsEnemy == !Unit.IsEnemyNow;
                        bool isExistAir = BattleField.BattleInfo.GetAllNum(isR3, false) > 0;
                        if (isExistAir)
                            pos.x = BattleField.BattleInfo.GetLandMoreX(isR3);
                        else
                        {
                            SubUnit castleTarget = BattleField.GetCastle(isR3);
                            if (castleTarget != null)
                                pos = castleTarget.Position;
                            else
                                pos.x = BattleField.MoveX;
                        }
                        pos.y = MapComponent.Instance.GetBattleHeight((int)BattleType) + MapComponent.Instance.GetSkillYOffset(BattleType);
                        if (MapComponent.IsPlayerBattle(BattleType))
                            pos.y += GlobalConstant.MiddleStart + GlobalConstant.RowInteval * 8 / 2;
                        else
                            pos.y += GlobalConstant.AirStart + GlobalConstant.RowInteval * 8 / 2;
                        break;
                    case SkillReleasePos.UnitMore:
                    case SkillReleasePos.UnitMoreLand:
                        bool isR4 = Config.IsEnemy == !Unit.IsEnemyNow;
                        bool isExistLand2;
                        pos.x = BattleField.BattleInfo.GetAllMoreX(isR4, out isExistLand2);

                        pos.y = MapComponent.Instance.GetBattleHeight((int)BattleType) + MapComponent.Instance.GetSkillYOffset(BattleType);
                        // UnitMoreLand forces the land row. In either mode a land position is
                        // clamped so it does not pass that side's castle.
                        if (isExistLand2 || releasePosType == SkillReleasePos.UnitMoreLand)
                        {
                            pos.y += GlobalConstant.LandStart + GlobalConstant.RowInteval * 10 / 2;
                            SubUnit castle2 = BattleField.GetCastle(isR4);
                            if (castle2 != null && (isR4 ? pos.x > castle2.Position.x : pos.x < castle2.Position.x))
                                pos.x = castle2.Position.x;
                        }
                        else
                        {
                            if (MapComponent.IsPlayerBattle(BattleType))
                                pos.y += GlobalConstant.MiddleStart + GlobalConstant.RowInteval * 8 / 2;
                            else
                                pos.y += GlobalConstant.AirStart + GlobalConstant.RowInteval * 8 / 2;
                        }

                        break;
                    case SkillReleasePos.Near:
                        SubUnit e = BattleField.BattleInfo.GetNearUnit(Unit.UnitData.IsEnemyNow);
                            
                        if (e != null)
                            pos = e.Position;
                        else
                        {
                            // With no near unit, falls back to the field edge on the unit's side
                            // at the map start height.
                            pos.x = Unit.IsRight ? BattleField.BattleInfo.RightFieldLimit : BattleField.BattleInfo.LeftFieldLimit;
                            pos.y = BattleField.BattleInfo.MapStartY;
                        }

                        break;
                    case SkillReleasePos.NearLand:
                        bool isR5 = Config.IsEnemy == !Unit.IsEnemyNow;
                        SubUnit target = BattleField.BattleInfo.GetNearUnit(Unit.UnitData.IsEnemyNow);

                        if (target != null)
                        {
                            pos = target.Position;
                            pos.y = MapComponent.Instance.GetBattleHeight((int)BattleType) + MapComponent.Instance.GetSkillYOffset(BattleType);
                            pos.y += GlobalConstant.LandStart + GlobalConstant.RowInteval * 10 / 2;
                            SubUnit comp2 = BattleField.GetCastle(isR5);
                            if (comp2 != null && (isR5 ? pos.x > comp2.Position.x : pos.x < comp2.Position.x))
                                pos.x = comp2.Position.x;
                        }
                        else
                        {
                            pos.x = Unit.IsRight ? BattleField.BattleInfo.RightFieldLimit : BattleField.BattleInfo.LeftFieldLimit;
                            pos.y = BattleField.BattleInfo.LandCenterY;
                        }

                        break;
                    case SkillReleasePos.Far:
                        SubUnit f = BattleField.BattleInfo.GetFarUnit(Unit.UnitData.IsEnemyNow);
                        if (f != null)
                            pos = f.Position;
                        else
                        {
                            pos.x = Unit.IsRight ? BattleField.BattleInfo.RightFieldLimit : BattleField.BattleInfo.LeftFieldLimit;
                            pos.y = BattleField.BattleInfo.LandCenterY;
                        }

                        break;
                    case SkillReleasePos.AirNear:
                        SubUnit e2 = BattleField.BattleInfo.GetNearAirUnit(Unit.UnitData.IsEnemyNow);
                        if (e2 != null)
                            pos = e2.Position;
                        else
                        {
                            pos.x = Unit.IsRight ? BattleField.BattleInfo.RightFieldLimit : BattleField.BattleInfo.LeftFieldLimit;
                            pos.y = BattleField.BattleInfo.HighStartY;
                        }

                        break;
                    case SkillReleasePos.AirFar:
                        SubUnit f1 = BattleField.BattleInfo.GetFarAirUnit(Unit.UnitData.IsEnemyNow);
                            
                        if (f1 != null)
                            pos = f1.Position;
                        else
                        {
                            pos.x = Unit.IsRight ? BattleField.BattleInfo.RightFieldLimit : BattleField.BattleInfo.LeftFieldLimit;
                            pos.y = BattleField.BattleInfo.HighStartY;
                        }

                        break;
                    case SkillReleasePos.LandNear:
                        SubUnit e3 = BattleField.BattleInfo.GetNearLandUnit(Unit.UnitData.IsEnemyNow);
                            
                        if (e3 != null)
                            pos = e3.Position;
                        else
                        {
                            pos.x = Unit.IsRight ? BattleField.BattleInfo.RightFieldLimit : BattleField.BattleInfo.LeftFieldLimit;
                            pos.y = BattleField.BattleInfo.LandCenterY;
                        }

                        break;
                    case SkillReleasePos.LandFar:
                        SubUnit f2 = BattleField.BattleInfo.GetFarLandUnit(Unit.UnitData.IsEnemyNow);

                        if (f2 != null)
                            pos = f2.Position;
                        else
                        {
                            pos.x = Unit.IsRight ? BattleField.BattleInfo.RightFieldLimit : BattleField.BattleInfo.LeftFieldLimit;
                            pos.y = BattleField.BattleInfo.LandCenterY;
                        }

                        break;
                    case SkillReleasePos.FightEdge:
                        pos.x = Unit.IsRight ? BattleField.BattleInfo.RightLimit : BattleField.BattleInfo.LeftLimit;
                        pos.y = BattleField.BattleInfo.LandCenterY;
                        pos.z = MapComponent.Instance.GetWorldZ(pos.y, (int)BattleField.BattleType);
                        break;
                    // Uses the current fight target, then the nearest land unit; with neither, the
                    // unit's own position stays.
                    case SkillReleasePos.Target:
                        SubUnit target1 = BattleField.FightComponent.GetEnemyUnit(Unit.Id);
                        
                        if (target1 != null)
                            pos = target1.Position;
                        else
                        {
                            SubUnit near = BattleField.BattleInfo.GetNearLandUnit(Unit.IsEnemy);
                            if (near != null)
                                pos = near.Position;
                        }
                        break;
                    default:
                        // Unlisted modes move only whole-field skills to the unit's own castle.
                        if (Config.SkillScope == SkillScope.All)
                        {
                            SubUnit selfCastle = Unit.Castle;
                            if (selfCastle != null)
                                pos = selfCastle.Position;
                        }
                        break;
                }
            }

            offset.x *= Forward;
            pos += offset;
            return pos;
        }

        /// <summary>
        /// Returns the shared release record, allocating an id first if OnDisposed cleared it. A
        /// new or nearly empty record, or isInit, is filled with this skill, its config, wave
        /// limits and damage, and given a retain of 9999 so it persists across the releases that
        /// use it.
        /// </summary>
        public DData GetReleaseData(bool isInit = false)
        {
            if(ReleaseID == 0)
                ReleaseID = BattleField.IDGenerater.Get();
            DData releaseData = BattleField.SkillRelease.CreateOrGet(ReleaseID);

            if (isInit || releaseData.Count < 2)
            {
                releaseData.SetLong("MainIID", ReleaseID);
                releaseData.Set("SkillData", this);
                releaseData.SetInt("BattleType", (int)BattleType);
                releaseData.Set("Config", Config);
                releaseData.SetLong("SkillDataID", InstanceId);
                releaseData.SetBoolean("InSelf", true);
                releaseData.SetInt("Wave", 1);
                releaseData.SetInt("MaxWave", Wave);
                releaseData.SetInt("AtkIndex", 0);
                releaseData.SetInt("MaxAtkIndex", 1);
                releaseData.SetFix64("ReleaseDamage", DamagePercent);
                releaseData.SetFix64("SkillDamage", Fix64.one);
                BattleField.SkillRelease.RefRetain(ReleaseID, 9999);
            }

            return releaseData;
        }

        /// <summary>
        /// Checks whether a passive skill has something within the given x distance. Active skills
        /// always pass. Enemy skills without a castle target ask the deployer for targets; other
        /// cases measure the current enemy only.
        /// </summary>
        public bool CheckTriggerArea(Fix64 value)
        {
            if (Unit == null || Unit.IsDie)
                return false;
            
            if (Config.SkillReleaseType == SkillReleaseType.Active)
                return true;
            bool isArea = false;
            var unitX = Unit.Position.x;
            int castleCount = 0;
            SubUnit enemy = BattleField.FightComponent.GetEnemyUnit(Unit.Id);
            bool isCastle = enemy != null && (enemy.IsCastleTarget || enemy.IsCastle);
            if(!isCastle && Config.IsEnemy)
            {
                var data = GetReleaseData();
                data.Set("Position", GetPosition());
                var targets = Deployer.GetSelectTargets(ReleaseID);
                if(targets != null)
                {
                    for(int i = 0; i < targets.Length; i++)
                    {
                        var unit = BattleField.GetUnit(targets[i]);
                        if (unit == null || unit.IsDie)
                            continue;
                        // Non-close units count castle targets apart. The first non-castle target
                        // sets the count to -9999, so only an all-castle target list passes on
                        // castles alone.
                        if (!Unit.UnitData.IsClose)
                        {
                            if (unit.IsCastleTarget || unit.IsCastle)
                            {
                                castleCount++;
                                continue;
                            }
                        }
                        castleCount = -9999;
                        var dist = Fix64.Abs(unit.Position.x - unitX);

                        // A value of zero or less means any living non-castle target is in range.
                        if (value <= 0 || dist <= value)
                        {
                            isArea = true;
                            break;
                        }
                    }
                    if (castleCount > 0)
                        isArea = true;
                    targets.Dispose();
                    targets = null;
                }
            }
            else
            {
                SubUnit skillTarget = enemy;
                if (skillTarget == null || skillTarget.IsDie)
                    return false;
                // Castle targets skip the distance check; other targets must be strictly closer
                // than the value.
                if (!isCastle && Fix64.Abs(skillTarget.Position.x - unitX) >= value)
                    return false;
                isArea = true;
            }
            return isArea;
        }

        /// <summary>
        /// 自动释放技能触发判断
        /// </summary>
        public bool CheckAutoTrigger(bool isAuto)
        {
            bool result = true;

            if (!isAuto && !IsNecessaryTrigger)
                return true;

            if (Config.SkillTriggerType != null)
            {
                    
                if (!UnitAvailable)
                    return false;
                result = false;
                switch (Config.SkillTriggerType)
                {
                    case "LowHp":
                        if(Unit.LifeComponent != null)
                        {
                            // TriggerValue is a percentage: 30 means the unit's HP fraction must
                            // be below 0.3.
                            result = Unit.HpPercent < Config.TriggerValue / 100f;
                        }
                            
                        break;
                    case "HighHp":
                        if(Unit.LifeComponent != null)
                        {
                            result = Unit.HpPercent >= Config.TriggerValue / 100f;
                        }
                            
                        break;
                    case "CastleLowHp":
                        var castle = Unit.Castle;
                        if (castle != null && !castle.IsDie)
                        {
                            result = castle.HpPercent < Config.TriggerValue / 100f;
                        }

                        break;
                    case "CastleHighHp":
                        var castle2 = Unit.Castle;
                        if (castle2 != null && !castle2.IsDie)
                        {
                            result = castle2.HpPercent >= Config.TriggerValue / 100f;
                        }

                        break;
                    case "LandEnemyDist":
                        var landEnemy = BattleField.BattleInfo.GetNearLandUnit(Unit.UnitData.IsEnemyNow);
                        if (landEnemy != null && !landEnemy.IsDie)
                        {
                            
                            Fix64 x = Unit.Position.x;
                            // A positive TriggerValue sets the reach; otherwise the unit's attack
                            // area is used.
                            Fix64 area = Config.TriggerValue > 0 ? Config.TriggerValue : Unit.UnitData.AtkArea;

                            result = Fix64.Abs(x - landEnemy.Position.x) <= area;
                        }
                        break;
                    case "UnitDie":
                    case "HeroDie":
                    case "Dead":
                        result = Unit.IsDie;
                        break;
                    case "IronWall":
                        long iid = BattleField.FightComponent.GetEnemyUnitId(Unit.Id, false);
                        SubUnit enemy = BattleField.GetUnit(iid);
                        Fix64 colArea = Config.TriggerValue > 0 ? Config.TriggerValue : Unit.UnitData.AtkArea;
                        // Fires only when the current enemy stands in the forward column and the
                        // unit has a positive BlockBuff value.
                        if (enemy != null && !enemy.IsDie && SkillHelper.Instance.CheckInUnitArea(SkillScope.ForwardCol, colArea, Unit.Position, enemy, Forward))
                        {
                            result = Unit.UnitData.GetBuffValue(AttributeType.BlockBuff) > 0;
                        }
                        break;
                    case "ExistSummoner":
                        // A TriggerValue equal to the Player camp's number searches this skill's
                        // own camp; any other value searches the enemy camp. It passes when any
                        // guard there belongs to the summoner job.
                        LongArray units = BattleField.BattleUnit.GetInvalidUnitsByCamp(Config.TriggerValue == (Fix64)(int)BattleCamp.Player ? this.BattleCamp : EnemyCamp);
                        for (int i = 0; i < units.Length; i++)
                        {
                            var unit = BattleField.GetUnit(units[i]);
                            if(unit != null && unit.UnitType == UnitType.Guard && unit.RefData.UnitJob == UnitJob.Summoner)
                            {
                                result = true;
                                break;
                            }
                        }
                        break;
                    case "Forward":
                        // Reach is TriggerValue when positive, otherwise Area. The castle-site
                        // check breaks out of the switch on success; otherwise castle units test
                        // only the nearest unit and other units scan each enemy site list.
                        Fix64 forwardArea = Config.TriggerValue <= 0 ? Area : Config.TriggerValue;
                        if(Config.SkillSite == SkillSite.Castle)
                        {
                            bool enemy1 = Config.IsEnemy == !Unit.IsEnemyNow;
                            var castle1 = BattleField.GetCastle(enemy1);
                            if(castle1 != null)
                            {
                                bool check = castle1.CheckForward(Position, forwardArea, Forward);
                                if(check)
                                {
                                    result = true;
                                    break;
                                }
                            }
                        }
                        //城防自检查
                        if(Unit.IsCastleUnit)
                        {
                            var near = BattleField.BattleInfo.GetNearUnit(Unit.IsEnemy);
                            bool check = near!=null && near.CheckForward(Position, forwardArea, Forward);
                            result = check;
                        }
                        else
                        {
                            var campUnits = BattleField.BattleUnit.GetUnitsByCamp(EnemyCamp);
                            for (int i = 0; i < BattleUnitComponent.UnitSites.Length; i++)
                            {
                                var list = campUnits[BattleUnitComponent.UnitSites[i]];
                                for (int j = 0; j < list.Length; j++)
                                {
                                    var un = BattleField.GetUnit(list[j]);
                                    bool check = un != null && un.CheckForward(Position, forwardArea, Forward);
                                    if (check)
                                    {
                                        result = true;
                                        break;
                                    }
                                }
                                if (result)
                                    break;
                            }
                        }
                        break;
                    case "ExistLeader":
                        // Passes when any battle leader of the unit's team is alive; the leader
                        // array is disposed afterwards.
                        var leaders = Unit.UnitData.TeamData.GetBattleLeaders(false);
                        if(leaders!=null)
                        {
                            for(int i = 0; i < leaders.Length; i++)
                            {
                                var unit = BattleField.GetUnit(leaders[i]);
                                if(unit!=null && !unit.IsDie)
                                {
                                    result = true;
                                    break;
                                }
                            }
                            leaders.Dispose();
                        }
                        break;
                    default:
                        result = true;
                        break;
                }
            }
                
            return result;
        }

        /// <summary>
        /// Target and landing point for auto-released enemy skills. The fight target, or else the
        /// nearest unit, must be selectable and within TriggerArea or AtkArea + 3, widened for
        /// castle-versus-castle. Only castle units on fields with IgnoreDistance skip the distance
        /// check.
        /// </summary>
        bool CheckSkill(out Fix3 shootPos)
        {
            shootPos = Fix3.zero;
            SubUnit enemy = BattleField.FightComponent.GetEnemyUnit(Unit.Id);
            if (enemy == null || enemy.CantSelected)
                enemy = BattleField.BattleInfo.GetNearUnit(Unit.UnitData.IsEnemyNow);
            
            if (enemy == null || enemy.CantSelected)
                return false;

            Fix64 unitX = Unit.Position.x;
            Fix64 dist = Config.TriggerArea > 0 ? Config.TriggerArea : Unit.UnitData.AtkArea + 3;
            if (Unit.IsCastleUnit && enemy.IsCastleUnit)
                dist += GlobalConstant.CastleAtkArea;
            if(!Unit.BattleField.IgnoreDistance || !Unit.UnitData.IsCastleUnit)
            {
                if (Fix64.Abs(enemy.Position.x - unitX) >= dist)
                    return false;
            }
            
            Fix64 unitSkillX = enemy.Position.x;

            // A running target is led by its speed times the animation time along its facing.
            // Speed 2, time 0.5 and Forward -1 move the shot 1 unit toward negative x.
            if (enemy.UnitState == UnitState.Run)
            {
                RefreshSkillAnim();
                Fix64 animTime = SkillAnimTime;
                if (animTime > 0)
                    unitSkillX += enemy.MoveComponent.MoveSpeed * animTime * enemy.Forward;
            }
            Fix64 unitSkillY = GlobalConstant.LandSkillY + MapComponent.Instance.GetBattleHeight((int)BattleType) + MapComponent.Instance.GetSkillYOffset(BattleType);
            shootPos = Fix3.New(unitSkillX, unitSkillY, MapComponent.Instance.GetWorldZ(unitSkillY, (int)BattleType));
            return true;
        }
        /// <summary>
        /// With isInvoke false it only reports whether a release would happen. Auto releases of
        /// enemy skills, except from amplifiers and castles, need the private check; handle skills
        /// then fire at the predicted point unless a release mode is configured. Manual handle
        /// skills return false.
        /// </summary>
        public bool TryReleaseSkill(bool isAuto, Action afterRelease, bool isInvoke)
        {
            if (BattleField is HeroDrillBattleField heroDrill && !heroDrill.CanReleasePresentationSkill(this))
                return false;

            bool isHandle = Config.IsHandle;
            bool isAutoHandle = Config.IsEnemy;
            
            if(Unit.UnitData.IsAmplifier || Unit.IsCastle)
                isAutoHandle = false;
            
            if (isAuto & isAutoHandle) //若为自动释放的技能 
            {
                Fix3 shootPos = Fix3.zero;
                
                if (!CheckSkill(out shootPos)) //能否释放技能
                    return false;

                if (!isInvoke)
                    return true;

                if (!isHandle)
                {
                    // Non-handle skills fire from GetPosition with inSelf set. Handle skills fire
                    // at the aim point with inSelf false.
                    ReleaseSkill(GetPosition(), true, true);
                }
                else
                {
                    if ((int) Config.SkillReleasePos > 0)
                        shootPos = GetPosition();
                    
                    ReleaseSkill(shootPos, false,true);
                }

                if (afterRelease != null)
                    afterRelease();
            }
            else if (!isHandle || isAuto)
            {
                if (!isInvoke)
                    return true;
                ReleaseSkill(GetPosition(), true, true);
                if (afterRelease != null)
                    afterRelease();
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Auto release entry. When the attempt fails, the skill still releases at GetPosition with
        /// inSelf true.
        /// </summary>
        public void ReleaseSkill()
        {
            if(BattleField.UnAvailableSkill(ReleaseID))
                return;
            bool result = TryReleaseSkill(true, null, true);
            if (!result)
                ReleaseSkill(GetPosition(), true);
        }

        /// <summary>
        /// Main skills pass through extra gates before the deployer runs: Chaos cancels the cast,
        /// listeners of BeforeReleaseSkill can interrupt it, hero cooldown bookkeeping is updated,
        /// and BeforeMainSkill buffs may leave the unit unable to cast.
        /// </summary>
        public void ReleaseSkill(Fix3 releasePos, bool inSelf = false, bool isNormal = true, long mainID = 0)
        {
            if (BattleField is HeroDrillBattleField heroDrill && !heroDrill.CanReleasePresentationSkill(this))
                return;

            if(IsMainSkill)
            {
                if (Unit?.BuffComponent != null)
                {
                    //净化
                    var chaos = Unit.BuffComponent.GetBuff(BuffType.Chaos);
                    // A Chaos buff consumes the cast and refreshes the attack timer; a positive
                    // value sets progress to that percent of CoolTime, so 40 with CoolTime 10
                    // gives 4.
                    if (chaos != null)
                    {
                        Unit.AtkComponent?.RefreshPassTime();
                        if(chaos.Value > Fix64.zero)
                        {
                            var newPass = chaos.Value / 100 * CoolTime;
                            ResetTime(newPass, false);
                        }
                        return;
                    }
                }
                var data = GetReleaseData();
                // The flag is cleared before publishing so only a listener of this event can set
                // it and cancel the release.
                data.SetBoolean("BeforeInterrupt", false);
                BattleField.MsgManager.Publish("BeforeReleaseSkill", this);
                if (data.QueryBoolean("BeforeInterrupt"))
                    return;
                if(Unit.RefData.IsHero)
                {
                    // A positive HeroCD in battle info stores the time, in milliseconds, when the
                    // shared hero cooldown ends.
                    long cd = BattleField.BattleInfo.Other.QueryLong("HeroCD");
                    if(cd > 0)
                        BattleField.BattleInfo.Other.SetLong("HeroCDTime",BattleField.FrameTimer.FixedMSTime + cd);
                }
                BuffHelper.Instance.ReleaseBuff(BattleField, Unit.Id, Unit.Id, MethodTriggerType.BeforeMainSkill);
                if(Unit?.BuffComponent == null || Unit.BuffComponent.UnableSkill)
                    return;
            }
            Deployer.ReleaseSkill(releasePos, inSelf, isNormal, mainID);
        }

        /// <summary>
        /// Fires the first related skill linked to the main release. A nonzero RelativeProp cancels
        /// it when a FightRandom.Next(100f, 10000) draw is at or above that value. MainIID from the
        /// release record is passed on so the child release refers to the main one.
        /// </summary>
        public void ReleaseRelativSkill(long releaseID, Fix3 releasePos, bool inSelf = false)
        {
            if (RelativeSkill == null || BattleField.UnAvailableSkill(releaseID))
                return;

            Fix64 prob = Other.QueryFix64("RelativeProp");
            if (prob != Fix64.zero)
            {
                var random = BattleField.BattleInfo.FightRandom;
                if (random != null && Fix64.New(random.Next(100f, 10000)) >= prob)
                    return;
            }

            var data = BattleField.SkillRelease.Get(releaseID);
            long mainID = data.QueryLong("MainIID");
            RelativeSkill.ReleaseSkill(releasePos, inSelf, true, mainID);
        }

        /// <summary>
        /// Same as ReleaseRelativSkill for the second related skill and the RelativeProp2 key.
        /// </summary>
        public void ReleaseRelativSkill2(long releaseID, Fix3 releasePos, bool inSelf = false)
        {
            if (RelativeSkill2 == null || BattleField.UnAvailableSkill(releaseID))
                return;

            Fix64 prob = Other.QueryFix64("RelativeProp2");
            if (prob != Fix64.zero)
            {
                var random = BattleField.BattleInfo.FightRandom;
                if (random != null && Fix64.New(random.Next(100f, 10000)) >= prob)
                    return;
            }

            var data = BattleField.SkillRelease.Get(releaseID);
            long mainID = data.QueryLong("MainIID");
            RelativeSkill2.ReleaseSkill(releasePos, inSelf, true, mainID);
        }

        public void AfterRelease(long releaseID)
        {
            AfterRelease(true, releaseID);
        }
        /// <summary>
        /// Ends a release. If the skill was not flagged as releasing, it releases the record and,
        /// for non-main skills, resets progress and counts a normal use. Otherwise it resets
        /// progress, runs main-skill effects and events, clears the in-skill state, applies
        /// InitPassTime and may refresh the cooldown at random.
        /// </summary>
        public void AfterRelease(bool isRelease, long releaseID)
        {
            if (IsDisposed || !IsRelease)
            {
                if (BattleField.UnAvailableSkill(releaseID))
                {
                    Log.Warning($"日志：技能[{SkillID}] 在释放前不可用了!");
                }
                else
                {
                    //释放资源
                    BattleField.SkillRelease.RefRelease(releaseID);
                }
                if (!IsMainSkill)
                {
                    if(BaseSkillCD > 0)
                        m_PassTime = Fix64.zero;
                    NormalCount++;
                }
                return;
            }
            
            if (IsNormal || !IsMainSkill)
            {
                m_PassTime = Fix64.zero;
                NormalCount++;
            } 
            
                
            if (IsMainSkill)
            {
                SkillHelper.Instance.GetEffectValue(BattleField, releaseID);
                Unit.BuffComponent?.ReleaseBuff(MethodTriggerType.AfterSkillRelease);
                SkillComponent?.OnTriggerSkill(RefTriggerType.AfterMainSkill, Unit);
            }
                
            if (UnitAvailable && IsMainSkill)
            {
                BattleField.MsgManager.Publish("AfterReleaseSkill", releaseID);
            }
                
            if (BattleField.UnAvailableSkill(releaseID))
            {
                Log.Warning($"日志：技能[{Config.Id}] 在释放前不可用了!");
            }
            else
            {
                var skillData = BattleField.SkillRelease.Get(releaseID);
                var mainId = skillData.QueryLong("MainIID");
                if (!BattleField.UnAvailableSkill(mainId))
                {
                    // The InSkill flag is read from the main release's record. When set, the
                    // component leaves its in-skill state, attack timers are cleared for real
                    // releases, and the flag is cleared on this release's record.
                    bool inSkill = BattleField.SkillRelease.Get(mainId)?.QueryBoolean("InSkill") ?? false;
                    if (inSkill)
                    {
                        SkillComponent?.SetInSkill(false);
                        if (isRelease)
                            ClearAtkTime(releaseID);
                        skillData.SetBoolean("InSkill", false);
                    }
                }
                
                //释放资源
                BattleField.SkillRelease.RefRelease(releaseID);
            }

            if (IsDisposed)
                return;
            var data = GetReleaseData();
            // Progress becomes InitPassTime, zero by default, and the value is consumed so the
            // next release starts from zero unless set again. isDec false lets this bypass LockCD.
            ResetTime(data.QueryFix64("InitPassTime", Fix64.zero), false);
            data.SetFix64("InitPassTime", Fix64.zero);
            // One-shot skills return here with IsRelease unchanged, so RefreshTime, which skips
            // releasing skills, no longer advances them.
            if (IsOnce)
                return;
            if (IsDisposed)
                return;

            if (IsNormal && Config.SkillReleaseType == SkillReleaseType.Active && UnitAvailable && Unit.UnitData.SkillRefreshCD>0)
            {
                // Normal active releases may refill the cooldown at once: a FightRandom.Next(1f,
                // 10000) draw below the unit's SkillRefreshCD sets progress to the full CoolTime.
                if(BattleField.BattleInfo.FightRandom.Next(1f,10000) < Unit.UnitData.SkillRefreshCD.flt_value)
                    m_PassTime = CoolTime;
            }            
                
            IsRelease = false;
        }

        /// <summary>
        /// Resets the unit's attack timer and wait flag, unless the release has become unavailable.
        /// </summary>
        public void ClearAtkTime(long releaseID)
        {
            if (BattleField.UnAvailableSkill(releaseID))
                return;

            var comp = Unit.AtkComponent;
            if (comp != null)
            {
                comp.PassTime = Fix64.zero;
                comp.WaitAttack = false;
            }
        }

        /// <summary>
        /// 检查召唤类型
        /// </summary>
        public bool CheckSummon(bool isMain = true)
        {
            if (Config.SkillType != SkillType.Summon)
                return true;
            int num = SummonNum;
            if (SummonUpper > 0 && SummonUnit != null)
                num = Mathf.Min(SummonNum, SummonUpper - SummonUnit.Length);

            if(num <= 0)
                return false;

            if (isMain)
            {
                var skillIds = Other.QueryIntArray("CheckSummonSkill", false);
                if (skillIds != null && skillIds.Length > 0)
                {
                    for (int i = 0; i < skillIds.Length; i++)
                    {
                        var sd = SkillComponent?.GetSkillData(skillIds[i]);
                        if(sd != null && !sd.CheckSummon(false))
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Drops zero ids, missing units and dead summons, except dead ones still listed in
        /// InSummonUnit.
        /// </summary>
        public void RefreshSummon()
        {
            if (SummonUnit != null)
                SummonUnit.Filter(id =>
                {
                    if (id == 0)
                        return false;
                    var unit = BattleField.GetUnit(id);
                    return unit != null && (!unit.IsDie || (InSummonUnit != null && InSummonUnit.Contains(id)));
                });
        }

        public void SetNormalCount(int count)
        {
            NormalCount = count;
        }
        /// <summary>
        /// Starts the count at one for the owner, so disposal happens only after every
        /// RetainCounter has a matching ReleaseCounter and the owner's own count is released.
        /// </summary>
        void InitRefCounter()
        {
            m_RefCounter = Pool<RefCounter>.Take();
            m_RefCounter.Retain(1);
            m_RefCounter.SetZeroAction(Dispose);
        }

        /// <summary>
        /// Holders call this before keeping a reference and pair it with ReleaseCounter. After
        /// OnDisposed nulls the counter, both calls do nothing.
        /// </summary>
        public void RetainCounter()
        {
            if (m_RefCounter == null)
                return;
            m_RefCounter.Retain(1);
        }
        
        public void ReleaseCounter()
        {
            if (m_RefCounter == null)
                return;
            m_RefCounter.Release(1);
        }

        /// <summary>
        /// Creates the component on the unit's battle field under the given parent and runs Awake.
        /// The caller must still call RefreshData before using it.
        /// </summary>
        public static SkillData Create(SubUnit subUnit, Component parent = null)
        {
            var child = Create<SkillData>(subUnit.BattleField, parent);
            child.Awake(subUnit);
            return child;
        }
    }
}
