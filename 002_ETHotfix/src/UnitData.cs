/*
 * Holds the data of one battle unit and derives its combat numbers. Awake binds the unit to a team
 * and battle, subscribes to team attribute-group changes and creates Cfg, Ability, Groups and
 * Power. Refresh then rebuilds everything in order: Reset replaces BattleData, display and shield
 * data, Cfg takes new data, DoRefresh builds UnitAttr and seeds base values, and RefreshData
 * layers config, growth, equipment, emblem, throne, dress, awaken and link attributes plus skills
 * before applying team groups. Every write to an attribute group reaches UnitAttr through
 * OnGroupChange, and the many read-only properties and damage helpers read the totals back from
 * UnitAttr, Ability and BattleData. Type flags such as IsHero or IsCastle are computed once, on
 * first read, by FixedJudgmentValue.
 */
using ETModel;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// A battle component that subclasses extend through the virtual hooks (equipment, emblem,
    /// throne, dress, drone and others) and the virtual GetBuffValue. Instances are meant to be
    /// built through the static Create factory, which calls one of the Awake overloads.
    /// </summary>
    [HideInHierarchy]
    public class UnitData : BattleComponent
    {
        #region 战斗属性
        /// <summary>
        /// 技能CD为0
        /// </summary>
        public bool SkillCDZero => Ability.CheckAbility(AbilityTag.SkillCDZero);
        /// <summary>
        /// 护盾吸血
        /// </summary>
        public Fix64 ShieldSteal => Ability.GetAbilityValue(AbilityTag.ShieldSteal);
        /// <summary>
        /// 普通伤害减伤
        /// </summary>
        public Fix64 NormalDamageDec => Ability.GetAbilityValue(AbilityTag.NormalDamageDec);
        /// <summary>
        /// 攻击技能释放刷新CD
        /// </summary>
        public Fix64 AtkRefreshCD => Ability.GetAbilityValue(AbilityTag.AtkRefreshCD);
        /// <summary>
        /// 技能技能释放刷新CD
        /// </summary>
        public Fix64 SkillRefreshCD => Ability.GetAbilityValue(AbilityTag.SkillRefreshCD);
        /// <summary>
        /// 击杀小怪增益
        /// </summary>
        public Fix64 KillLowMonster => Ability.GetAbilityValue(AbilityTag.KillLowMonster);
        //锁定当前目标不再更换
        public bool LockCurTarget => Ability.CheckAbility(AbilityTag.LockCurTarget);
        //与主英灵相同目标
        public bool SameMasterTarget => Ability.CheckAbility(AbilityTag.SameMasterTarget);
        //复仇英灵编号
        public int MutinyNum => Ability.GetAbilityValue(AbilityTag.SummonMutinyNum).int_value;
        /// <summary>
        /// 增益数量
        /// </summary>
        public int GoodCount => Ability.GetAbilityValue(AbilityTag.GoodCount).int_value;
        /// <summary>
        /// 减益数量
        /// </summary>
        public int BadCount => Ability.GetAbilityValue(AbilityTag.BadCount).int_value;
        /// <summary>
        /// 增益数量
        /// </summary>
        public int AttrUpCount => Ability.GetAbilityValue(AbilityTag.AttrUpCount).int_value;
        /// <summary>
        /// 减益数量
        /// </summary>
        public int AttrDownCount => Ability.GetAbilityValue(AbilityTag.AttrDownCount).int_value;
        /// <summary>
        /// 异常数量
        /// </summary>
        public int InAbnormalCount => Ability.GetAbilityValue(AbilityTag.InAbnormalCount).int_value;
        /// <summary>
        /// 雷电受到伤害回复生命值
        /// </summary>
        public int ElectricReturnValue => Ability.GetAbilityValue(AbilityTag.ElectricReturn).int_value;

        /// <summary>
        /// Scales a damage-related value by the owning team's UnitWeakPercent. For example, with a
        /// factor of 0.8, a Crit of 0.5 becomes 0.4. TeamData must be set, because the factor is
        /// read from it without a null check.
        /// </summary>
        private Fix64 ApplyDamageWeaken(Fix64 value)
        {
            Fix64 weaken = TeamData.UnitWeakPercent;
            // A factor of exactly one returns the input untouched and skips the Fix64
            // multiplication.
            if (weaken == Fix64.one) return value;

            // Any factor other than one, including zero or values above one, is applied as a plain
            // multiplier.
            return value * weaken;
        }

        /// <summary>
        /// BaseAttack reads the initial value of the base attribute for the unit's attack type.
        /// Attack reads the final value after all groups have been applied. Other attack types give
        /// zero for both unless the unit is a battle castle.
        /// </summary>
        public int BaseAttack => GetBaseAttack(AtkType);
        public int Attack => GetAttack(AtkType);
        /// <summary>
        /// Raw integer totals from UnitAttr. They are not scaled by the team factor, unlike
        /// HitValue, DodgeValue, Crit and the other properties wrapped in ApplyDamageWeaken.
        /// </summary>
        public int Atn => UnitAttr.GetInt("Atn");
        public int Int => UnitAttr.GetInt("Int");
        public int Def => UnitAttr.GetInt("Def");
        public int Res => UnitAttr.GetInt("Res");
        /// <summary>
        /// HitValue and DodgeValue pass through the team factor, while Hit and Dodge on the
        /// following lines are returned unscaled.
        /// </summary>
        public Fix64 HitValue => ApplyDamageWeaken(UnitAttr.Get("HitValue"));
        public Fix64 DodgeValue => ApplyDamageWeaken(UnitAttr.Get("DodgeValue"));
        public Fix64 Hit => UnitAttr.Get("Hit");
        public Fix64 Dodge => UnitAttr.Get("Dodge");
        public Fix64 Block => UnitAttr.Get("Block");
        public Fix64 BreakBlock => UnitAttr.Get("BreakBlock");
        public Fix64 DefThrough => UnitAttr.Get("DefThrough");
        public Fix64 ResThrough => UnitAttr.Get("ResThrough");
        public Fix64 DefendThrough => UnitAttr.Get("DefendThrough");
        /// <summary>
        /// Crit and CritResist are both scaled by the team factor, so a weakened team loses crit
        /// chance and crit resistance in the same proportion.
        /// </summary>
        public Fix64 Crit => ApplyDamageWeaken(UnitAttr.Get("Crit"));
        public Fix64 CritResist => ApplyDamageWeaken(UnitAttr.Get("CritResist"));
        /// <summary>
        /// Skill cooldown modifiers. GetSkillCD clamps SkillCD to the 0 to 0.45 range before using
        /// it, and GetDouble applies the same clamp.
        /// </summary>
        public Fix64 SkillCD => UnitAttr.Get("SkillCD");
        public Fix64 SkillFixCD => UnitAttr.Get("SkillFixCD");
        public Fix64 SkillCDDec => UnitAttr.Get("SkillCDDec");
        public Fix64 SkillCDAdd => UnitAttr.Get("SkillCDAdd");
        public Fix64 AtnReduce => UnitAttr.Get("AtnReduce");
        public Fix64 IntReduce => UnitAttr.Get("IntReduce");
        public Fix64 AtkCloseReduce => UnitAttr.Get("AtkCloseReduce");
        public Fix64 AtkRangeReduce => UnitAttr.Get("AtkRangeReduce");
        /// <summary>
        /// Splash radius and splash damage, both on hit and in general. Their base values are
        /// seeded from config in RefreshAttributes.
        /// </summary>
        public Fix64 HitSputArea => UnitAttr.Get("HitSputArea");
        public Fix64 HitSputDamage => UnitAttr.Get("HitSputDamage");
        public Fix64 SputArea => UnitAttr.Get("SputArea");
        public Fix64 SputDamage => UnitAttr.Get("SputDamage");
        /// <summary>
        /// Healing and shield modifiers stored as offsets from zero become multipliers here by
        /// adding one. For example, a Cure attribute of 0.2 gives a CurePercent of 1.2, and an
        /// attribute of 0 gives 1.
        /// </summary>
        public Fix64 CurePercent => UnitAttr.Get("Cure") + Fix64.one;
        public Fix64 CureDec => UnitAttr.Get("CureDec") + Fix64.one;
        public Fix64 CureTarget => UnitAttr.Get("CureTarget");
        public Fix64 CureTargetDec => UnitAttr.Get("CureTargetDec");
        /// <summary>
        /// ShieldPercent is returned as stored, without the added one that ShieldDec receives.
        /// </summary>
        public Fix64 ShieldPercent => UnitAttr.Get("ShieldPercent");
        public Fix64 ShieldDec => UnitAttr.Get("ShieldDec") + Fix64.one;
        public Fix64 ShieldDamageReduce => UnitAttr.Get("ShieldDamageReduce");
        /// <summary>
        /// 攻击给目标添加护盾的效果
        /// </summary>
        public Fix64 AtkShieldDamage => UnitAttr.Get("AtkShieldDamage");

        /// <summary>
        /// Incoming-damage modifiers read straight from UnitAttr. GetDamageByTarget reads the
        /// target's status-specific Hurt keys by their own names rather than through these
        /// properties.
        /// </summary>
        public Fix64 Hurt => UnitAttr.Get("Hurt");
        public Fix64 AtnHurt => UnitAttr.Get("AtnHurt");
        public Fix64 IntHurt => UnitAttr.Get("IntHurt");
        public Fix64 AtkHurt => UnitAttr.Get("AtkHurt");
        public Fix64 DazeHurt => UnitAttr.Get("IntHurt");
        public Fix64 BurnHurt => UnitAttr.Get("IntHurt");
        public Fix64 FrozenHurt => UnitAttr.Get("IntHurt");
        public Fix64 SlowHurt => UnitAttr.Get("IntHurt");
        public Fix64 BleedHurt => UnitAttr.Get("IntHurt");
        /// <summary>
        /// DamagePercent reads the "Damage" key, the same key that SetConfigAttrEx writes for enemy
        /// growth, and scales it by the team factor.
        /// </summary>
        public Fix64 DamagePercent => ApplyDamageWeaken(UnitAttr.Get("Damage"));
        public Fix64 DamageAppend => UnitAttr.Get("DamageAppend");
        public Fix64 DamageReduce => ApplyDamageWeaken(UnitAttr.Get("DamageReduce"));
        public Fix64 DamageDec => UnitAttr.Get("DamageDec");
        public Fix64 FinalSkillHurt => UnitAttr.Get("FinalSkillHurt");
        public Fix64 MaxHurtHpPercent => UnitAttr.Get("MaxHurtHpPercent");
        public Fix64 ShieldMaxHurtFromAtkPercent => UnitAttr.Get("ShieldMaxHurtFromAtkPercent");
        public Fix64 MaxSkillHurtHpPercent => UnitAttr.Get("MaxSkillHurtHpPercent");
        public Fix64 FinalDamage => UnitAttr.Get("FinalDamage");
        public Fix64 SkillDamage => UnitAttr.Get("SkillDamage");
        public Fix64 SkillDamageDec => UnitAttr.Get("SkillDamageDec");
        public Fix64 NormalDamage => UnitAttr.Get("NormalDamage");
        public Fix64 SameTargetDamage => UnitAttr.Get("SameTargetDamage");
        /// <summary>
        /// The player, abnormal and per-job values are all scaled by the team factor. The per-job
        /// ToDamage and FromReduce pairs feed GetDamageByTarget and GetJobDamageDec, where each
        /// side caps the other.
        /// </summary>
        public Fix64 PlayerDamage => ApplyDamageWeaken(UnitAttr.Get("PlayerDamage"));
        public Fix64 PlayerDamageDec => ApplyDamageWeaken(UnitAttr.Get("PlayerDamageDec"));
        public Fix64 ToAbnormalDamage => ApplyDamageWeaken(UnitAttr.Get("ToAbnormalDamage"));
        public Fix64 AbnormalDamageReduce => ApplyDamageWeaken(UnitAttr.Get("AbnormalDamageReduce"));
        public Fix64 SummonerFromReduce => ApplyDamageWeaken(UnitAttr.Get("SummonerFromReduce"));
        public Fix64 SummonerToDamage => ApplyDamageWeaken(UnitAttr.Get("SummonerToDamage"));
        public Fix64 MageFromReduce => ApplyDamageWeaken(UnitAttr.Get("MageFromReduce"));
        public Fix64 MageToDamage => ApplyDamageWeaken(UnitAttr.Get("MageToDamage"));
        public Fix64 ArcherFromReduce => ApplyDamageWeaken(UnitAttr.Get("ArcherFromReduce"));
        public Fix64 ArcherToDamage => ApplyDamageWeaken(UnitAttr.Get("ArcherToDamage"));
        public Fix64 SupplyFromReduce => ApplyDamageWeaken(UnitAttr.Get("SupplyFromReduce"));
        public Fix64 SupplyToDamage => ApplyDamageWeaken(UnitAttr.Get("SupplyToDamage"));
        /// <summary>
        /// Flat integer bonuses, read with GetInt, sit beside their percentage counterparts.
        /// </summary>
        public int PlayerDamageValue => UnitAttr.GetInt("PlayerDamageValue");
        public Fix64 CastlerDamage => UnitAttr.Get("CastleDamage");
        public Fix64 TowerDamage => UnitAttr.Get("TowerDamage");
        public Fix64 BossDamage => UnitAttr.Get("BossDamage");
        /// <summary>
        /// Bonuses against specific target kinds such as castle, tower, boss, monster and ladder
        /// opponents. The damage formula outside this class chooses which of them to apply.
        /// </summary>
        public Fix64 ToMonsterDamage => UnitAttr.Get("ToMonsterDamage");
        public Fix64 MonsterDamageValue => UnitAttr.Get("MonsterDamageValue");
        public Fix64 LadderDamage => UnitAttr.Get("LadderDamage");
        public int LadderDamageValue => UnitAttr.GetInt("LadderDamageValue");
        public Fix64 AbyssTotemsDamage => UnitAttr.Get("AbyssTotemsDamage");
        public Fix64 LordSkillDamage => UnitAttr.Get("LordSkillDamage");
        public Fix64 CritedDamageDec => UnitAttr.Get("CritedDamageDec");
        public Fix64 LadderCritedDamageDec => UnitAttr.Get("LadderCritedDamageDec");
        public Fix64 LordDamageDec => UnitAttr.Get("LordDamageDec");
        public Fix64 BossDamageDec => UnitAttr.Get("BossDamageDec");
        public Fix64 MonsterDamageDec => UnitAttr.Get("MonsterDamageDec");
        /// <summary>
        /// Status-conditioned damage. GetDamageByTarget adds each of these only when the target
        /// currently carries the matching buff or state.
        /// </summary>
        public Fix64 AbnormalDamage => UnitAttr.Get("AbnormalDamage");
        public int AbnormalNumDamage => UnitAttr.GetInt("AbnormalNumDamage");
        public Fix64 DazeDamage => UnitAttr.Get("DazeDamage");
        public Fix64 BurnDamage => UnitAttr.Get("BurnDamage");
        public Fix64 FrozenDamage => UnitAttr.Get("FrozenDamage");
        public Fix64 SlowDamage => UnitAttr.Get("SlowDamage");
        public Fix64 BleedDamage => UnitAttr.Get("BleedDamage");
        public Fix64 ControlDamage => UnitAttr.Get("ControlDamage");
        public Fix64 RestrainDamage => UnitAttr.Get("RestrainDamage");
        public Fix64 BeRestrainDamageDec => UnitAttr.Get("BeRestrainDamageDec");
        public Fix64 ToLandDamageReduce => UnitAttr.Get("ToLandDamageReduce");
        public Fix64 ToAirDamageReduce => UnitAttr.Get("ToAirDamageReduce");
        /// <summary>
        /// Movement and attack pacing values, seeded from RefData in RefreshAttributes.
        /// </summary>
        public Fix64 Speed => UnitAttr.Get("Speed");
        public Fix64 AtkSpeed => UnitAttr.Get("AtkSpeed");
        public Fix64 AtkArea => UnitAttr.Get("AtkArea");
        public int AtkCount => UnitAttr.GetInt("AtkCount");
        public int Catapult => UnitAttr.GetInt("Catapult");
        public Fix64 Control => UnitAttr.Get("Control");
        /// <summary>
        /// LifeTime decides through ExistLiveTime whether a summoned unit expires.
        /// </summary>
        public Fix64 LifeTime => UnitAttr.Get("LifeTime");
        public Fix64 SummonTime => UnitAttr.Get("SummonTime");
        /// <summary>
        /// Summon counts and multipliers are integers, read with GetInt, which truncates them.
        /// </summary>
        public int SummonNum => UnitAttr.GetInt("SummonNum");
        public int SummonMultiple => UnitAttr.GetInt("SummonMultiple");
        public int SummonHumanMultiple => UnitAttr.GetInt("SummonHumanMultiple");
        public Fix64 Resilient => UnitAttr.Get("Resilient");
        public Fix64 AtkDamageReduce => UnitAttr.Get("AtkDamageReduce");
        public Fix64 SkillDamageReduce => UnitAttr.Get("SkillDamageReduce");
        public Fix64 LifeSteal => UnitAttr.Get("LifeSteal");
        public Fix64 SummonStrengthen => UnitAttr.Get("SummonStrengthen");

        public Fix64 GetExtAttrValue(CharacterAttr attr, string key, UnitData target = null)
        {
            return Fix64.zero;
        }
        #endregion


        #region 属性计算
        /// <summary>
        /// Per-instance property values keyed by instance id. The dictionary is taken from the
        /// shared pool only on the first GetOtherValue call, so it stays null for units that never
        /// ask.
        /// </summary>
        private Dictionary<long, PropertyValue> m_OtherValues;
        /// <summary>
        /// Returns the stored PropertyValue for an id, creating it with a zero value on first
        /// request. Later calls for the same id return that same object, so callers can change it
        /// in place.
        /// </summary>
        public PropertyValue GetOtherValue(long iid)
        {
            if (m_OtherValues == null)
                m_OtherValues = Pools.GetDict<long, PropertyValue>();
            PropertyValue value;
            if (m_OtherValues.TryGetValue(iid, out value))
                return value;
            // The new entry is added and then read back through the indexer, so the caller gets
            // the very object that is stored.
            m_OtherValues.Add(iid, PropertyValue.Create((Fix64)0, true));
            return m_OtherValues[iid];
        }
        #endregion


        #region 逻辑数据

        /// <summary>
        /// 数据类型
        /// </summary>
        public virtual int DataType { get { return 0; } }

        /// <summary>
        /// Child count the army will have at the next castle level. RefreshChildNum sets it, and
        /// GetTotalLong uses it to preview next-level totals.
        /// </summary>
        protected int NextNum;
        /// <summary>
        /// A single shared child data object for a main army. GetTotalLong moves it through each
        /// child index by changing its level, so after that call it is left at the last index's
        /// level. Reset and OnDisposed dispose it.
        /// </summary>
        protected CommonUnitData Child;

        /// <summary>
        /// Combat power accumulator. RefreshAttributes clears it and RefreshPower rebuilds it from
        /// the weighted base attributes.
        /// </summary>
        public PowerModifiableValue Power;
        /// <summary>
        /// The battle-side unit that uses this data. GetSkillCD returns zero while it is null.
        /// </summary>
        public SubUnit SubUnit;
        /// <summary>
        /// Backing team reference, assigned in Awake and cleared in OnDisposed. Floor, Column, Slot
        /// and many refresh steps dereference the TeamData property without checks.
        /// </summary>
        protected TeamData m_TeamData;

        /// <summary>
        /// 父单位
        /// </summary>
        public UnitData ParentData;
        /// <summary>
        /// 中断攻击
        /// </summary>
        public bool InterruptAttack;
        /// <summary>
        /// Per-battle scratch values that Reset returns to zero.
        /// </summary>
        public int TempCostHp;
        public long LastAttackIID;

        /// <summary>
        /// 所属队伍
        /// </summary>
        public virtual TeamData TeamData { get { return m_TeamData; } }
        /// <summary>
        /// 队伍单位
        /// </summary>
        public virtual bool IsTeamUnit { get { return true; } }
        /// <summary>
        /// 实例ID
        /// </summary>
        public long Id { get { return InstanceId; } }

        /// <summary>
        /// 单位数据
        /// </summary>
        public UnitDataCfg Cfg;
        /// <summary>
        /// 战斗数据
        /// </summary>
        public BattleData BattleData { get; protected set; }
        /// <summary>
        /// 展示数据
        /// </summary>
        public UnitDisplayData DisplayCfg { get; protected set; }
        /// <summary>
        /// 职业
        /// </summary>
        public UnitJob UnitJob;
        /// <summary>
        /// 属性
        /// </summary>
        public UnitAttr Attr;
        /// <summary>
        /// 站位
        /// </summary>
        public int Site;
        /// <summary>
        /// 英灵种族
        /// </summary>
        public UnitRace Race;
        /// <summary>
        /// 战斗技能
        /// </summary>
        public int UnitAtkType;
        /// <summary>
        /// 主技能
        /// </summary>
        public int MainSkill;
        /// <summary>
        /// 战斗属性
        /// </summary>
        public CharacterAttr UnitAttr { get; private set; }
        /// <summary>
        /// 战斗属性
        /// </summary>
        public CharacterAbility Ability { get; private set; }
        /// <summary>
        /// 英灵攻墙生命盾
        /// </summary>
        public UnitShieldData Shield { get; protected set; }
        /// <summary>
        /// 攻击位置偏移量
        /// </summary>
        public Fix3 ArrowOffset;
        /// <summary>
        /// 属性组
        /// </summary>
        public AttrGroups Groups { get; private set; }
        /// <summary>
        /// 占位数据
        /// </summary>
        public bool IsDomain { get; private set; }
        /// <summary>
        /// 是否战库数据
        /// </summary>
        public virtual bool IsDomainData => false;
        /// <summary>
        /// 楼层
        /// </summary>
        public virtual int Floor
        {
            // Floor reported by the team for this unit. Zero means the team gave no floor, and the
            // code then falls back to 3 for air units and 1 for land units.
            get
            {
                int floor = TeamData.GetFloor(this);
                if (floor == 0)
                {
                    if (IsAir)
                        floor = 3;
                    else
                        floor = 1;
                }
                return floor;
            }
        }
        /// <summary>
        /// 排列
        /// </summary>
        public virtual int Column
        {
            // Any non-positive column reported by the team becomes column 9.
            get
            {
                int column = TeamData.GetColumn(this);
                if (column <= 0)
                    column = 9;
                return column;
            }
        }
        /// <summary>
        /// 位置
        /// </summary>
        public int Slot { get { return TeamData.IsDisposed ? 0 : TeamData.GetSlot(this); } }
        /// <summary>
        /// 上阵
        /// </summary>
        public bool InTeam { get { return Slot > 0; } }
        /// <summary>
        /// 城墙模型
        /// </summary>
        public string CastleModel
        {
            // Castles report their own model. Other units borrow the team's castle model, and
            // without a team a fixed default model name is returned.
            get
            {
                if (IsCastle)
                    return Model;
                if (TeamData != null)
                    return TeamData.CastleModel;
                return "90001";
            }
        }
        /// <summary>
        /// 战力
        /// </summary>
        public long PowerValue
        {
            // Armies with a Child sum their power over the child units through GetTotalLong. Every
            // other unit reports its own accumulated Power.
            get
            {
                if (Child != null)
                    return GetTotalLong(UnitAttribute.Power);
                return Power.Power;
            }
        }
        /// <summary>
        /// 英灵编号
        /// </summary>
        public int UnitId
        {
            // A missing Cfg logs an error and yields zero rather than throwing. RefData then looks
            // up config id zero.
            get
            {
                if (Cfg == null)
                {
                    Log.Error("获取空的单位！");
                    return 0;
                }
                return Cfg.UnitId;
            }
        }
        /// <summary>
        /// 英灵ID
        /// </summary>
        public long UnitIID
        {
            // UnitIID reads and writes Cfg directly, so it requires Initialize to have created
            // Cfg.
            get { return Cfg.IID; }
            set { Cfg.IID = value; }
        }
        /// <summary>
        /// 星级
        /// </summary>
        public int Star { get { return SingleComponent<UnitHelper>.Instance.GetStar(Quality); } }
        /// <summary>
        /// 锁定
        /// </summary>
        public bool Lock { get { return Cfg.Lock; } }
        /// <summary>
        /// 共鸣等级
        /// </summary>
        public int ResonanceLevel
        {
            // Resonance values are stored on Cfg. A positive ResonanceLevel or ResonanceLevelStep
            // overrides the unit's own Level or LevelStep.
            get { return Cfg.ResonanceLevel; }
            set { Cfg.ResonanceLevel = value; }
        }
        /// <summary>
        /// 共鸣阶级
        /// </summary>
        public int ResonanceLevelStep
        {
            get { return Cfg.ResonanceLevelStep; }
            set { Cfg.ResonanceLevelStep = value; }
        }
        /// <summary>
        /// 共鸣上限阶级
        /// </summary>
        public int ResonanceLimitLevel
        {
            get { return Cfg.ResonanceLimitLevel; }
            set { Cfg.ResonanceLimitLevel = value; }
        }
        /// <summary>
        /// 是否有共鸣
        /// </summary>
        public bool IsResonance
        {
            // Resonance counts as present only when its level is above zero.
            get { return Cfg.ResonanceLevel > 0; }
        }
        /// <summary>
        /// 等级
        /// </summary>
        public int Level
        {
            // Returns the larger of the unit's own level and its resonance level. For example,
            // Cfg.Level 40 with ResonanceLevel 60 reads as 60, and with ResonanceLevel 0 it reads
            // as 40.
            get
            {
                if (ResonanceLevel <= Cfg.Level)
                    return Cfg.Level;
                return ResonanceLevel;
            }
            // The setter writes only Cfg.Level, so after setting, the getter can still report the
            // higher resonance level.
            set
            {
                Cfg.Level = value;
            }
        }
        /// <summary>
        /// 等阶
        /// </summary>
        public int LevelStep
        {
            // Any positive resonance step replaces the unit's own step, even a lower one. For
            // example, Cfg.LevelStep 5 with ResonanceLevelStep 3 reads as 3.
            get
            {
                if (ResonanceLevelStep <= 0)
                    return Cfg.LevelStep;
                return ResonanceLevelStep;
            }
            set
            {
                Cfg.LevelStep = value;
            }
        }
        /// <summary>
        /// AI
        /// </summary>
        public int UnitAi
        {
            // A non-positive AI id on Cfg falls back to the AI id from the unit's config table.
            get
            {
                if (Cfg.UnitAi <= 0)
                    return RefData.UnitAI;
                return Cfg.UnitAi;
            }
            set
            {
                Cfg.UnitAi = value;
            }
        }
        /// <summary>
        /// 品质
        /// </summary>
        public int Quality
        {
            // Quality falls back to the config table's quality when the saved quality is zero or
            // negative.
            get
            {
                // 没有品质时配置表上默认品质
                if (Cfg.Quality <= 0)
                    return RefData.Quality;
                return Cfg.Quality;
            }
        }
        /// <summary>
        /// 觉醒
        /// </summary>
        public int Awaken { get { return Cfg.Awaken; } }
        /// <summary>
        /// 灵境链接品质
        /// </summary>
        public int SpiritRealmLinkQuality { get { return Cfg.SpiritRealmLinkQuality; } }
        /// <summary>
        /// 是练习单位
        /// </summary>
        /// <returns></returns>
        public bool IsExerciseUnit()
        {
            // Only Cfg types 4 and 6 count, and a missing Cfg counts as false.
            if (Cfg == null) return false;
            return Cfg != null && (Cfg.Type == 4 || Cfg.Type == 6);
        }

        /// <summary>
        /// 编队数量
        /// </summary>
        public int ConfigNum { get; private set; }
        /// <summary>
        /// 编队兵种 = 编队类型 + 编队兵种
        /// </summary>
        public int ConfigChild { get; private set; }
        /// <summary>
        /// 外形
        /// </summary>
        public int Shape
        {
            // A non-positive team shape falls back to 100.
            get
            {
                int shape = TeamData.Shape;
                if (shape <= 0)
                    return 100;
                return shape;
            }
        }
        /// <summary>
        /// 外形等级
        /// </summary>
        public int ShapeLv
        {
            get
            {
                int shape = TeamData.Shape;
                if (shape <= 0)
                    return 100;
                return shape;
            }
        }
        /// <summary>
        /// 阵营
        /// </summary>
        public UnitForce Force { get { return RefData.GetUnitForce(); } }
        /// <summary>
        /// 英灵配置
        /// </summary>
        public UnitConfig RefData
        {
            // Looks up the config by UnitId through UnitConfigCategory on every read, so changing
            // Cfg.UnitId changes RefData immediately. The cached type flags do not follow such a
            // change.
            get { return UnitConfigCategory.Instance.Get(UnitId); }
        }
        /// <summary>
        /// 英灵成长配置
        /// </summary>
        public UnitGrowConfig GrowConfig
        {
            get
            {
                // The growth config id comes from the unit config, so this follows whichever unit
                // RefData currently resolves.
                return UnitGrowConfigCategory.Instance.Get(RefData.GrowConfig);
            }
        }
        /// <summary>
        /// 英灵成长配置
        /// </summary>
        public UnitGrowFactorConfig GrowFactorConfig
        {
            get
            {
                // Selects the growth factor row by the effective Level and LevelStep, so resonance
                // values take part in the choice.
                return UnitGrowFactorConfigCategory.Instance.GetConfig(Level, LevelStep);
            }
        }
        /// <summary>
        /// 技能实际作用位置
        /// </summary>
        public SkillSite SkillSite
        {
            // Works out which positions this unit's skills can hit.
            get
            {
                // A monster fighting for a camp other than its real one ignores its ability data.
                // An air monster (site 2) hits All, and any other monster hits Land.
                if (BattleCamp != RealCamp &&
                    IsMonster)
                {
                    if (Site == 2) return SkillSite.All;
                    return SkillSite.Land;
                }
                int skillSite = 0;
                try
                {
                    // Reads the SkillSite multi-ability that RefreshConfigAttr seeds from the
                    // config AtkSite value.
                    MultAbility abilitySite = Ability.GetAbility(AbilityTag.SkillSite) as MultAbility;
                    // Scans indices 4 down to 1. A positive value at index 4 returns Castle at
                    // once, and index 3 returns All. Indices 1 and 2 are added together, so when
                    // both are positive the result is SkillSite value 3, and when only one is
                    // positive the result is that index.
                    for (int i = 4; i >= 1; i--)
                    {
                        int value = abilitySite.GetAbilityValue(i).int_value;
                        if (value > 0)
                        {
                            if (i < 3)
                            {
                                skillSite += i;
                                continue;
                            }
                            if (i == 4)
                                return SkillSite.Castle;
                            return SkillSite.All;
                        }
                    }
                    // Reached when neither index 3 nor index 4 was positive. With no positive
                    // entries the sum stays zero.
                    return (SkillSite)skillSite;
                }
                catch (Exception e)
                {
                    // Any exception while reading the ability, including a failed cast, is logged.
                    // The partial sum gathered so far is then returned.
                    Log.Error(e.ToString());
                }
                return (SkillSite)skillSite;
            }
        }

        /// <summary>
        /// Index of the last random attack attribute chosen by AtkAttr, or -1. ArrowPrefab reads it
        /// to pick the matching arrow, so ArrowPrefab depends on AtkAttr having been read first.
        /// </summary>
        private int m_AtkAttrIndex;
        /// <summary>
        /// Explicit arrow override set through the ArrowPrefab setter. Reset clears it to null.
        /// </summary>
        private string m_ArrowPrefab;

        /// <summary>
        /// 技能 飞箭类型
        /// </summary>
        public int AtkAttr
        {
            get
            {
                // Each read with a non-empty RandomAttrs list draws from the battle's shared fight
                // random generator. Reading this property therefore changes the later values that
                // generator produces.
                if (RefData.RandomAttrs.Length != 0)
                {
                    RandomX random = BattleField.BattleInfo.FightRandom;
                    // A positive first entry means the list itself is the pool to draw from.
                    // Otherwise the draw uses the global UnitAttrs collection.
                    if (RefData.RandomAttrs[0] > 0)
                    {
                        m_AtkAttrIndex = random.Next(0, RefData.RandomAttrs.Length);
                        return RefData.RandomAttrs[m_AtkAttrIndex];
                    }
                    m_AtkAttrIndex = random.Next(0, SingleComponent<CollectionUtil>.Instance.UnitAttrs.Count);
                    return SingleComponent<CollectionUtil>.Instance.UnitAttrs[m_AtkAttrIndex];
                }
                // Units without random attributes use their configured Attr and mark the index as
                // -1, which disables the per-index arrow lookup.
                m_AtkAttrIndex = -1;
                return (int)Attr;
            }
        }
        /// <summary>
        /// 技能 倍率
        /// </summary>
        public Fix64 SkillUp
        {
            get
            {
                Fix64 skillUp = Fix64.one;
                return skillUp;
            }
        }
        /// <summary>
        /// 技能 倍率
        /// </summary>
        public Fix64 NextSkillUp
        {
            get
            {
                Fix64 skillUp = Fix64.one;
                return skillUp;
            }
        }
        /// <summary>
        /// 箭头代码
        /// </summary>
        public string ArrowPrefab
        {
            get
            {
                // The arrow is chosen in this order: the arrow paired with the last random
                // attribute pick, then the explicit override, then the config arrow.
                string arrow;
                if (m_AtkAttrIndex >= 0 &&
                    RefData.ArrowPrefabs.Length > m_AtkAttrIndex)
                {
                    arrow = RefData.ArrowPrefabs[m_AtkAttrIndex];
                }
                else if (string.IsNullOrEmpty(m_ArrowPrefab))
                {
                    arrow = RefData.ArrowPrefab;
                }
                else
                    arrow = m_ArrowPrefab;
                // An empty choice returns an empty string without applying a skin. A non-empty one
                // is passed through GetConfigSkinName so skinned models can swap effects.
                if (string.IsNullOrEmpty(arrow))
                    return string.Empty;
                arrow = GetConfigSkinName(arrow);
                return arrow;
            }
            set
            {
                // Setting null or an empty string restores the config default on the next read.
                m_ArrowPrefab = value;
            }
        }
        /// <summary>
        /// 记录朝向
        /// </summary>
        public int Direct { get; set; }
        /// <summary>
        /// 优先目标队伍
        /// </summary>
        public int PriorityTeamNo { get; set; }
        /// <summary>
        /// 召唤类型
        /// </summary>
        public bool IsSummon { get; set; }
        /// <summary>
        /// 召唤主人ID
        /// </summary>
        public long MasterID { get; set; }
        /// <summary>
        /// 召唤物技能技能
        /// </summary>
        public int MasterSkill { get; set; }
        /// <summary>
        /// 复仇ID
        /// </summary>
        public long MutinyID { get; set; }
        /// <summary>
        /// 复仇的伤害
        /// </summary>
        public int MutinyDamage { get; set; }
        /// <summary>
        /// 无敌
        /// </summary>
        public bool Invincible { get; set; }
        /// <summary>
        /// 复仇结束回调
        /// </summary>
        public Action MutinyOverAction { get; set; }
        /// <summary>
        /// 动作实际Key
        /// </summary>
        public string AnimKey { get; protected set; }
        /// <summary>
        /// 动作实际Key
        /// </summary>
        public string HitAnimKey { get; protected set; }

        //存在存活时间
        public bool ExistLiveTime
        {
            get
            {
                // Summons created by the wave-fire and wave-blow types never expire. All other
                // units expire only when LifeTime is positive.
                SkillSubType type = (SkillSubType)BattleData.QueryInt(BattleDataType.SummonType);
                if (type == SkillSubType.SP_WaveFire ||
                    type == SkillSubType.SP_WaveBlow)
                    return false;
                return LifeTime > 0;
            }
        }
        /// <summary>
        /// 编组
        /// </summary>
        public int Num { get { return ConfigNum; } }
        /// <summary>
        /// 种族瞬移
        /// </summary>
        public bool RaceTeleport { get { return Ability.CheckAbility(AbilityTag.RaceTeleport); } }
        /// <summary>
        /// 击退抵抗
        /// </summary>
        public bool ResistHitBack { get { return Ability.GetAbilityValue(AbilityTag.ResistHitBack) > 0; } }
        /// <summary>
        /// 波次
        /// </summary>
        public int AtkWave => UnitAttr.GetInt("AtkWave");
        /// <summary>
        /// 波次时间
        /// </summary>
        public Fix64 AtkWaveTime => RefData.WaveTime;
        /// <summary>
        /// 生命
        /// </summary>
        public int Hp
        {
            // A battle castle takes its current HP from the team total, which is a long converted
            // with Long2Int. Any other unit reads its Hp attribute, capped at int.MaxValue before
            // being truncated to an int.
            get
            {
                if (IsBattleCastle) // 城墙
                {
                    // A castle without a team reports zero HP.
                    if (TeamData == null) return 0;
                    var tuple = TeamData.GetHp();
                    long curHp = tuple.Item2;
                    return MathUtil.Long2Int(curHp);
                }
                else
                {
                    Fix64 hp = UnitAttr.Get("Hp");
                    if (hp > int.MaxValue)
                    {
                        return int.MaxValue;
                    }
                    return hp.int_value;
                }
            }
        }
        /// <summary>
        /// 爆击伤害倍率
        /// </summary>
        public Fix64 CritDamage
        {
            // Builds the crit multiplier as 1 + 1 + the CritDamage attribute + the CritDamage
            // buff, plus the ladder guard bonus for guards in ladder or duel battles. For example,
            // an attribute of 0.5 with no buff gives 2.5. GetAttrValue subtracts the 2 again when
            // syncing.
            get
            {
                Fix64 critDamage = Fix64.one;
                critDamage += 1 + UnitAttr.Get("CritDamage");
                critDamage += GetBuffValue((int)BuffType.CritDamage);
                if (IsGuard && InLadderBattle)
                {
                    critDamage += UnitAttr.Get("LadderGuardCritDamage");
                }
                // The result never goes below 0.1, however negative the attribute and buff values
                // are.
                if (critDamage < Fix64.DECIMAL_DOT_1)
                    critDamage = Fix64.DECIMAL_DOT_1;
                return critDamage;
            }
        }
        /// <summary>
        /// 模型
        /// </summary>
        public string Model
        {
            get { return DisplayCfg.ConfigModel; }
        }
        /// <summary>
        /// 英灵编号
        /// </summary>
        public int ModelId
        {
            get
            {
                // A numeric model name is used as the model id. Any other name falls back to
                // UnitId.
                int modelId;
                if (int.TryParse(Model, out modelId))
                    return modelId;
                return UnitId;
            }
        }
        /// <summary>
        /// 战斗阵营
        /// </summary>
        public BattleCamp BattleCamp { get; set; }
        /// <summary>
        /// 敌方阵营
        /// </summary>
        public BattleCamp EnemyCamp
        {
            // Only Player maps to Enemy. Every other camp value, including Enemy, maps to Player.
            get { return BattleCamp == BattleCamp.Player ? BattleCamp.Enemy : BattleCamp.Player; }

        }
        /// <summary>
        /// 实际阵营
        /// </summary>
        public BattleCamp RealCamp { get; set; }
        /// <summary>
        /// 实际敌方阵营
        /// </summary>
        public BattleCamp RealEnemyCamp
        {
            // Same mapping as EnemyCamp, but based on RealCamp, the camp that does not change
            // during battle.
            get { return RealCamp == BattleCamp.Player ? BattleCamp.Enemy : BattleCamp.Player; }

        }
        /// <summary>
        /// 是敌方单位
        /// </summary>
        public bool IsEnemy
        {
            // IsEnemy checks the real camp and IsEnemyNow checks the current camp. The two differ
            // while a unit fights for the other side, which is the case SkillSite tests for
            // monsters.
            get { return RealCamp == BattleCamp.Enemy; }
        }
        /// <summary>
        /// 是敌方单位
        /// </summary>
        public bool IsEnemyNow
        {
            get { return BattleCamp == BattleCamp.Enemy; }
        }
        /// <summary>
        /// 初始朝向
        /// </summary>
        public bool IsRight { get; set; }
        /// <summary>
        /// 当前朝向
        /// </summary>
        public bool IsRightNow { get; set; }
        #endregion


        #region 战斗值

        public Fix64 GetHitBackValue(Fix64 value)
        {
            // Only positive knockback values gain the HitBackDamage buff, multiplied by 100. For
            // example, 2 with a buff of 0.1 becomes 12, while 0 or a negative value is returned
            // unchanged.
            if (value > 0)
                value += GetBuffValue((int)BuffType.HitBackDamage) * 100;
            return value;
        }


        /// <summary>
        /// Returns the initial value of the base Atn or Int attribute, meaning the value before
        /// group modifiers. Other attack types, and a missing base attribute, return zero.
        /// </summary>
        public int GetBaseAttack(AtkType atkType)
        {
            string attr = string.Empty;
            switch (atkType)
            {
                case AtkType.Atn:
                    attr = "Atn";
                    break;

                case AtkType.Int:
                    attr = "Int";
                    break;
            }
            if (!string.IsNullOrEmpty(attr))
            {
                BaseAttr baseAttr = UnitAttr.GetBaseAttr(attr);
                if (baseAttr == null)
                    return 0;
                return baseAttr.Initial.Value.int_value;
            }
            return 0;
        }
        /// <summary>
        /// Final attack for the requested type. For any other type only a battle castle returns a
        /// value, its Atn, and everything else returns zero.
        /// </summary>
        public int GetAttack(AtkType atkType)
        {
            switch (atkType)
            {
                case AtkType.Atn:
                    return UnitAttr.GetInt("Atn");
                case AtkType.Int:
                    return UnitAttr.GetInt("Int");
                default:
                    {
                        if (IsBattleCastle)
                            return Atn;
                    }
                    break;
            }
            return 0;
        }
        /// <summary>
        /// Atn attacks are met by Def and Int attacks by Res. Other types meet zero defence.
        /// </summary>
        public int GetDefend(AtkType atkType)
        {
            switch (atkType)
            {
                case AtkType.Atn:
                    return UnitAttr.GetInt("Def");
                case AtkType.Int:
                    return UnitAttr.GetInt("Res");
            }
            return 0;
        }
        /// <summary>
        /// Type-specific penetration plus the general DefendThrough. For example, DefThrough 0.1
        /// plus DefendThrough 0.05 gives 0.15 against an Atn attack. Other attack types get only
        /// the general part.
        /// </summary>
        public Fix64 GetDefendThrough(AtkType atkType)
        {
            Fix64 value;
            switch (atkType)
            {
                case AtkType.Atn:
                    value = DefThrough;
                    break;
                case AtkType.Int:
                    value = ResThrough;
                    break;
                default:
                    value = Fix64.zero;
                    break;
            }
            value += DefendThrough;
            return value;
        }
        /// <summary>
        /// The normal-attack penetration keys are read without the general DefendThrough term.
        /// </summary>
        public Fix64 GetNormalDefendThrough(AtkType atkType)
        {
            Fix64 value;
            switch (atkType)
            {
                case AtkType.Atn:
                    value = UnitAttr.Get("NormalDefThrough");
                    break;
                case AtkType.Int:
                    value = UnitAttr.Get("NormalResThrough");
                    break;
                default:
                    value = Fix64.zero;
                    break;
            }
            return value;
        }

        /// <summary>
        /// Looks up ExtDamage under the race's enum key, so each race carries its own bonus.
        /// </summary>
        public Fix64 GetRaceDamage(int race)
        {
            Fix64 value = Fix64.zero;
            value += UnitAttr.Get("ExtDamage", AttrType.GetEnumType((UnitRace)race));
            return value;
        }
        /// <summary>
        /// Site 2 reads the air bonus and site 1 the land bonus. Any other site gets zero.
        /// </summary>
        public Fix64 GetSiteDamage(int site)
        {
            Fix64 value = Fix64.zero;
            if (site == 2)
                value += UnitAttr.Get("ToAirDamage");
            else if (site == 1)
                value += UnitAttr.Get("ToLandDamage");
            return value;
        }
        /// <summary>
        /// Same site mapping as GetSiteDamage but returns the flat integer bonus.
        /// </summary>
        public int GetSiteDamageValue(int site)
        {
            int value = 0;
            if (site == 2)
                value += UnitAttr.GetInt("ToAirDamageValue");
            else if (site == 1)
                value += UnitAttr.GetInt("ToLandDamageValue");
            return value;
        }
        /// <summary>
        /// Any site other than 1 is treated as air here, unlike the damage helpers, which return
        /// zero for unknown sites.
        /// </summary>
        public int GetSiteHitValue(int site)
        {
            if (site == 1)
                return UnitAttr.GetInt("ToLandHitValue");
            return UnitAttr.GetInt("ToAirHitValue");
        }
        public int GetSiteDodgeValue(int site)
        {
            if (site == 1)
                return UnitAttr.GetInt("ToLandDodgeValue");
            return UnitAttr.GetInt("ToAirDodgeValue");
        }
        /// <summary>
        /// The dodge buff for a job sits at offset job - 1 from DodgeBase. For example, job 3 reads
        /// DodgeBase + 2, and job 0 or below reads nothing.
        /// </summary>
        public Fix64 GetDodge(int job)
        {
            Fix64 value = Fix64.zero;
            if (job > 0)
                value += GetBuffValue((int)BuffType.DodgeBase + job - 1);
            return value;
        }
        /// <summary>
        /// Damage reduction this unit gets against an attacker, from two parts. The first is a buff
        /// picked by the attacker's job. The second applies only to heroes and summons: a job-based
        /// FromReduce, capped in some battle types and scaled by HeroSpiritChgPercent.
        /// </summary>
        public Fix64 GetJobDamageDec(UnitData target)
        {
            Fix64 value = Fix64.zero;

            bool isSummoner = target.UnitJob == UnitJob.Summoner || target.IsSummon;
            int jobType = (int)target.UnitJob;
            // Job ordinals above 1 map to DamageDecBase + job - 1. Otherwise only summoners,
            // meaning a Summoner-job unit or a summoned unit, get the DamageDecBase buff itself.
            if (jobType > 1)
                value += GetBuffValue((int)BuffType.DamageDecBase + jobType - 1);
            else if (isSummoner)
                value += GetBuffValue((int)BuffType.DamageDecBase);

            if (IsHero || IsSummon)
            {
                Fix64 dec = Fix64.zero;
                // Guardian, Vanguard and Supply attackers all share the SupplyFromReduce value.
                // Other jobs give zero unless the summoner rule below applies.
                switch (target.UnitJob)
                {
                    case UnitJob.Mage:
                        dec = MageFromReduce;
                        break;
                    case UnitJob.Archer:
                        dec = ArcherFromReduce;
                        break;
                    case UnitJob.Guardian:
                    case UnitJob.Vanguard:
                    case UnitJob.Supply:
                        dec = SupplyFromReduce;
                        break;
                }
                // A summoner attacker always uses SummonerFromReduce, replacing whatever the job
                // switch chose.
                if (isSummoner)
                    dec = SummonerFromReduce;
                if (dec > Fix64.zero)
                {
                    // When this unit is really on the enemy side in one of the listed battle
                    // types, its reduction is capped by the attacker's matching ToDamage for this
                    // unit's job, times EnemyJobFightingLimit. For example, dec 0.3 against a cap
                    // of 0.2 × 1 becomes 0.2.
                    if (IsEnemy && CheckJobFightingBattle())
                    {
                        Fix64 limit = dec;
                        switch (UnitJob)
                        {
                            case UnitJob.Mage:
                                limit = target.MageToDamage;
                                break;
                            case UnitJob.Archer:
                                limit = target.ArcherToDamage;
                                break;
                            case UnitJob.Guardian:
                            case UnitJob.Vanguard:
                            case UnitJob.Supply:
                                limit = target.SupplyToDamage;
                                break;
                            default:
                                limit = target.SummonerToDamage;
                                break;
                        }
                        limit *= CommonConfig.EnemyJobFightingLimit;
                        if (dec > limit)
                            dec = limit;
                    }
                    // Only positive reductions are added, after being scaled by the configured
                    // percentage.
                    value += dec * CommonConfig.HeroSpiritChgPercent;
                }
            }
            return value;
        }
        /// <summary>
        /// 是不是增援目标
        /// </summary>
        public bool IsReinforcements { get { return BattleData.QueryBoolean(BattleDataType.IsReinforcements); } }
        /// <summary>
        /// 不可以复活
        /// </summary>
        public bool CantRelive { get { return BattleData.QueryBoolean(BattleDataType.CantRelive) || BattleData.QueryFix64(BattleDataType.CantReliveCount) > 0; } }

        public Fix64 GetLowHpSelfDamage(int lowHp)
        {
            return BattleData.GetLowHpSelfDamage(lowHp);
        }

        public Fix64 GetHighHpSelfDamage(int highHp)
        {
            return BattleData.GetHighHpSelfDamage(highHp);
        }
        public Fix64 GetLowHpDamage(int lowHp)
        {
            return BattleData.GetLowHpDamage(lowHp);
        }

        public Fix64 GetHighHpDamage(int highHp)
        {
            return BattleData.GetHighHpDamage(highHp);
        }

        public Fix64 GetLowDistDamage(Fix64 dist)
        {
            return BattleData.GetLowDistDamage(dist);
        }

        public Fix64 GetHighDistDamage(Fix64 dist)
        {
            return BattleData.GetHighDistDamage(dist);
        }

        /// <summary>
        /// 获取免疫属性(目标是否免疫加害状态)
        /// </summary>
        public bool GetAttrImmunity(UnitAttr attr)
        {
            // Immunity means that BattleData.Skills contains the immunity skill id that RefData
            // gives for the attribute. No skill table, or UnitAttr.None, means no immunity.
            if (BattleData.Skills == null || attr == ETHotfix.UnitAttr.None)
                return false;
            return BattleData.Skills.ContainsKey(RefData.GetImmunityId(attr));
        }
        /// <summary>
        /// Sums this unit's ability values for a tag over every classification of the target: race,
        /// job, attack type, unit type, close or remote, hero, floor and summon. A missing target,
        /// target data or Ability returns zero.
        /// </summary>
        public Fix64 GetAbilityValue(SubUnit target, AbilityTag tag)
        {
            if (target?.UnitData == null || Ability == null)
                return Fix64.zero;
            Fix64 value = Fix64.zero;
            UnitData targetData = target.UnitData;
            value += Ability.GetAbilityValue(tag, AttrType.GetEnumType(targetData.RefData.UnitRace));
            value += Ability.GetAbilityValue(tag, AttrType.GetEnumType(targetData.RefData.UnitJob));
            value += Ability.GetAbilityValue(tag, AttrType.GetEnumType(targetData.RefData.AtkType));
            value += Ability.GetAbilityValue(tag, AttrType.GetEnumType(targetData.RefData.UnitType));
            value += Ability.GetAbilityValue(tag, AttrType.GetEnumType(targetData.IsClose ? UnitAtkKind.Close : UnitAtkKind.Remote));

            // Heroes also receive the Hero-keyed value on top of the value keyed by their
            // configured UnitType.
            if (targetData.IsHero)
                value += Ability.GetAbilityValue(tag, AttrType.GetEnumType(UnitType.Hero));
            value += Ability.GetAbilityValue(tag, AttrType.GetEnumType((UnitFloor)targetData.Floor));

            if (targetData.IsSummon)
                value += Ability.GetAbilityValue(tag, AttrType.GetEnumType(ExtAttrType.SP_Summon));

            return value;
        }
        /// <summary>
        /// Lists the battle types where enemy job bonuses are capped against each other. A null
        /// BattleField reaches the switch as null and returns false.
        /// </summary>
        private bool CheckJobFightingBattle()
        {
            switch (BattleField?.BattleType)
            {
                case BattleType.Tower:
                case BattleType.TrialTowerSingle:
                case BattleType.TrialTowerAll:
                case BattleType.Challenge:
                case BattleType.ChallengeSingle:
                case BattleType.HolyVault:
                case BattleType.VoidClash:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Extra damage percentage this unit deals to a given target, built from the target's
        /// current states. Each status bonus combines this unit's damage value with the target's
        /// matching Hurt attribute and is added only when the sum is positive and the state is
        /// present.
        /// </summary>
        public Fix64 GetDamageByTarget(SubUnit target)
        {
            Fix64 value = Fix64.zero;
            Fix64 tempValue = DazeDamage + target.UnitData.UnitAttr.Get("DazeHurt");
            if (tempValue > 0 && target.BuffComponent.ExistBuff(BuffType.Dazy))
                value += tempValue;
            tempValue = BurnDamage + target.UnitData.UnitAttr.Get("BurnHurt");
            if (tempValue > 0 && target.BuffComponent.ExistBuff(BuffType.LastFire))
                value += tempValue;
            tempValue = FrozenDamage + target.UnitData.UnitAttr.Get("FrozenHurt");
            if (tempValue > 0 && target.BuffComponent.ExistBuff(BuffType.Frozen))
                value += tempValue;
            tempValue = SlowDamage + target.UnitData.UnitAttr.Get("SlowHurt");
            if (tempValue > 0 && target.BuffComponent.SlowDown)
                value += tempValue;

            // Conditional compose bonuses for the TargetDamage main type come from both the unit's
            // and the team's lists.
            value += GetCustomBuffValue(target, (int)BuffMainType.TargetDamage);

            if (target.BuffComponent.InAbnormal)
                value += AbnormalDamage;
            // ControlDamage is read twice from UnitAttr and added when positive while the target
            // is under control.
            if (UnitAttr.Get("ControlDamage") > 0 && target.BuffComponent.InControl)
                value += UnitAttr.Get("ControlDamage");
            tempValue = BleedDamage;
            if (tempValue > 0 && target.BuffComponent.ExistBuff(BuffType.Bleeding))
                value += tempValue;

            // Scales with the number of abnormal states on the target. For example, a value of 5
            // with 3 states adds 15.
            tempValue = AbnormalNumDamage;
            if (tempValue > 0 && target.BuffComponent.InAbnormal)
                value += tempValue * target.BuffComponent.InAbnormalNum;

            // Targets on floor 3 get an extra bonus.
            if (target.UnitData.Floor == 3)
                value += UnitAttr.Get("Floor3TargetDamage");
            // Mirrors GetJobDamageDec from the attacker's side. The ToDamage value is picked by
            // the target's job, capped by the target's FromReduce for this unit's job in the
            // listed battles, and scaled by HeroSpiritChgPercent.
            if (IsHero || IsSummon)
            {
                Fix64 dec = Fix64.zero;
                switch (target.UnitData.UnitJob)
                {
                    case UnitJob.Mage:
                        dec = MageToDamage;
                        break;
                    case UnitJob.Archer:
                        dec = ArcherToDamage;
                        break;
                    case UnitJob.Guardian:
                    case UnitJob.Vanguard:
                    case UnitJob.Supply:
                        dec = SupplyToDamage;
                        break;
                }
                bool isSummoner = target.UnitData.UnitJob == UnitJob.Summoner || target.IsSummon;
                if (isSummoner)
                    dec = SummonerToDamage;
                if (dec > Fix64.zero)
                {
                    if (IsEnemy && CheckJobFightingBattle())
                    {
                        Fix64 limit = dec;
                        switch (UnitJob)
                        {
                            case UnitJob.Mage:
                                limit = target.UnitData.MageFromReduce;
                                break;
                            case UnitJob.Archer:
                                limit = target.UnitData.ArcherFromReduce;
                                break;
                            case UnitJob.Guardian:
                            case UnitJob.Vanguard:
                            case UnitJob.Supply:
                                limit = target.UnitData.SupplyFromReduce;
                                break;
                            default:
                                limit = target.UnitData.SummonerFromReduce;
                                break;
                        }
                        limit *= CommonConfig.EnemyJobFightingLimit;
                        if (dec > limit)
                            dec = limit;
                    }
                    value += dec * CommonConfig.HeroSpiritChgPercent;
                }
            }
            //计算间接伤害增益
            value += target.UnitData.GetExtAttrValue(target.UnitAttr, "ExtHurt", this);
            return value;
        }

        /// <summary>
        /// Adds the matches from the unit's own compose list and from the team's list. It returns
        /// zero when the target, the target's buff component or this unit's BattleData is missing.
        /// </summary>
        public Fix64 GetCustomBuffValue(SubUnit target, int mainType)
        {
            if (target == null || target.BuffComponent == null || BattleData == null)
                return Fix64.zero;
            Fix64 value = Fix64.zero;
            value += GetCustomBuffValue(BattleData.ComposeBattleAttrs, target, mainType);
            value += GetCustomBuffValue(TeamData?.BattleData?.ComposeBattleAttrs, target, mainType);
            return value;
        }
        /// <summary>
        /// Walks one compose list and adds every entry whose main type matches and whose conditions
        /// hold for the target. A null list yields zero.
        /// </summary>
        public Fix64 GetCustomBuffValue(List<ComposeBattleAttr> fullDict, SubUnit target, int mainType)
        {
            Fix64 value = Fix64.zero;
            if (fullDict == null) return value;
            int count = fullDict.Count;
            for (int i = 0; i < count; i++)
            {
                // The count is taken once and rechecked on each pass, so the loop stops safely if
                // the list shrinks while bonuses are being computed.
                if (fullDict.Count <= i)
                    break;
                ComposeBattleAttr compose = fullDict[i];
                if (compose.Type != mainType)
                    continue;
                // The compose entry first has to match this unit's own classification. When a
                // target match type is set, the target has to match it too, and a target without
                // UnitData is skipped.
                if (!MatchExtType((ExtAttrType)compose.UnitMatchType))
                    continue;
                if (compose.TargetMatchType > 0 && (target.UnitData == null || !target.UnitData.MatchExtType((ExtAttrType)compose.TargetMatchType)))
                    continue;
                int conditionType = compose.ConditionType;
                int subId = compose.ComposeId;
                long longSubId = compose.LongComposeId;
                Fix64 limit = compose.Limit;
                Fix64 composeValue = compose.Value;
                switch (conditionType)
                {
                    // The compose id is read as the BuffType the target must carry.
                    case BuffConditionType.TargetHasBuff:
                        {
                            if (target.BuffComponent.ExistBuff((BuffType)subId))
                                value += composeValue;
                        }
                        break;
                    // Matches when the target carries any buff from the shared list that
                    // BattleValueComponent provides.
                    case BuffConditionType.TargetBuffTypeList:
                        {
                            if (target.BuffComponent.ExistBuff(SingleComponent<BattleValueComponent>.Instance.GanDianList))
                                value += composeValue;
                        }
                        break;
                    // Matches when the target's recorded real-damage skill id equals the compose's
                    // long id. A long id of zero or below never matches.
                    case BuffConditionType.SkillRealDamageId:
                        {
                            if (longSubId > 0 && target.BattleData.QuerySkillId(BattleDataType.RealDamageType) == longSubId)
                                value += composeValue;
                        }
                        break;
                    // Matches when the target's BattleData value under the string key made from
                    // the compose id is positive.
                    case BuffConditionType.TargetHasDecValue:
                        {
                            string key = SingleComponent<BattleValueComponent>.Instance.Int2Str(subId);
                            if (target.BattleData.QueryFix64(key) > Fix64.zero)
                                value += composeValue;
                        }
                        break;
                    // Bonus proportional to a target value, capped by Limit when Limit is
                    // positive. A positive compose id reads the ComposeKey value from the target's
                    // Battle_Buff group for that id, multiplied by 100 unless the attribute config
                    // marks it as a plain value.
                    case BuffConditionType.TargetAttrValue:
                        {
                            Fix64 subValue;
                            if (subId > 0)
                            {
                                AttrConfig attrConfig = AttrConfigCategory.Instance.GetConfig(compose.ComposeKey);
                                bool isValue = attrConfig?.IsValue ?? false;
                                long battleType = AttrType.BuildKey(GroupTemplateId.Battle_Buff, subId);
                                Fix64 percent = isValue ? Fix64.one : Fix64.hundred;
                                // If the target has no groups or no such group, the null result
                                // falls through to zero. For example, group value 0.2 gives 20,
                                // times composeValue 0.01 gives 0.2, and a Limit of 0.15 caps that
                                // at 0.15.
                                subValue = percent * target.BattleData.Groups?.GetGroup(battleType, false)?.GetValue(compose.ComposeKey) ?? Fix64.zero;
                            }
                            else
                            {
                                // A compose id of zero or below reads the BattleData value stored
                                // under the string key made from that id.
                                string key = SingleComponent<BattleValueComponent>.Instance.Int2Str(subId);
                                subValue = target.BattleData.QueryFix64(key);
                            }
                            if (subValue > Fix64.zero)
                            {
                                Fix64 curValue = subValue * composeValue;
                                if (limit > Fix64.zero && curValue > limit)
                                    curValue = limit;
                                value += curValue;
                            }
                        }
                        break;
                    // Counts whole steps of a target attribute. For a percentage attribute a
                    // compose id of 10 means steps of 0.1, so 0.35 makes 3 steps. Three steps
                    // times composeValue 0.02 gives 0.06, and a Limit of 5 becomes 0.05 and caps
                    // the result.
                    case BuffConditionType.TargetAttrKeyValue:
                        {
                            Fix64 subValue = target.UnitAttr.Get(compose.ComposeKey);
                            AttrConfig attrConfig = AttrConfigCategory.Instance.GetConfig(compose.ComposeKey);
                            bool isValue = attrConfig?.IsValue ?? false;
                            if (subId > 0)
                                subValue /= subId / (isValue ? Fix64.one : Fix64.hundred);

                            if (subValue > Fix64.zero)
                            {
                                Fix64 curValue = subValue.int_value * composeValue;
                                // Limit is changed only for this entry, because it is a local copy
                                // taken from the compose.
                                if (!isValue)
                                    limit /= 100;
                                if (limit > Fix64.zero && curValue > limit)
                                    curValue = limit;
                                value += curValue;
                            }
                        }
                        break;
                    // Scales with the number of heroes in battle on the target's team, capped by a
                    // positive Limit. A target with no team counts as zero heroes and adds
                    // nothing.
                    case BuffConditionType.TargetBattleUnitNum:
                        {
                            int num = target.TeamData?.GetBattleHerosCount(false) ?? 0;
                            if (num > 0)
                            {
                                Fix64 curValue = num * composeValue;
                                if (limit > Fix64.zero && curValue > limit)
                                    curValue = limit;
                                value += curValue;
                            }
                        }
                        break;
                    // Flat bonus when the target team has more battle heroes than the compose id.
                    // TargetBattleUnitNumLess below is the mirror check.
                    case BuffConditionType.TargetBattleUnitNumMore:
                        {
                            int num = target.TeamData?.GetBattleHerosCount(false) ?? 0;
                            if (num > subId)
                                value += composeValue;
                        }
                        break;
                    // Draws from the shared fight random generator, so the compose id acts as a
                    // percent chance. For example, 30 succeeds when the draw from 0 to 99 is below
                    // 30.
                    case BuffConditionType.TargetBattleUnitOdd:
                        {
                            if (BattleField.BattleInfo.FightRandom.Next(100) < subId)
                                value += composeValue;
                        }
                        break;
                    case BuffConditionType.TargetBattleUnitNumLess:
                        {
                            int num = target.TeamData?.GetBattleHerosCount(false) ?? 0;
                            if (num < subId)
                                value += composeValue;
                        }
                        break;
                    case BuffConditionType.TargetHpLessPercent:
                        {
                            // The target's HP fraction is turned into a whole percent before the
                            // comparison. For example, 0.456 becomes 45, and that passes when the
                            // compose id is 50.
                            int percent = (target.HpPercent * 100).int_value;
                            if (percent < subId)
                                value += composeValue;
                        }
                        break;
                    default:
                        {
                            // Every other condition type reads the compose id as a buff id and
                            // applies only while that buff is active.
                            BuffData buffData = target.BuffComponent?.GetBuff(subId);
                            bool isValid = false;
                            Fix64 curValue = Fix64.zero;
                            if (buffData != null && buffData.IsActive)
                            {
                                switch (conditionType)
                                {
                                    case BuffConditionType.ActiveBuff:
                                        {
                                            isValid = true;
                                            curValue = composeValue;
                                            value += curValue;
                                        }
                                        break;
                                    case BuffConditionType.ActiveBuffNum:
                                        {
                                            isValid = true;
                                            // The bonus is multiplied by the buff's current stack
                                            // count. For example, 0.02 with 4 stacks adds 0.08.
                                            curValue = composeValue * buffData.RefCounter.RefCount;
                                            value += curValue;
                                        }
                                        break;
                                    case BuffConditionType.ActiveMaxBuff:
                                        {
                                            // Applies only once the stacks have reached the buff's
                                            // maximum count.
                                            if (buffData.RefCounter.RefCount >= buffData.MaxCount)
                                            {
                                                isValid = true;
                                                curValue = composeValue;
                                                value += curValue;
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                }
            }
            return value;
        }

        /// <summary>
        /// Sums compose values with a given main type and compose id from either the unit's list or
        /// the team's list, without any target checks. ignoreMatch skips the unit classification
        /// filter.
        /// </summary>
        public Fix64 GetCustomBuffValueEx(int mainType, int subId, bool isTeam = false, int conditionType = 0, bool ignoreMatch = false)
        {
            List<ComposeBattleAttr> fullDict = isTeam ? TeamData?.BattleData?.ComposeBattleAttrs : BattleData.ComposeBattleAttrs;
            Fix64 value = Fix64.zero;
            if (fullDict == null) return value;
            int count = fullDict.Count;
            for (int i = 0; i < count; i++)
            {
                if (fullDict.Count <= i)
                    break;
                ComposeBattleAttr compose = fullDict[i];
                if (compose.Type != mainType)
                    continue;
                if (!ignoreMatch)
                {
                    if (!MatchExtType((ExtAttrType)compose.UnitMatchType))
                        continue;
                }
                // A condition type of zero or below accepts every condition. Otherwise only
                // entries with exactly that condition are counted.
                if (conditionType <= 0 || conditionType == compose.ConditionType)
                {
                    int composeId = compose.ComposeId;
                    if (composeId == subId)
                    {
                        Fix64 composeValue = compose.Value;
                        value += composeValue;
                    }
                }
            }
            return value;
        }
        #endregion


        #region 属性组和触发器
        /// <summary>
        /// Guard for the one-time flag computation. In this file it is cleared only by OnDisposed,
        /// so the flags keep their first values across later Refresh calls.
        /// </summary>
        protected bool IsFixed;
        /// <summary>
        /// Cached copies of config-derived facts, filled by FixedJudgmentValue. Each public flag
        /// getter calls that method before returning its field.
        /// </summary>
        protected AtkType m_AtkType;
        protected bool m_IsClose;
        protected int[] m_FloorAI;
        protected bool m_CanAttack;
        protected bool m_IsMaxQuality;
        protected bool m_IsHero;
        protected bool m_IsReinforcementsSlot;
        protected bool m_IsCastle;
        protected bool m_IsBattleCastle;
        protected bool m_IsNormalCastle;
        protected bool m_IsWall;
        protected bool m_IsSingle;
        protected bool m_IsArmy;
        protected bool m_IsMainArmy;
        protected bool m_IsChildArmy;
        protected bool m_IsTurret;
        protected bool m_IsArmor;
        protected bool m_IsAmplifier;
        protected bool m_IsGuard;
        protected bool m_IsCharger;
        protected bool m_IsMoveUnit;
        protected bool m_IsCanMoveUnit;
        protected bool m_ExistHp;
        protected bool m_IsCastleUnit;
        protected bool m_IsComponent;
        protected bool m_IsAttackComp;
        protected bool m_IsMonster;
        protected bool m_IsBoss;
        protected bool m_ExistMainSkill;
        protected bool m_IsInvincible;
        protected bool m_IsCastleTarget;
        protected bool m_InLadderBattle;
        protected bool m_InNormalBattle;
        protected bool m_IsLand;
        protected bool m_IsAir;
        protected bool m_IsRealLand;

        /// <summary>
        /// Computes every config-derived flag on first use and caches it. It needs RefData and
        /// TeamData to be available, since it reads the config and the team's battle type.
        /// </summary>
        protected void FixedJudgmentValue()
        {
            if (IsFixed)
                return;
            m_AtkType = RefData.AtkType;
            m_IsClose = RefData.IsClose;
            m_FloorAI = RefData.FloorAI;
            m_IsMainArmy = RefData.UnitType == UnitType.Army;
            m_IsTurret = RefData.UnitType == UnitType.Turret;
            m_IsArmor = RefData.UnitType == UnitType.Armor;
            m_IsSingle = RefData.UnitType == UnitType.Single;
            m_IsGuard = RefData.UnitType == UnitType.Guard;
            m_IsCharger = RefData.UnitType == UnitType.Charger;
            m_IsAmplifier = RefData.UnitType == UnitType.Amplifier;
            m_IsMonster = RefData.UnitType == UnitType.Monster;
            m_IsBoss = RefData.MonsterType == MonsterType.Boss;
            m_IsCastle = RefData.UnitType == UnitType.Castle;
            // Ladder and Duel battles both count as ladder battles.
            m_InLadderBattle = TeamData.BattleType == BattleType.Ladder || TeamData.BattleType == BattleType.Duel;
            m_InNormalBattle = TeamData.BattleType == BattleType.Normal;
            // Turrets, armor and amplifiers make up the component group that FixedBattleAttr and
            // RefreshSkills treat separately.
            m_IsComponent = m_IsTurret || m_IsArmor || m_IsAmplifier;
            Race = RefData.UnitRace;
            Site = RefData.UnitSite;
            m_IsHero = RefData.IsHero;
            m_IsWall = Race == UnitRace.Wall;
            m_IsCastleTarget = m_IsGuard || m_IsArmor;
            m_ExistMainSkill = m_IsGuard || m_IsAmplifier;
            // A unit can attack when it has either an attack skill id or an attack type.
            m_CanAttack = RefData.UnitAtkType != 0 || RefData.AtkType != AtkType.None;
            m_IsAttackComp = m_IsTurret && m_CanAttack;
            // A battle castle is a castle with no race. A normal castle also accepts the Wall
            // race.
            m_IsBattleCastle = m_IsCastle && Race == UnitRace.None;
            m_IsNormalCastle = m_IsCastle && (Race == UnitRace.None || Race == UnitRace.Wall);
            m_IsMoveUnit = m_IsCastle || RefData.UnitType == UnitType.Summon || m_IsCharger;
            m_IsCanMoveUnit = RefData.Speed > 0 && (RefData.UnitType == UnitType.Summon || m_IsMonster || m_IsCharger);
            m_ExistHp = m_IsCastle || m_IsGuard || m_IsArmor || RefData.UnitType == UnitType.Summon || m_IsMonster || m_IsCharger;
            // Only site 2 is air. Every other site, including 3 and 4, counts as land.
            m_IsLand = Site != 2;
            m_IsAir = !m_IsLand;
            m_IsRealLand = Site != 2 && (RefData.UnitType == UnitType.Charger || RefData.UnitType == UnitType.Summon || RefData.UnitType == UnitType.Monster);
            // The dynamic flags are filled before IsFixed is set. A later RefreshDynamic call
            // updates them without redoing the static part.
            RefreshDynamic();
            IsFixed = true;
        }
        /// <summary>
        /// Recomputes the flags that can change between refreshes: max quality, child-army
        /// membership through ParentData, invincibility and reinforcement slot. RefreshData calls
        /// it on every refresh.
        /// </summary>
        public void RefreshDynamic()
        {
            m_IsMaxQuality = UnitQualityConfigCategory.Instance.GetIsMaxQuality(UnitId, Quality);
            m_IsChildArmy = ParentData != null && ParentData.IsArmy;
            m_IsArmy = m_IsMainArmy || m_IsChildArmy;
            m_IsCastleUnit = m_IsCastle || m_IsArmy || m_IsGuard || m_IsComponent;
            // The AND binds before the ORs, so this reads as (castle with no race) or army or
            // turret or amplifier or the runtime Invincible flag.
            m_IsInvincible = m_IsCastle && Race == UnitRace.None || m_IsArmy || m_IsTurret || m_IsAmplifier || Invincible;
            m_IsReinforcementsSlot = UnitSlotConfigCategory.Instance.IsReinforcements(Slot);
        }

        /// <summary>
        /// Only the Domain data type is acted on, and it sets IsDomain. Initialize runs this before
        /// anything else, so the virtual DataType must not rely on state created later.
        /// </summary>
        private void FixedDataType()
        {
            switch (DataType)
            {
                case TeamDataType.Domain:
                    IsDomain = true;
                    break;
            }
        }
        /// <summary>
        /// 固定加属性
        /// </summary>
        public void FixedBattleAttr()
        {
            // Components, castles, armies, units outside a battle and children of an army skip the
            // freeze.
            if (IsComponent || IsCastle || IsArmy)
                return;
            if (BattleField.BattleType == BattleType.None)
                return;
            UnitData parentUnit = GetParent<UnitData>();
            if (parentUnit != null && parentUnit.IsArmy)
                return;
            // Writes the current final value of each listed attribute into group 30 as a fixed
            // value.
            for (int i = 0; i < FixedBattleAttrList.Count; i++)
            {
                string attrKey = FixedBattleAttrList[i];
                Groups.SetGroupValue(30, attrKey, UnitAttr.Get(attrKey), true);
            }
            for (int i = 0; i < FixedFloatBattleAttrList.Count; i++)
            {
                string attrKey = FixedFloatBattleAttrList[i];
                Groups.SetGroupValue(30, attrKey, UnitAttr.Get(attrKey), true);
            }
            // Zeroes the attack stat the unit does not use. Int attackers get Atn set to 0 and all
            // others get Int set to 0.
            Groups.SetGroupValue(30, AtkType == AtkType.Int ? "Atn" : "Int", 0, true);

            // Clears every group id from Equip_Skill1 up to, but not including, BehaveDrag, which
            // assumes those template ids are consecutive. Since the totals were copied into group
            // 30 first, the values survive the clearing.
            for (long extGroup = GroupTemplateId.Equip_Skill1; extGroup < GroupTemplateId.BehaveDrag; extGroup++)
                Groups.Clear(extGroup);

            // Heroes also drop the ExtWeekAttr group.
            if (IsHero)
                Groups.Clear(GroupTemplateId.ExtWeekAttr);
        }
        /// <summary>
        /// Logs every fixed attribute whose final integer value differs from its base value after a
        /// freeze.
        /// </summary>
        private void CheckFixedBattleAttr()
        {
            for (int i = 0; i < FixedBattleAttrList.Count; i++)
            {
                string attrKey = FixedBattleAttrList[i];
                int curValue = UnitAttr.GetInt(attrKey);
                int nativeValue = UnitAttr.GetIntBaseValue(attrKey);
                if (curValue != nativeValue)
                    Log.Error($"[{attrKey}]初始基础值固定不正确，请检查： 基础|{nativeValue} 最终|{curValue}");
            }
        }
        /// <summary>
        /// 攻击类型
        /// </summary>
        public AtkType AtkType
        {
            get
            {
                // The first read of any flag property fills all the cached flags at once.
                FixedJudgmentValue();
                return m_AtkType;
            }
        }
        /// <summary>
        /// 近战
        /// </summary>
        public bool IsClose
        {
            get
            {
                FixedJudgmentValue();
                return m_IsClose;
            }
        }
        /// <summary>
        /// AI
        /// </summary>
        public int[] FloorAI
        {
            get
            {
                FixedJudgmentValue();
                return m_FloorAI;
            }
        }
        /// <summary>
        /// 能攻击
        /// </summary>
        public bool CanAttack
        {
            get
            {
                FixedJudgmentValue();
                return m_CanAttack;
            }
        }
        /// <summary>
        /// 是最大品质
        /// </summary>
        public bool IsMaxQuality
        {
            get
            {
                FixedJudgmentValue();
                return m_IsMaxQuality;
            }
        }
        /// <summary>
        /// 英灵
        /// </summary>
        public bool IsHero
        {
            get
            {
                FixedJudgmentValue();
                return m_IsHero;
            }
        }
        /// <summary>
        /// 增援位置
        /// </summary>
        public bool IsReinforcementsSlot
        {
            get
            {
                FixedJudgmentValue();
                return m_IsReinforcementsSlot;
            }
        }
        /// <summary>
        /// 城墙
        /// </summary>
        public bool IsCastle
        {
            get
            {
                FixedJudgmentValue();
                return m_IsCastle;
            }
        }
        /// <summary>
        /// 是对战城墙
        /// </summary>
        public bool IsBattleCastle
        {
            get
            {
                FixedJudgmentValue();
                return m_IsBattleCastle;
            }
        }
        /// <summary>
        /// 是普通城墙
        /// </summary>
        public bool IsNormalCastle
        {
            get
            {
                FixedJudgmentValue();
                return m_IsNormalCastle;
            }
        }
        /// <summary>
        /// 壁垒
        /// </summary>
        public bool IsWall
        {
            get
            {
                FixedJudgmentValue();
                return m_IsWall;
            }
        }
        /// <summary>
        /// 单体建筑
        /// </summary>
        public bool IsSingle
        {
            get
            {
                FixedJudgmentValue();
                return m_IsSingle;
            }
        }
        /// <summary>
        /// 集体建筑
        /// </summary>
        public bool IsArmy
        {
            get
            {
                FixedJudgmentValue();
                return m_IsArmy;
            }
        }
        /// <summary>
        /// 集体建筑
        /// </summary>
        public bool IsMainArmy
        {
            get
            {
                FixedJudgmentValue();
                return m_IsMainArmy;
            }
        }
        /// <summary>
        /// 集体建筑
        /// </summary>
        public bool IsChildArmy
        {
            get
            {
                FixedJudgmentValue();
                return m_IsChildArmy;
            }
        }
        /// <summary>
        /// 是箭塔
        /// </summary>
        public bool IsTurret
        {
            get
            {
                FixedJudgmentValue();
                return m_IsTurret;
            }
        }
        /// <summary>
        /// 生命盾
        /// </summary>
        public bool IsArmor
        {
            get
            {
                FixedJudgmentValue();
                return m_IsArmor;
            }
        }
        /// <summary>
        /// 猛火炉
        /// </summary>
        public bool IsAmplifier
        {
            get
            {
                FixedJudgmentValue();
                return m_IsAmplifier;
            }
        }
        /// <summary>
        /// 卫兵
        /// </summary>
        public bool IsGuard
        {
            get
            {
                FixedJudgmentValue();
                return m_IsGuard;
            }
        }
        /// <summary>
        /// 冲锋
        /// </summary>
        public bool IsCharger
        {
            get
            {
                FixedJudgmentValue();
                return m_IsCharger;
            }
        }
        /// <summary>
        /// 可移动单位
        /// </summary>
        public bool IsMoveUnit
        {
            get
            {
                FixedJudgmentValue();
                return m_IsMoveUnit;
            }
        }
        /// <summary>
        /// 可移动单位
        /// </summary>
        public bool IsCanMoveUnit
        {
            get
            {
                FixedJudgmentValue();
                return m_IsCanMoveUnit;
            }
        }
        /// <summary>
        /// 可以攻击的建筑
        /// </summary>
        public bool ExistHp
        {
            get
            {
                FixedJudgmentValue();
                return m_ExistHp;
            }
        }
        /// <summary>
        /// 守护目标
        /// </summary>
        public bool IsCastleUnit
        {
            get
            {
                FixedJudgmentValue();
                return m_IsCastleUnit;
            }
        }
        /// <summary>
        /// 英灵攻墙建筑
        /// </summary>
        public bool IsComponent
        {
            get
            {
                FixedJudgmentValue();
                return m_IsComponent;
            }
        }
        /// <summary>
        /// 箭塔
        /// </summary>
        public bool IsAttackComp
        {
            get
            {
                FixedJudgmentValue();
                return m_IsAttackComp;
            }
        }
        /// <summary>
        /// 怪物
        /// </summary>
        public bool IsMonster
        {
            get
            {
                FixedJudgmentValue();
                return m_IsMonster;
            }
        }
        /// <summary>
        /// 怪物boss
        /// </summary>
        public bool IsBoss
        {
            get
            {
                FixedJudgmentValue();
                return m_IsBoss;
            }
        }
        /// <summary>
        /// 存在主技能
        /// </summary>
        public bool ExistMainSkill
        {
            get
            {
                FixedJudgmentValue();
                return m_ExistMainSkill;
            }
        }
        /// <summary>
        /// 无敌
        /// </summary>
        public bool IsInvincible
        {
            get
            {
                FixedJudgmentValue();
                return m_IsInvincible;
            }
        }
        /// <summary>
        /// 守护目标
        /// </summary>
        public bool IsCastleTarget
        {
            get
            {
                FixedJudgmentValue();
                return m_IsCastleTarget;
            }
        }
        /// <summary>
        /// 天梯队伍
        /// </summary>
        public bool InLadderBattle
        {
            get
            {
                FixedJudgmentValue();
                return m_InLadderBattle;
            }
        }
        /// <summary>
        /// 在普通战斗
        /// </summary>
        public bool InNormalBattle
        {
            get
            {
                FixedJudgmentValue();
                return m_InNormalBattle;
            }
        }
        /// <summary>
        /// 陆地单位
        /// </summary>
        public bool IsLand
        {
            get
            {
                FixedJudgmentValue();
                return m_IsLand;
            }
        }
        /// <summary>
        /// 空中单位
        /// </summary>
        public bool IsAir
        {
            get
            {
                FixedJudgmentValue();
                return m_IsAir;
            }
        }
        /// <summary>
        /// 真陆地单（非建筑）
        /// </summary>
        public bool IsRealLand
        {
            get
            {
                FixedJudgmentValue();
                return m_IsRealLand;
            }
        }
        #endregion


        #region 数据刷新
        /// <summary>
        /// 刷新行为ID
        /// </summary>
        public void RefreshBehave(string behaveId, bool includeSelf = true)
        {
            // Looks up behaviour data by id and does nothing if it is unknown. includeSelf records
            // the id on BattleData, and every id in the behaviour's ExtBehaveIds is refreshed
            // recursively and always recorded.
            NPBehave.NPBehaveData npBehaveData = SingleComponent<BehaviourComponent>.Instance?.GetBehaveData(behaveId, false);
            if (npBehaveData != null)
            {
                if (includeSelf)
                    BattleData.UpdateBehave(behaveId);
                BehaveInfo info = npBehaveData.args as BehaveInfo;
                if (info?.ExtBehaveIds != null && info.ExtBehaveIds.Count > 0)
                {
                    for (int i = 0; i < info.ExtBehaveIds.Count; i++)
                    {
                        RefreshBehave(info.ExtBehaveIds[i], true);
                    }
                }
            }
        }
        /// <summary>
        /// 部件技能等级
        /// </summary>
        public int GetPartSkillLevel()
        {
            // Part skill level depends only on the unit's effective quality.
            return GlobalConstant.GetPartSkillLevel(Quality);
        }
        /// <summary>
        /// 获取装备的装甲品质加成
        /// </summary>
        public int GetArmorQualityAddition()
        {
            // Armor bonus percentage by effective quality, from the same global table helper as
            // the part skill level.
            return GlobalConstant.GetArmorAddition(Quality);
        }

        //技能
        private void RefreshSkills()
        {
            // Builds the skill list. Heroes, components and armies first get level-dependent
            // skills for slots 1 to maxIndex. The remaining configured skills, a large attack type
            // id and feature data follow.
            int index = 0;
            if (IsHero || IsComponent || IsArmy)
            {
                index = 1;
                int skillLvGroup;
                if (IsMainArmy)
                {
                    // Skill base ids are the unit id times 100 plus the slot, and main armies use
                    // their child unit id. For example, unit 1203 slot 2 gives 120302 before the
                    // level is applied.
                    skillLvGroup = RefData.Child * 100;
                }
                else
                {
                    skillLvGroup = UnitId * 100;
                }
                int maxIndex;
                if (IsHero)
                {
                    // Heroes get as many slots as their quality and force allow. Components and
                    // armies get one slot, whose level comes from quality.
                    maxIndex = UnitLvConfigCategory.Instance.GetMaxSkillNum(RefData.Quality, RefData.GetUnitForce());
                }
                else
                {
                    maxIndex = 1;
                }
                for (int i = 1; i <= maxIndex; i++)
                {
                    int lv = IsHero ? UnitLvConfigCategory.Instance.GetSkillLv(i, Level, RefData.Quality, UnitId, Awaken, Quality, SpiritRealmLinkQuality) : GetPartSkillLevel();
                    if (lv > 0)
                    {
                        int skillId = 0;
                        // Steps the level down until a skill config exists. For example, level 5
                        // with only level 3 configured settles on 3, and if nothing is found the
                        // level reaches 0 and the slot is skipped.
                        do
                        {
                            skillId = skillLvGroup + i;
                            skillId = SkillHelper.GetSkillId(skillId, lv);
                            UnitSkillConfig config = UnitSkillConfigCategory.Instance.GetSkill(skillId);
                            if (config != null)
                            {
                                break;
                            }
                            lv--;
                        }
                        while (lv > 0);
                        if (lv > 0)
                        {
                            // Slot 1's skill becomes MainSkill, replacing the default first
                            // configured skill set in RefreshRefValue.
                            if (i == 1)
                                MainSkill = skillId;
                            AddSkill(skillId, true);
                        }
                    }
                }
            }
            int[] skills = RefData.Skills;
            // When slot skills were built, index starts at 1, so the first configured skill is
            // skipped and the rest are added as they are.
            for (int i = index; i < skills.Length; i++)
            {
                AddSkill(skills[i], true);
            }
            // Attack type ids above 9 are treated as skill ids and added.
            if (UnitAtkType > 9)
            {
                AddSkill(UnitAtkType, true);
            }
            // Feature data is applied only after every skill has been recorded on BattleData.
            RefreshSkillFeature();
        }

        /// <summary>
        /// Adds one skill and everything it chains to. An id with no config is passed to
        /// RefreshBehave as a skill key. A configured skill refreshes its behaviour without
        /// recording the behaviour id, records the skill when includeSelf is set, and then
        /// recursively adds each id in its "AddSkill" list.
        /// </summary>
        public void AddSkill(int skillId, bool includeSelf = true)
        {
            UnitSkillConfig config = UnitSkillConfigCategory.Instance.Get(skillId);
            if (config == null)
            {
                RefreshBehave(UnitSkillConfigCategory.Instance.GetSkillKey(skillId));
                return;
            }
            if (!string.IsNullOrEmpty(config.BehaviorId))
                RefreshBehave(config.BehaviorId, false);
            if (includeSelf)
                BattleData.UpdateSkills(skillId, 1, true);
            if (config.Other == null)
                return;
            int[] skills = config.Other.QueryIntArray("AddSkill", false);
            if (skills != null && skills.Length > 0)
            {
                for (int i = 0; i < skills.Length; i++)
                {
                    AddSkill(skills[i]);
                }
            }
        }

        private void RefreshSkillFeature()
        {
            if (BattleData.Skills != null)
            {
                foreach (var pair in BattleData.Skills)
                {
                    // Skips skills whose recorded count is zero or negative.
                    if (pair.Value <= 0) continue;
                    UnitSkillConfig config = UnitSkillConfigCategory.Instance.GetSkill(pair.Key);
                    if (config == null)
                    {
                        // The missing-config error is logged only when the behaviour component
                        // exists.
                        if (SingleComponent<BehaviourComponent>.Instance != null)
                            Log.Error($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(UnitId)}]配置了错误的技能ID{pair.Key}\n{TeamData?.Data}");
                        continue;
                    }
                    // Only passive skills with no skill type and no impact effects carry feature
                    // data applied here.
                    if (config.SkillType == SkillType.None &&
                       config.ImpactEffects.Length == 0)
                    {
                        DData featureData = config.Other.QueryData("FeatureData");
                        if (featureData != null && featureData.Count > 0)
                        {
                            // FeatureTarget selects where the features land. ThisUnit uses the
                            // unit's own BattleData, BindEnemyTeam is rejected with a log and
                            // skipped, and every other target uses the team's BattleData.
                            int target = config.Other.QueryInt("FeatureTarget", (int)FeatureTarget.ThisUnit);
                            BattleData teamData;
                            switch ((FeatureTarget)target)
                            {
                                case FeatureTarget.ThisUnit:
                                    {
                                        teamData = BattleData;
                                    }
                                    break;
                                case FeatureTarget.BindEnemyTeam:
                                    {
                                        Log.Error("绑定敌方队伍的属性，必须设置在上阵触发该效果！");
                                        continue;
                                    }
                                default:
                                    {
                                        teamData = TeamData.BattleData;
                                    }
                                    break;
                            }

                            PrintFeatureLog(featureData, config, (FeatureTarget)target);
                            SingleComponent<UnitHelper>.Instance.Feature_RefOther(teamData, 0, this, featureData, config);
                        }
                    }
                }
            }
        }
        public void PrintFeatureLog(DData featureData, UnitSkillConfig skillConfig, FeatureTarget featureTarget)
        {
        }
        /// <summary>
        /// Clones a skill config through a data copy, lets the action edit the copy, and builds a
        /// new config tagged with the source's MainID. A null config or action returns the input
        /// unchanged.
        /// </summary>
        public UnitSkillConfig CopySkill(UnitSkillConfig config, Action<DData> action)
        {
            if (config == null || action == null)
                return config;
            DData data = new DData();
            config.CopyDB(data);
            action.Invoke(data);
            UnitSkillConfig temp = UnitSkillConfigCategory.Instance.Create(data);
            temp.SetExtra(config.MainID);
            return temp;
        }
        /// <summary>
        /// Same skill building as RefreshSkills, except that slot 1 can use the home guard main
        /// skill for this unit instead of the generated base id.
        /// </summary>
        private void RefreshHomeGuardSkills()
        {
            int index = 0;
            if (IsHero || IsComponent || IsArmy)
            {
                index = 1;
                int skillLvGroup;
                if (IsMainArmy)
                {
                    skillLvGroup = RefData.Child * 100;
                }
                else
                {
                    skillLvGroup = UnitId * 100;
                }
                int maxIndex;
                if (IsHero)
                {
                    maxIndex = UnitLvConfigCategory.Instance.GetMaxSkillNum(RefData.Quality, RefData.GetUnitForce());
                }
                else
                {
                    maxIndex = 1;
                }
                for (int i = 1; i <= maxIndex; i++)
                {

                    int lv = IsHero ? UnitLvConfigCategory.Instance.GetSkillLv(i, Level, RefData.Quality, UnitId, Awaken, Quality, SpiritRealmLinkQuality) : GetPartSkillLevel();
                    if (lv > 0)
                    {
                        int skillId = 0;
                        do
                        {
                            skillId = skillLvGroup + i;
                            if (i == 1)
                            {
                                // A positive home guard main skill replaces the slot 1 base id
                                // before the level is applied, including on each lower-level
                                // retry.
                                int mainSkill = HomeGuardHeroConfigCategory.Instance.GetMainSKill(UnitId);
                                if (mainSkill > 0)
                                    skillId = mainSkill;
                            }
                            skillId = SkillHelper.GetSkillId(skillId, lv);
                            UnitSkillConfig config = UnitSkillConfigCategory.Instance.GetSkill(skillId);
                            if (config != null)
                            {
                                break;
                            }
                            lv--;
                        }
                        while (lv > 0);
                        if (lv > 0)
                        {
                            if (i == 1)
                                MainSkill = skillId;
                            AddSkill(skillId, true);
                        }
                    }
                }
            }
            int[] skills = RefData.Skills;
            for (int i = index; i < skills.Length; i++)
            {
                AddSkill(skills[i], true);
            }
            if (UnitAtkType > 9)
            {
                AddSkill(UnitAtkType, true);
            }
            RefreshSkillFeature();
        }
        /// <summary>
        /// Base buff lookup returns zero. Subclasses that track buffs override it, and every damage
        /// and cooldown helper above reads buffs through it.
        /// </summary>
        public virtual Fix64 GetBuffValue(int type)
        {
            return Fix64.zero;
        }
        public virtual int GetBuffIntValue(int type)
        {
            return 0;
        }

        //匹配兵种类型和其他类型
        public bool MatchExtType(ExtAttrType type)
        {
            // ExtAttrType.None matches every unit.
            if (type == ExtAttrType.None)
                return true;

            bool isMatch = false;
            switch (type)
            {
                case ExtAttrType.SP_Summon:
                    isMatch = IsSummon;
                    break;
                case ExtAttrType.AtkKind_Close:
                    isMatch = IsClose;
                    break;
                case ExtAttrType.AtkKind_Remote:
                    isMatch = !IsClose;
                    break;
                // Site 1 is land and site 2 is air for these match types.
                case ExtAttrType.US_Land:
                    isMatch = Site == 1;
                    break;
                case ExtAttrType.US_Air:
                    isMatch = Site == 2;
                    break;
                default:
                    {
                        // Other types are turned into their enum value and compared against race,
                        // job, unit type, floor, column or attack type. Types that turn into none
                        // of these do not match.
                        object obj = AttrType.GetEnum(type);
                        if (obj is UnitRace race)
                            isMatch = Race == race;
                        else if (obj is UnitJob job)
                        {
                            isMatch = UnitJob == job;
                            // The Summoner job also matches any summoned unit.
                            if (job == UnitJob.Summoner)
                                isMatch |= IsSummon;
                        }
                        else if (obj is UnitType unitType)
                            isMatch = MathUnitType(unitType);
                        else if (obj is UnitFloor floor)
                            isMatch = Floor == (int)floor;
                        else if (obj is UnitColumn column)
                            isMatch = Column == (int)column;
                        else if (obj is AtkType atkType)
                            isMatch = AtkType == atkType;
                    }
                    break;
            }
            return isMatch;
        }

        /// <summary>
        /// Matches the configured unit type exactly, or Hero for hero units, or Summon for summoned
        /// units.
        /// </summary>
        public bool MathUnitType(UnitType unitType)
        {
            if (RefData.UnitType == unitType) return true;
            if (unitType == UnitType.Hero && RefData.IsHero)
                return true;
            if (unitType == UnitType.Summon && IsSummon)
                return true;
            return false;
        }

        //匹配地图类型
        public bool MatchSite(SkillSite skillSite)
        {
            // Units whose config has the AllSite flag match every skill site.
            if (RefData.Other.QueryBoolean(TbColumn.AllSite))
                return true;

            int unitSite = Site;
            // A skill hits this unit when the site values are equal or the unit's site is 4. A
            // skill for All also hits any other site except 3. For example, site 1 is hit by All,
            // but site 3 is hit only by SkillSite value 3.
            bool isMatch = skillSite == (SkillSite)unitSite || unitSite == 4;
            if (!isMatch && unitSite != 3)
                isMatch = skillSite == SkillSite.All;
            return isMatch;
        }
        //匹配限制层数
        public bool MatchFloor(int floor)
        {
            // A limit floor of zero means no limit. Otherwise only that exact floor matches.
            int limitFloor = RefData.Other.QueryInt(TbColumn.LimitFloor, 0);
            if (limitFloor == 0)
                return true;
            return limitFloor == floor;
        }

        /// <summary>
        /// Adjusts the good, bad and abnormal counters when an effect is added or removed. The
        /// counts stay correct only if every add is later matched by a remove with isAdd false.
        /// </summary>
        public void SetEffectType(EffectType effectType, bool isAdd)
        {
            if (effectType == EffectType.None)
                return;
            int value = isAdd ? 1 : -1;
            switch (effectType)
            {
                case EffectType.Good:
                    Ability.AddAbility(AbilityTag.GoodCount, value);
                    break;
                // A bad effect counts both as a debuff and as an abnormal state.
                case EffectType.Bad:
                    Ability.AddAbility(AbilityTag.BadCount, value);
                    Ability.AddAbility(AbilityTag.InAbnormalCount, value);
                    break;
                case EffectType.Shield:
                    Ability.AddAbility(AbilityTag.GoodCount, value);
                    break;
                case EffectType.AttrUp:
                    Ability.AddAbility(AbilityTag.GoodCount, value);
                    Ability.AddAbility(AbilityTag.AttrUpCount, value);
                    break;
                case EffectType.AttrDown:
                    Ability.AddAbility(AbilityTag.BadCount, value);
                    Ability.AddAbility(AbilityTag.AttrDownCount, value);
                    break;
                case EffectType.Control:
                    Ability.AddAbility(AbilityTag.BadCount, value);
                    Ability.AddAbility(AbilityTag.InAbnormalCount, value);
                    break;
                case EffectType.LastCure:
                    Ability.AddAbility(AbilityTag.GoodCount, value);
                    break;
                // Ongoing damage counts as a debuff, as ongoing damage and as an abnormal state.
                case EffectType.LastDamage:
                    Ability.AddAbility(AbilityTag.BadCount, value);
                    Ability.AddAbility(AbilityTag.LastDamageCount, value);
                    Ability.AddAbility(AbilityTag.InAbnormalCount, value);
                    break;
            }
        }
        public void SetSpecialValue(DData data, bool log = true)
        {
            if (data == null)
                return;
            // When the data carries Hp, the larger of its Atn and Int values, or Fix64._one if
            // either holds that value, sets the unit's attack stat for its attack type. A zero
            // result leaves the attack stat alone.
            if (data.ContainsKey("Hp"))
            {
                Fix64 summonerSkill = data.QueryInt("Atn", 0);
                Fix64 mageSkill = data.QueryInt("Int", 0);
                Fix64 maxSkill;
                if (summonerSkill == Fix64._one || mageSkill == Fix64._one)
                    maxSkill = Fix64._one;
                else
                    maxSkill = Fix64.Max(summonerSkill, mageSkill);
                if (maxSkill != Fix64.zero)
                {
                    switch (AtkType)
                    {
                        case AtkType.Int:
                            BattleData.SetSpecialAttr("Int", maxSkill, false);
                            break;
                        default:
                            BattleData.SetSpecialAttr("Atn", maxSkill, false);
                            break;
                    }
                }
            }
            // The remaining stats are copied from the data as special attributes. Only Crit passes
            // true as the last argument.
            BattleData.SetSpecialAttr("Hp", data, false, false);
            BattleData.SetSpecialAttr("Def", data, false, false);
            BattleData.SetSpecialAttr("Res", data, false, false);
            BattleData.SetSpecialAttr("AtkSpeed", data, false, false);
            BattleData.SetSpecialAttr("Crit", data, false, true);
            BattleData.SetSpecialAttr("HitValue", data, false, false);
            BattleData.SetSpecialAttr("DodgeValue", data, false, false);
        }

        // 技能CD计算
        public Fix64 GetSkillCD(UnitSkillConfig config, Fix64 skillCD)
        {
            // Returns zero when the config or SubUnit is missing. Summon release types also return
            // zero here because their cooldown is computed when they are cast.
            if (config == null || SubUnit == null)
                return Fix64.zero;
            // 召唤物的CD统一在释放的时候计算
            if (config.SkillReleaseType >= SkillReleaseType.SkillSummonReleaseType)
                return Fix64.zero;

            // The result is baseCD × (1 - ability) × (1 + dec). For example, a guard with skill CD
            // 10, SkillCD 0.6 clamped to 0.45 and SkillFixCD 1 gets 9 × 0.55 = 4.95, which a dec
            // of 0.1 turns into 5.445.
            Fix64 finalSkillCD = skillCD;
            // Heroes add SkillCDAdd to the base cooldown before any other factor.
            if (IsHero)
                finalSkillCD += SkillCDAdd;
            Fix64 skillAbility = Fix64.zero;
            Fix64 curValue = Fix64.zero;
            if (IsGuard)
            {
                // A guard's main passive divides the cooldown by 1 plus the SkillCDDivBase buff,
                // provided that divisor is positive. It then uses the MinSkillCD ability as its
                // reduction, without the 0.45 clamp.
                if (config.SkillReleaseType == SkillReleaseType.MainPassive)
                {
                    skillAbility = 1 + GetBuffValue((int)BuffType.SkillCDDivBase);
                    if (skillAbility > 0)
                        finalSkillCD /= skillAbility;

                    skillAbility = Ability.GetAbilityValue(AbilityTag.MinSkillCD);
                }
                else if (skillCD > 0)
                {
                    // Other guard skills with a positive cooldown use SkillCD clamped to the 0 to
                    // 0.45 range, and subtract SkillFixCD from the base first.
                    skillAbility = Fix64.zero;
                    skillAbility += SkillCD;
                    finalSkillCD -= SkillFixCD;
                    if (skillAbility < 0)
                        skillAbility = Fix64.zero;
                    else if (skillAbility.flt_value > 0.45f)
                        skillAbility = Fix64.New(0.45f);
                }
                curValue += UnitAttr.Get("SkillCDDec");
            }
            // The SkillCDDec buff applies to every unit, but only guards add the SkillCDDec
            // attribute as well.
            curValue += GetBuffValue((int)BuffType.SkillCDDec);
            return finalSkillCD * (1 - skillAbility) * (1 + curValue);
        }

        /// <summary>
        /// Rewrites an effect name for the current model only when the model differs from the
        /// config model and appears in the skin list. Otherwise the name is returned unchanged.
        /// </summary>
        public string GetSkinName(string name, List<string> skins)
        {
            if (!string.IsNullOrEmpty(name) && skins != null && skins.Count > 0 &&
                                RefData.Model != Model && skins.Contains(Model))
            {
                name = SimpleString.GetString(Model, name, true);
            }
            return name;
        }
        /// <summary>
        /// Returns the current model when it is a listed skin different from the config model, and
        /// null otherwise.
        /// </summary>
        public string GetSyncSkin(List<string> skins)
        {
            if (skins != null && skins.Count > 0 &&
                               RefData.Model != Model && skins.Contains(Model))
            {
                return Model;
            }
            return null;
        }

        /// <summary>
        /// Skin substitution happens only when the unit config lists skin effects.
        /// </summary>
        public string GetConfigSkinName(string name)
        {
            List<string> skins = RefData.Other.QueryStringList(TbColumn.SkinEffects, false);
            if (skins != null && skins.Count > 0)
            {
                name = GetSkinName(name, skins);
            }
            return name;
        }
        /// <summary>
        /// 刷新数据
        /// </summary>
        public void Refresh(DData data, bool team = false)
        {
            // Reset runs first to replace BattleData, display and shield data, and only then is
            // new data written into Cfg. DoRefresh reads UnitId from Cfg, so the order cannot be
            // swapped.
            Reset();
            Cfg.Refresh(data);
            DoRefresh(team);
        }

        /// <summary>
        /// Rebuilds from the current Cfg without new saved data.
        /// </summary>
        public void Refresh(bool team = false)
        {
            Reset();
            DoRefresh(team);
        }
        /// <summary>
        /// 刷新数据
        /// </summary>
        protected virtual void DoRefresh(bool team = false)
        {
            // UnitAttr is created once and then reinitialised on each refresh. A floor rule, plus
            // a summon rule for summons, is attached before base attributes are seeded, so group
            // values arrive under those rules.
            RefreshRefValue();
            if (UnitAttr == null)
                UnitAttr = CharacterAttrLogic.Create(RefData);
            UnitAttr.Init(false);
            UnitAttr.AddRule(AttrRule.Create(AttrType.GetEnumType((UnitFloor)Floor)));
            if (IsSummon)
                UnitAttr.AddRule(AttrRule.Create((int)ExtAttrType.SP_Summon));
            RefreshAttributes();
            RefreshData(team);
        }
        /// <summary>
        /// 刷新动态数据
        /// </summary>
        protected void RefreshData(bool team = false)
        {
            // Order matters here. Flags and config values must be current before models and
            // attributes are built, and team groups are applied last, on top of the unit's own
            // attributes.
            RefreshRefValue();
            RefreshDynamic();
            RefreshConfigLevel();
            RefreshAttr();
            RefreshTeamAttr();
            if (team)
                RefreshTeam();

        }
        /// <summary>
        /// 刷新静态配置属性
        /// </summary>
        private void RefreshRefValue()
        {
            // Copies the config fields this class keeps in plain fields. MainSkill starts as the
            // first configured skill, and skill building may replace it later.
            if (RefData == null)
                Log.Error($"出现配置表不存英灵{UnitId}");
            UnitJob = RefData.UnitJob;
            Attr = RefData.UnitAttr;
            UnitAtkType = RefData.UnitAtkType;
            MainSkill = RefData.Skills.Length != 0 ? RefData.Skills[0] : 0;
            ConfigNum = RefData.Num;
            ConfigChild = RefData.Child;
            ArrowOffset = FixHelper.Array2Vector(RefData.ArrowOffset);
            // Display models are refreshed with the growth config's model list.
            DisplayCfg.RefreshModels(GrowConfig.Model);
        }
        /// <summary>
        /// 按等级刷新模型
        /// </summary>
        protected void RefreshConfigLevel()
        {
            // Main armies derive their child count and child model. Every other unit refreshes its
            // level model and dress.
            if (IsMainArmy)
            {
                RefreshChildNum();
                RefreshArmy();
            }
            else
            {
                RefreshConfigModel();
                RefreshDress();
            }
        }
        /// <summary>
        /// 按队伍刷新
        /// </summary>
        public void RefreshTeam()
        {
            // Refreshing for the team only redraws shape-dependent models.
            RefreshShapeModel();
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        protected virtual void DoRefreshHomeGuard(bool team = false)
        {
            // Home guard refresh applies the shape model before anything else and uses home guard
            // attributes and skills. Unlike DoRefresh, it adds no summon rule and runs neither the
            // full RefreshAttr chain nor the team group step.
            RefreshShapeModel();
            RefreshRefValue();
            if (UnitAttr == null)
                UnitAttr = CharacterAttrLogic.Create(RefData);
            UnitAttr.Init(false);
            UnitAttr.AddRule(AttrRule.Create(AttrType.GetEnumType((UnitFloor)Floor)));
            RefreshHomeGuardAttributes();
            RefreshHomeGuardData(team);
        }
        /// <summary>
        /// 刷新动态数据
        /// </summary>
        protected void RefreshHomeGuardData(bool team = false)
        {
            // Config attributes are applied before the home guard values, so the guard's Start and
            // Up values are written last.
            RefreshRefValue();
            RefreshDynamic();
            RefreshConfigLevel();
            RefreshConfigAttr();
            RefreshHomeGuardAttr();
            RefreshHomeGuardSkills();
            if (team)
                RefreshTeam();

        }
        /// <summary>
        /// 刷新繁星守护属性
        /// </summary>
        private void RefreshHomeGuardAttr()
        {
            // Guard stats grow linearly with level. For example, StartAtk 100 and UpAtk 10 at
            // level 5 give 150, written to Atn or Int by attack type. Other units are left
            // unchanged.
            if (IsGuard)
            {
                HomeGuardAttrConfig config = HomeGuardAttrConfigCategory.Instance.GetConfig(Quality);
                int baseValue = config?.StartAtk ?? 0;
                int hpValue = config?.StartHp ?? 0;
                baseValue += (config?.UpAtk ?? 0) * Level;
                hpValue += (config?.UpHp ?? 0) * Level;
                Groups.SetGroupValue(30, "Hp", hpValue, true);
                switch (AtkType)
                {
                    case AtkType.Atn:
                        Groups.SetGroupValue(30, "Atn", baseValue, true);
                        break;
                    case AtkType.Int:
                        Groups.SetGroupValue(30, "Int", baseValue, true);
                        break;
                }
            }
        }

        private void RefreshTeamAttr()
        {
            // Team groups are skipped when the team has none and in Explore battles.
            if (TeamData?.Groups == null || TeamData.BattleType == BattleType.Explore)
                return;
            TeamData.RefreshBattleUnitBaseAttr(this);
            if (IsSummon)
            {
                // Summons apply the team groups through FilterSummon. Every other unit takes the
                // team groups without filtering.
                UnitAttr.RefreshGroup(TeamData.Groups, FilterSummon);
            }
            else
            {
                UnitAttr.RefreshGroup(TeamData.Groups);
            }
        }
        /// <summary>
        /// Returns true for keys with no attribute config. For summon-bound or summon-extension
        /// attributes it also returns true unless the key is extension-bound with the SP_Summon sub
        /// key. All other keys return false.
        /// </summary>
        private bool FilterSummon(string key)
        {
            var (attrConfig, isBindExt) = AttrConfigCategory.Instance.GetFullConfig(key);
            if (attrConfig == null) return true;
            if (AttrConfig.SummonBindAttrs.Contains(attrConfig.BindAttr) ||
               AttrConfig.SummonExtAttrs.Contains(attrConfig.BindAttr))
            {
                //绑定召唤类型 和 拓展属性  类型的属性仅绑定属性
                if (isBindExt == false)
                {
                    return true;
                }

                ExtAttrConfig config = ExtAttrConfigCategory.Instance.GetConfig(key);
                if (config == null || config.SubKey != (int)ExtAttrType.SP_Summon)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 刷新属性
        /// </summary>
        private void RefreshAttr()
        {
            // The order of these calls is the order in which sources write their groups and
            // skills.
            RefreshConfigAttr();
            RefreshGrowAttr();
            RefreshUnitEquipsAttr();
            RefreshEmbleAttrAndSkill();
            RefreshHolyItemAttrAndSkill();
            RefreshThroneAttrAndSkill();
            RefreshDressAttr();
            RefreshAwakenAttr();
            RefreshSpiritRealmLinkAttr();
            RefreshSkills();
            RefreshZodiacAttrAndSkill();
            RefreshCollectionSkill();
            RefreshHolyVaultSkill();
            RefreshDroneSkill();
            RefreshHeroSpiritSkill();
        }
        /// <summary>
        /// 刷新配置属性
        /// </summary>
        private void RefreshConfigAttr()
        {
            // A unit counts as an attacker when its config has a positive Atn or Int.
            BattleData.IsAtkUnit = RefData.Atn > 0 || RefData.Int > 0;
            BattleData.CfgAtkSpeed = RefData.AtkSpeed;
            Ability.AddAbility(AbilityTag.SkillSite, RefData.AtkSite, Fix64.one);
            Ability.AddAbility(AbilityTag.ResistHitBack, Fix64.zero);
            // PvP battles use the PvP hatred and defy values from config.
            BattleData.Hatred = BattleField.IsPvP ? RefData.HatredPvP : RefData.Hatred;
            BattleData.Defy = BattleField.IsPvP ? RefData.DefyPvP : RefData.Defy;
            // Each configured buff id is refreshed on the new BattleData.
            ModelUtil.Foreach<int>(RefData.Buffs, (int value) =>
            {
                BattleData.Buffs.RefreshAllBuff(value);
            });
        }
        /// <summary>
        /// 刷新成长属性
        /// </summary>
        protected void RefreshGrowAttr()
        {
            // Core stats are always written to group 30, even when they come out as zero.
            SetConfigAttr("Hp");
            SetConfigAttr("Atn");
            SetConfigAttr("Int");
            SetConfigAttr("Def");
            SetConfigAttr("Res");
            SetConfigAttr("HitValue");
            SetConfigAttr("DodgeValue");
            SetConfigAttr("Block");

            // Enemy-only growth values, written only when non-zero.
            SetConfigAttrEx("Damage");
            SetConfigAttrEx("DamageReduce");
            SetConfigAttrEx("SummonerFromReduce");
            SetConfigAttrEx("SummonerToDamage");
            SetConfigAttrEx("MageFromReduce");
            SetConfigAttrEx("MageToDamage");
            SetConfigAttrEx("ArcherFromReduce");
            SetConfigAttrEx("ArcherToDamage");
            SetConfigAttrEx("SupplyFromReduce");
            SetConfigAttrEx("SupplyToDamage");
        }
        private void SetConfigAttr(string type)
        {
            Fix64 value = GetConfigAttr(type);
            Groups.SetGroupValue(30, type, value, true);
        }
        protected Fix64 GetConfigAttr(string type, int level = -1, int lvStep = -1)
        {
            // Combines base value, growth value, quality factor and level factor through
            // UnitHelper. Enemies multiply the quality factor by a positive enemy growth value.
            // CastlePeak and GodRegion enemies get that only when their team is a robot.
            Fix64 quality = SingleComponent<UnitHelper>.Instance.GetQualityFactor(RefData.UnitType, UnitId, Quality, type);
            if (IsEnemy)
            {
                EnemyGrowConfig enemyGrow = EnemyGrowConfigCategory.Instance.GetConfig((int)TeamData.BattleType, Level);
                switch (TeamData.BattleType)
                {
                    case BattleType.CastlePeak:
                    case BattleType.GodRegion:
                        if (!TeamData.IsRobot)
                            enemyGrow = null;
                        break;
                }
                if (enemyGrow != null)
                {
                    Fix64 value = enemyGrow.GetValue(type);
                    if (value > Fix64.zero)
                        quality *= value;
                }
            }
            // Every battle that is not real PvP counts as a room battle for the growth factor.
            bool isRoom = !BattleField.IsRealPvp;
            Fix64 baseValue = RefData.GetValue(type);
            Fix64 growValue = GrowConfig.GetValue(type);
            // A level or step of -1 means the unit's current effective value. GetAttrGrow passes
            // other values to preview the next level.
            if (level < 0)
                level = Level;
            if (lvStep < 0)
                lvStep = LevelStep;
            Fix64 grow = SingleComponent<UnitHelper>.Instance.GetGrowFactor(RefData.UnitType, level, lvStep, type, isRoom);
            // A zero quality factor is treated as one, so missing quality data never wipes out the
            // stat.
            if (quality == Fix64.zero)
                quality = Fix64.one;
            return SingleComponent<UnitHelper>.Instance.GetConfigAttr(type, baseValue, growValue, quality, grow);
        }

        private void SetConfigAttrEx(string type)
        {
            Fix64 value = GetConfigAttrEx(type);
            // A zero result leaves group 30 as it was instead of writing a zero.
            if (value == Fix64.zero)
                return;
            Groups.SetGroupValue(30, type, value, true);
        }
        protected Fix64 GetConfigAttrEx(string type)
        {
            // Only enemies have these values, taken from the same enemy growth table and robot
            // rules as GetConfigAttr. All other units get zero.
            if (IsEnemy)
            {
                EnemyGrowConfig enemyGrow = EnemyGrowConfigCategory.Instance.GetConfig((int)TeamData.BattleType, Level);
                switch (TeamData.BattleType)
                {
                    case BattleType.CastlePeak:
                    case BattleType.GodRegion:
                        if (!TeamData.IsRobot)
                            enemyGrow = null;
                        break;
                }

                if (enemyGrow != null)
                {
                    return enemyGrow.GetValue(type);
                }
            }
            return Fix64.zero;
        }

        /// <summary>
        /// 刷新装备属性
        /// </summary>
        protected void RefreshUnitEquipsAttr()
        {
            OnRefreshUnitEquipsAttr();
        }

        /// <summary>
        /// 刷新装备属性
        /// </summary>
        protected virtual void OnRefreshUnitEquipsAttr()
        {
        }
        /// <summary>
        /// BuildEquipAttrs fills the caller's dictionary. Each entry is then written to
        /// Equip_Skill1 on BattleData, with integer attributes as they are and others divided by
        /// 100, so 15 becomes 0.15.
        /// </summary>
        protected void RefreshEquipAttr(HeroEquipEns equip, Dictionary<string, Fix64> attrs, List<string> attrKeys)
        {
            if (equip == null)
                return;
            EquipHelper.BuildEquipAttrs(equip, attrs, attrKeys);
            foreach (var attr in attrs)
            {
                bool isInt = SingleComponent<GlobalAttrHelper>.Instance.GetAttrIsInt(attr.Key);
                BattleData.Groups.Refresh(GroupTemplateId.Equip_Skill1, attr.Key, isInt ? attr.Value : attr.Value / 100);
            }
        }

        protected void RefreshCustomizeEquipAttr(int classId, Dictionary<string, Fix64> attrs, List<string> attrKeys, int level = 0,
            int star = 0, int awake = 0, int sLevel = 0)
        {
            EquipHelper.BuildEquipAttrs(classId, attrs, attrKeys, level, star, awake, sLevel);
            foreach (var attr in attrs)
            {
                bool isInt = SingleComponent<GlobalAttrHelper>.Instance.GetAttrIsInt(attr.Key);
                BattleData.Groups.Refresh(GroupTemplateId.Equip_Skill1, attr.Key, isInt ? attr.Value : attr.Value / 100);
            }
        }

        /// <summary>
        /// 刷新装备行为技能
        /// </summary>
        protected void RefreshEquipBehaveSkill(List<HeroEquipEns> equips)
        {
            // Counts equipped pieces per group skill in a pooled dictionary, which is always
            // released. A count that reaches Need2 refreshes Skill2 and a count that reaches Need1
            // refreshes Skill1, so a count of 4 with Need1 2 and Need2 4 triggers both.
            Dictionary<int, int> skillNums = Pools.GetDict<int, int>();
            try
            {
                EquipGroupSkillConfigCategory.Instance.BuildEquipGroupSkills(equips, skillNums);

                foreach (var skill in skillNums)
                {
                    EquipGroupSkillConfig config = EquipGroupSkillConfigCategory.Instance.Get(skill.Key);
                    if (skill.Value >= config.Need2)
                        RefreshBehave(UnitSkillConfigCategory.Instance.GetSkillKey(config.Skill2));
                    if (skill.Value >= config.Need1)
                        RefreshBehave(UnitSkillConfigCategory.Instance.GetSkillKey(config.Skill1));
                }
            }
            finally
            {
                Pools.Release(skillNums);
            }
        }

        protected void RefreshEquipBehaveSkill(List<DData> equips)
        {
            // Same as the list overload above, but counts from raw equipment data records.
            Dictionary<int, int> skillNums = Pools.GetDict<int, int>();
            try
            {
                EquipGroupSkillConfigCategory.Instance.BuildEquipGroupSkills(equips, skillNums);

                foreach (var skill in skillNums)
                {
                    EquipGroupSkillConfig config = EquipGroupSkillConfigCategory.Instance.Get(skill.Key);
                    if (skill.Value >= config.Need2)
                        RefreshBehave(UnitSkillConfigCategory.Instance.GetSkillKey(config.Skill2));
                    if (skill.Value >= config.Need1)
                        RefreshBehave(UnitSkillConfigCategory.Instance.GetSkillKey(config.Skill1));
                }
            }
            finally
            {
                Pools.Release(skillNums);
            }
        }
        /// <summary>
        /// 刷新模型
        /// </summary>
        public void RefreshModel()
        {
            // Level model first, then shape model, so castle and army shapes override the level
            // model.
            RefreshConfigModel();
            RefreshShapeModel();
        }

        private void RefreshShape()
        {
            // Only battle castles take their attack type from the team's shape config, which
            // overwrites the cached type. Reading IsBattleCastle fills the cache first, so the
            // override is not lost to the one-time fill afterwards.
            if (TeamData == null || !IsBattleCastle)
                return;
            int shape = TeamData.Shape;
            ShapesConfig config = ShapesConfigCategory.Instance.Get(shape);
            if (config != null)
                m_AtkType = config.AtkType;
        }
        public void RefreshConfigModel()
        {
            // Armor, armies and turrets pick their model by quality, and all other units by level.
            bool isRoom = IsArmor || IsArmy || IsTurret;
            int level = isRoom ? Quality : Level;
            DisplayCfg.RefreshConfigModel(level, RefData.Model);
            RefreshShape();
        }
        public virtual void RefreshDress()
        {
        }
        protected void RefreshShapeModel()
        {
            // Lays out castle node widths along the facing direction, where facing right flips the
            // sign. For example, a body offset of 2 facing right gives -2, and an armor 1 wide
            // makes it -3 with ArmorWidth 1.
            if (IsCastle)
            {
                if (IsBattleCastle && !string.IsNullOrEmpty(TeamData.CastleModel))
                    DisplayCfg.RefreshConfigModel(TeamData.CastleModel);
                RefreshShape();
                int direct = IsRight ? -1 : 1;
                DisplayCfg.ArmorWidth = 0;
                // 身体
                var bodyOffset = SingleComponent<CastleHelper>.Instance.GetCastleNodeOffset(CastleModel, CastleInfoType.Body).x;

                DisplayCfg.BodyWidth = bodyOffset * direct;
                UnitData armor = TeamData.GetUnitBySlot(UnitSlot.ArmorPlace);
                if (armor != null)
                {
                    Fix64 width = armor.RefData.BodyWidth;
                    DisplayCfg.BodyWidth += width * direct;
                    DisplayCfg.ArmorWidth = width;
                }
                // 前置
                var middleOffset = SingleComponent<CastleHelper>.Instance.GetCastleNodeOffset(CastleModel, CastleInfoType.Middle).x;
                DisplayCfg.MiddleWidth = middleOffset * direct;
                // 头部
                var headOffset = SingleComponent<CastleHelper>.Instance.GetCastleNodeOffset(CastleModel, CastleInfoType.Head).x;
                DisplayCfg.HeadWidth = headOffset * direct;
                // An equipped bullet extends the head width by its body width in the facing
                // direction.
                UnitData bullet = TeamData.GetUnitBySlot(UnitSlot.BulletPlace);
                if (bullet != null)
                {
                    Fix64 width = bullet.RefData.BodyWidth * direct;
                    DisplayCfg.HeadWidth += width;
                }
            }
            else if (IsMainArmy)
            {
                RefreshArmy();
            }
        }
        /// <summary>
        /// Picks the army's child unit id from the castle's Army node, or from config when that
        /// node is empty. It then creates the shared Child or retargets it, and makes the child's
        /// first skill the army's main skill.
        /// </summary>
        public void RefreshArmy(string castleModel = null)
        {
            if (!IsMainArmy)
                return;
            // With no model passed in, the team's castle model is used, so TeamData must be set.
            if (string.IsNullOrEmpty(castleModel))
                castleModel = TeamData.CastleModel;
            // 编队兵种
            string childModel = SingleComponent<CastleHelper>.Instance.GetCastleNode(castleModel, CastleInfoType.Army);
            bool isSet = !string.IsNullOrEmpty(childModel);
            if (isSet)
                ConfigChild = int.Parse(childModel);
            else
                ConfigChild = RefData.Child;
            if (Child == null)
            {
                Child = Create<CommonUnitData>(this, TeamData);
                Child.Cfg.UnitId = ConfigChild;
                Child.Refresh(false);
            }
            else if (Child.UnitId != ConfigChild)
            {
                // When the child type changes, the previous child's first skill is removed from
                // the army's skills before the new child is refreshed.
                BattleData.Skills?.Remove(Child.RefData.Skills[0]);
                Child.Cfg.UnitId = ConfigChild;
                Child.Refresh(false);
            }
            if (Child.RefData.Skills != null && Child.RefData.Skills.Length > 0)
            {
                int mainSkill = Child.RefData.Skills[0];
                BattleData.UpdateSkills(mainSkill, 1, true);
                MainSkill = mainSkill;
            }
            // When the castle chose the child, the army shows the child's model. Otherwise it uses
            // its own level model.
            if (isSet)
            {
                DisplayCfg.RefreshConfigModel(Child.DisplayCfg.ConfigModel);
            }
            else
                RefreshConfigModel();
        }

        public void SetParent(UnitData unitData)
        {
            ParentData = unitData;
        }

        public virtual UnitData CreateChild(int index)
        {
            return null;
        }
        /// <summary>
        /// Fills a newly created child from this army: a fresh id, the child unit id, a level by
        /// index, quality, AI and advance. The child fights for this army's real camp, then is
        /// refreshed.
        /// </summary>
        protected void OnCreateChild(UnitData child, int index)
        {
            child.SetParent(this);
            UnitDataCfg cfg = child.Cfg;
            cfg.IID = BattleField.IDGenerater.Get();
            cfg.UnitId = ConfigChild;
            cfg.Level = GetChildLevel(index, Level);
            cfg.Quality = Quality;
            cfg.UnitAi = UnitAi;
            cfg.Advance = Cfg.Advance;
            child.RealCamp = RealCamp;
            child.BattleCamp = RealCamp;
            child.Refresh(false);

            // Army children take the parent's final Attack as a special value for their own attack
            // stat.
            if (child.IsChildArmy)
            {
                switch (child.AtkType)
                {
                    case AtkType.Atn:
                        child.BattleData.SetSpecialAttr("Atn", (Fix64)Attack, false);
                        break;
                    case AtkType.Int:
                        child.BattleData.SetSpecialAttr("Int", (Fix64)Attack, false);
                        break;
                }
            }
        }
        /// <summary>
        /// 刷新数量
        /// </summary>
        public void RefreshChildNum()
        {
            // Child count follows castle level, capped at the growth config's maximum. For
            // example, maximum 5 and castle level 3 give 3 now and 4 next. A maximum of zero or a
            // missing config leaves both counts unchanged, and a missing castle counts as level 1.
            int maxNum = GrowConfig?.MaxNum ?? 0;
            int castleLv = TeamData?.Castle?.Level ?? 1;
            if (maxNum > 0)
            {
                ConfigNum = Math.Min(castleLv, maxNum);
                NextNum = Math.Min(castleLv + 1, maxNum);
            }
        }
        /// <summary>
        /// 设置等级
        /// </summary>
        private void SetChildLevel(int level)
        {
            // Changing the shared child's level re-runs only its growth attributes, which keeps
            // the per-index preview loop cheap.
            if (Child.Level == level)
                return;
            Child.Level = level;
            Child.RefreshGrowAttr();
        }
        /// <summary>
        /// 获取等级
        /// </summary>
        public int GetChildLevel(int index, int level)
        {
            // Up to MaxNum levels, every child stays at level 1. Above that, level - Num is spread
            // over the children with the first ones taking the remainder. For example, Num 3 at
            // level 10 (MaxNum 5) gives levels 4, 3 and 3, which add up to 10. Num must be above
            // zero, or the modulo throws DivideByZeroException.
            if (level <= GrowConfig.MaxNum)
                return 1;
            int remainder = level - Num;
            int mod = remainder % Num;
            return remainder / Num + (mod > index ? 1 : 0) + 1;
        }
        /// <summary>
        /// 获取子随机位置
        /// </summary>
        public Vector3 GetChildPos(int index)
        {
            // The position comes from the castle layout for the child index and the config's
            // maximum count.
            return SingleComponent<CastleHelper>.Instance.GetChildPos(CastleModel, IsRight, index, RefData.MaxNum);
        }
        #endregion

        #region 英灵圣物属性和技能
        protected void RefreshHolyItemAttrAndSkill()
        {
            OnRefreshHolyItemAttrAndSkill();
        }

        /// <summary>
        /// 刷新圣物属性和技能
        /// </summary>
        protected virtual void OnRefreshHolyItemAttrAndSkill()
        {

        }

        protected void RefreshHolyItemAttr(int level)
        {
            // The holy item group is cleared and rebuilt from the key and value arrays for the
            // level. Empty keys and zero values are skipped, and each of the rest goes through
            // GlobalAttrHelper as an event-raising attribute change.
            Groups.Clear(GroupTemplateId.Equip_HolyItem);
            AttribCfg attrCfg = AttribCfg.Create();
            attrCfg.AttribType = GroupTemplateId.Equip_HolyItem;
            attrCfg.IsEvent = true;
            var allAttr = HolyItemConfigCategory.Instance.GetAllAttrForLevel(UnitId, level);

            if (allAttr.Item1 != null && allAttr.Item1.Length > 0)
            {
                for (int i = 0; i < allAttr.Item1.Length; i++)
                {
                    string attrKey = allAttr.Item1[i];
                    float value = allAttr.Item2[i];
                    if (!string.IsNullOrEmpty(attrKey) && value != 0)
                    {
                        attrCfg.SubKey = 0;
                        attrCfg.KeyStr = attrKey;
                        attrCfg.Value = Fix64.New(value);
                        SingleComponent<GlobalAttrHelper>.Instance.Invoke(BattleData, attrCfg);
                    }
                }
            }
            // The AttribCfg is reused for every entry and disposed once at the end.
            attrCfg.Dispose();
        }

        protected void RefreshHolyItemCoreAttr(int level)
        {
            // The core group is cleared even when no config exists for the level, so a missing
            // level removes any earlier core bonus.
            Groups.Clear(GroupTemplateId.Equip_HolyItemCore);
            HolyItemResonanceLvConfig config = HolyItemResonanceLvConfigCategory.Instance.Get(level);
            if (config == null)
                return;
            AttribCfg attrCfg = AttribCfg.Create();
            attrCfg.AttribType = GroupTemplateId.Equip_HolyItemCore;
            attrCfg.IsEvent = true;
            var allAttr = config.GetAttrs();
            foreach (var attr in allAttr)
            {
                attrCfg.SubKey = 0;
                attrCfg.KeyStr = attr.Key;
                attrCfg.Value = attr.Value;
                SingleComponent<GlobalAttrHelper>.Instance.Invoke(BattleData, attrCfg);
            }
            attrCfg.Dispose();
        }

        protected void RefreshHolyItemBehaveSkill(int level)
        {
            // An empty skill key for the level adds no behaviour.
            string skillKey = HolyItemConfigCategory.Instance.GetSkillForLevel(UnitId, level);
            if (string.IsNullOrEmpty(skillKey))
                return;
            RefreshBehave(skillKey);
        }
        #endregion

        #region 神殿属性和技能
        protected void RefreshHolyVaultSkill()
        {
            OnRefreshHolyVaultSkill();
        }

        /// <summary>
        /// 刷新神殿技能
        /// </summary>
        protected virtual void OnRefreshHolyVaultSkill()
        {

        }

        protected void RefreshHolyVaultBehaveSkill(int skill)
        {
            // Non-positive skill ids are ignored. Positive ids are used as behaviour keys in
            // string form.
            if (skill <= 0)
                return;
            RefreshBehave(skill.ToString());
        }
        #endregion

        #region 王座属性和技能
        protected void RefreshThroneAttrAndSkill()
        {
            OnRefreshThroneAttrAndSkill();
        }


        public virtual ThroneEns GetThrone()
        {
            return null;
        }
        /// <summary>
        /// 刷新王座属性和技能
        /// </summary>
        protected virtual void OnRefreshThroneAttrAndSkill()
        {

        }

        protected void RefreshThroneAttr(Dictionary<string, Fix64> attrs)
        {
            // The throne group is created if missing and emptied before the new attributes are
            // written, so keys left out of the dictionary disappear.
            AttrGroup group = Groups.GetGroup(GroupTemplateId.Equip_Throne, true);
            group.Clear();
            foreach (var attr in attrs)
            {
                group.SetAttr(attr.Key, attr.Value);
            }
        }

        protected void RefreshThroneBehaveSkill(int throne, int star)
        {
            ThroneConfig config = ThroneConfigCategory.Instance.Get(throne);
            // The star config is chosen by throne quality and star, and its skill level selects
            // the behaviour key.
            ThroneStarConfig starConfig = ThroneStarConfigCategory.Instance.GetConfig(config.Quality, star);
            string key = SingleComponent<ThroneHelper>.Instance.GetSkillKey(config.Skill, starConfig.SkillLv);
            if (string.IsNullOrEmpty(key))
                return;
            RefreshBehave(key);
        }
        #endregion

        #region 星座属性和技能
        protected void RefreshZodiacAttrAndSkill()
        {
            OnRefreshZodiacAttrAndSkill();
        }

        /// <summary>
        /// 刷新星座属性和技能
        /// </summary>
        protected virtual void OnRefreshZodiacAttrAndSkill()
        {

        }

        protected void RefreshZodiacBehaveSkill(int starId, int level)
        {
            ZodiacConfig config = ZodiacConfigCategory.Instance.Get(starId);
            ZodiacAttrConfig attrConfig = ZodiacAttrConfigCategory.Instance.GetConfig(config.Group, level);
            if (string.IsNullOrEmpty(attrConfig.Skill))
                return;
            // The zodiac skill applies only when its condition matches this unit's job or
            // configured unit type.
            if (AttrType.GetEnumType(UnitJob) != (int)attrConfig.Cond &&
                AttrType.GetEnumType(RefData.UnitType) != (int)attrConfig.Cond)
                return;
            RefreshBehave(attrConfig.Skill);
        }
        #endregion


        #region 图鉴
        /// <summary>
        /// 刷新图鉴技能
        /// </summary>
        protected void RefreshCollectionSkill()
        {
            // Explore battles get no collection skills. Emblem, drone and hero spirit refreshes
            // skip Explore the same way.
            if (BattleField.BattleType == BattleType.Explore)
                return;
            OnRefreshCollectionSkill();
        }

        protected virtual void OnRefreshCollectionSkill()
        {
        }

        protected void RefreshCollectionSkill(int group, int level)
        {
            // Unknown collection groups and empty skill keys add nothing.
            CollectionGroupConfig config = CollectionGroupConfigCategory.Instance.GetSkillGroupConfig(group);
            if (config == null)
                return;
            string key = SingleComponent<ThroneHelper>.Instance.GetSkillKey(config.Skill, level);
            if (string.IsNullOrEmpty(key))
                return;
            RefreshBehave(key);
        }
        #endregion

        #region 纹章属性和技能
        protected void RefreshEmbleAttrAndSkill()
        {
            if (BattleField.BattleType == BattleType.Explore)
                return;
            OnRefreshUnitEmblemAttrAndSkill();
        }

        /// <summary>
        /// 刷新纹章属性和技能
        /// </summary>
        protected virtual void OnRefreshUnitEmblemAttrAndSkill()
        {
        }

        protected void RefreshEmblemAttr(EmblemEns emblem)
        {
            if (emblem == null)
                return;
            EmblemConfig config = emblem.GetConfig();
            // Each of the three emblem attributes scales with the emblem's own attribute bonus
            // before the division by 100.
            BattleData.Groups.Refresh(GroupTemplateId.Extp_Emblem, config.Attr1, config.AttrValue1 * (1 + emblem.Attr) / 100);
            BattleData.Groups.Refresh(GroupTemplateId.Extp_Emblem, config.Attr2, config.AttrValue2 * (1 + emblem.Attr) / 100);
            BattleData.Groups.Refresh(GroupTemplateId.Extp_Emblem, config.Attr3, config.AttrValue3 * (1 + emblem.Attr) / 100);
            // A positive emblem CD adds SkillCD in hundredths. For example, a CD of 5 adds 0.05.
            if (emblem.CD > 0)
                BattleData.Groups.Refresh(GroupTemplateId.Extp_Emblem, "SkillCD", emblem.CD / Fix64.hundred);
        }

        protected void RefreshEmbleBehaveSkill(int skill, int level)
        {
            // The emblem skill id, combined with the level, gives the skill key. An empty key adds
            // nothing.
            int skillId = EmblemSkillConfigCategory.Instance.Get(skill).Skill;
            string key = UnitSkillConfigCategory.Instance.GetSkillKey(SkillHelper.GetSkillId(skillId, level));
            if (string.IsNullOrEmpty(key))
                return;
            RefreshBehave(key);
        }
        #endregion

        #region 皮肤刷新
        protected void RefreshDressAttr()
        {
            OnRefreshDressAttr();
        }

        protected virtual void OnRefreshDressAttr()
        {
        }
        //获取指定皮肤索引
        protected int GetRecordDressIndex()
        {
            // Returns -1 when the team has no dress data, and 0 when this unit has no entry in it.
            DData dressData = TeamData?.Data?.Query<DData>("DressData");
            return dressData?.QueryInt(UnitId.ToString(), 0) ?? -1;
        }
        //获取指定皮肤配置
        protected DData GetRecordDressInfos()
        {
            // Returns null for missing or empty dress info, so callers test a single null case.
            DData dressInfos = TeamData?.Data?.Query<DData>("DressInfos");
            if (dressInfos == null || dressInfos.Count <= 0)
                return null;
            return dressInfos;
        }
        //应用皮肤模型
        protected void ApplyDressModel(int dressIndex)
        {
            // Any non-zero index, -1 included, asks the dress table for a model. Zero restores the
            // recorded model, but only for heroes.
            if (dressIndex != 0)
            {
                DisplayCfg.RefreshConfigModel(UnitDressConfigCategory.Instance.GetDressModel(UnitId, dressIndex, Model));
            }
            else if (IsHero)
            {
                DisplayCfg.RefreshConfigModel(DisplayCfg.RecordModel);
            }
        }
        /// <summary>
        /// 刷新时装属性
        /// </summary>
        protected void RefreshDressAttrBy(Func<int, bool> hasDress)
        {
            // The dress group is cleared first, so a missing team, callback or config leaves no
            // dress bonus behind. Attributes from every owned dress are summed in a pooled
            // dictionary, which is always released.
            Groups.Clear(GroupTemplateId.Equip_Dress);
            if (TeamData == null || hasDress == null)
                return;

            List<UnitDressConfig> configs = UnitDressConfigCategory.Instance.GetUnitDress(UnitId);
            if (configs == null)
                return;
            Dictionary<string, Fix64> attrs = Pools.GetDict<string, Fix64>();
            try
            {
                foreach (UnitDressConfig config in configs)
                {
                    if (hasDress.Invoke(config.SaveKey))
                        config.AppendWearAdd(attrs);
                }
                RefreshDressAttrData(attrs);
            }
            finally
            {
                Pools.Release(attrs);
            }
        }
        /// <summary>
        /// Replaces the whole dress group with the given attributes. Null leaves the group empty.
        /// </summary>
        protected void RefreshDressAttrData(Dictionary<string, Fix64> attrs)
        {
            AttrGroup group = Groups.GetGroup(GroupTemplateId.Equip_Dress, true);
            group.Clear();
            if (attrs == null)
                return;
            foreach (var attr in attrs)
            {
                group.SetAttr(attr.Key, attr.Value);
            }
        }
        #endregion

        #region 觉醒属性
        protected void RefreshAwakenAttr()
        {
            OnRefreshAwakenAttr();
        }

        protected void OnRefreshAwakenAttr()
        {
            // Awakening writes flat Hp, Atk and Defend from BassValue entries 0 to 2, plus one
            // shared percentage for attack, defence and HP. A job attribute is then added to an
            // existing key or inserted as a new one.
            Groups.Clear(GroupTemplateId.Equip_Awaken);
            UnitAwakenHeroConfig config = UnitAwakenHeroConfigCategory.Instance.GetCongfig(UnitId, Awaken);
            Dictionary<string, Fix64> attrs = Pools.GetDict<string, Fix64>();
            try
            {
                if (config != null)
                {
                    attrs.Add("Hp", (Fix64)config.BassValue[0]);
                    attrs.Add("Atk", (Fix64)config.BassValue[1]);
                    attrs.Add("Defend", (Fix64)config.BassValue[2]);
                    attrs.Add("G_AtkPercent", (Fix64)config.BassPer);
                    attrs.Add("G_DefPercent", (Fix64)config.BassPer);
                    attrs.Add("G_HpPercent", (Fix64)config.BassPer);
                }
                // The job bonus is read from its own config lookup and applies even when the base
                // awakening config is missing.
                UnitAwakenHeroConfig craConfig = UnitAwakenHeroConfigCategory.Instance.GetJobConfig(UnitId, Awaken);
                if (craConfig != null && !string.IsNullOrEmpty(craConfig.JobAttr))
                {
                    if (attrs.ContainsKey(craConfig.JobAttr))
                    {
                        attrs[craConfig.JobAttr] += craConfig.JobValue;
                    }
                    else
                    {
                        attrs.Add(craConfig.JobAttr, (Fix64)craConfig.JobValue);
                    }
                }
                RefreshAwakenAttrData(attrs);
            }
            finally
            {
                Pools.Release(attrs);
            }
        }
        protected void RefreshAwakenAttrData(Dictionary<string, Fix64> attrs)
        {
            // The awakening group is always emptied first, so null attributes leave it empty.
            AttrGroup group = Groups.GetGroup(GroupTemplateId.Equip_Awaken, true);
            group.Clear();
            if (attrs == null)
                return;
            foreach (var attr in attrs)
            {
                group.SetAttr(attr.Key, attr.Value);
            }
        }
        #endregion

        #region 灵境链接属性
        protected void RefreshSpiritRealmLinkAttr()
        {
            OnRefreshSpiritRealmLinkAttrData();
        }

        /// <summary>
        /// 刷新灵境链接属性
        /// </summary>
        protected virtual void OnRefreshSpiritRealmLinkAttrData()
        {

        }

        protected void RefreshSpiritRealmLinkAttrData(Dictionary<string, Fix64> attrs = null)
        {
            // The link group is cleared first. It stays empty unless the unit has a positive link
            // quality and a linked unit with a config.
            AttrGroup group = Groups.GetGroup(GroupTemplateId.Equip_SpiritRealmLink, true);
            group.Clear();
            if (SpiritRealmLinkQuality <= 0 || Cfg.SpiritRealmLinkUnitId <= 0)
                return;
            UnitConfig unit = UnitConfigCategory.Instance.Get(Cfg.SpiritRealmLinkUnitId);
            if (unit == null)
                return;
            SpiritRealmLinkAttrConfig config = SpiritRealmLinkAttrConfigCategory.Instance.GetConfig(unit.GetUnitForce(), SpiritRealmLinkQuality);
            int count = config?.StarBuff1?.Length ?? 0;
            for (int i = 0; i < count; i++)
            {
                string attrKey = config.StarBuff1[i];
                if (string.IsNullOrEmpty(attrKey))
                    continue;
                // Integer attributes take the star value as it is, and others take it divided by
                // 100. A missing value slot gives zero.
                bool isFloat = SingleComponent<GlobalAttrHelper>.Instance.GetAttrIsInt(attrKey);
                Fix64 value = config.StarValue1 != null && i < config.StarValue1.Length ?
                    (isFloat ? config.StarValue1[i] : config.StarValue1[i] / Fix64.hundred) : Fix64.zero;
                group.SetAttr(attrKey, value);
            }
        }
        #endregion


        #region 无人机
        /// <summary>
        /// 刷新无人机
        /// </summary>
        protected void RefreshDroneSkill()
        {
            if (BattleField.BattleType == BattleType.Explore)
                return;
            OnRefreshDroneSkill();
        }

        protected virtual void OnRefreshDroneSkill()
        {
        }

        protected void RefreshDroneSkill(int starId, int level)
        {
            // The drone config for the star id and level supplies the behaviour id, used in string
            // form.
            DroneStarConfig config = DroneStarConfigCategory.Instance.GetConfig(starId, level);
            RefreshBehave(config.Skill.ToString());
        }
        #endregion

        #region 英灵精灵
        /// <summary>
        /// 刷新英灵精灵技能
        /// </summary>
        protected void RefreshHeroSpiritSkill()
        {
            if (BattleField.BattleType == BattleType.Explore)
                return;
            OnRefreshHeroSpiritSkill();
        }

        protected virtual void OnRefreshHeroSpiritSkill()
        {
        }

        #endregion

        #region 时间
        /// <summary>
        /// 时间增长属性获取
        /// </summary>
        public long GetTotalLong(UnitAttribute attribute)
        {
            // Convenience overload that throws away the next-level preview.
            long next = 0;
            return GetTotalLong(attribute, ref next);
        }

        /// <summary>
        /// Returns the current total of an attribute and, through nextValue, how it changes at the
        /// next level. Armies add up their children by moving the shared Child through each index,
        /// so Child is left at the last index's level afterwards.
        /// </summary>
        public long GetTotalLong(UnitAttribute attribute, ref long nextValue)
        {
            int curCount = 0;
            int nextCount = 0;
            long curValue = GetLong(attribute);
            // The unit's own value counts toward the average only when it is non-zero. Army shells
            // with no stats of their own therefore do not pull the average down.
            if (curValue != 0)
            {
                curCount++;
                nextCount++;
            }
            nextValue = GetNextLong(attribute);
            if (Child != null)
            {
                // Armies report crit from the army itself, not from its children.
                if (attribute == UnitAttribute.Crit)
                    return curValue;
                for (int i = 0; i < Num; i++)
                {
                    SetChildLevel(GetChildLevel(i, Level));
                    curCount++;
                    nextCount++;
                    if (attribute == UnitAttribute.Power)
                    {
                        // For power, each child contributes its attack times the power weight of
                        // "Atk", truncated to an integer.
                        long atkValue = Child.GetLong(UnitAttribute.Atk);
                        Fix64 atkPower = AttrPowerConfigCategory.Instance.GetAttrPower("Atk");
                        curValue += (atkValue * atkPower).int_value;
                    }
                    else
                    {
                        long curChildValue = Child.GetLong(attribute);
                        curValue += curChildValue;
                    }
                    // When the child at this index gains a level at the next parent level, its
                    // growth is added to the preview. Otherwise its current value is added only
                    // for Num and for attributes ordered after BaseAll.
                    if (Child.Level != GetChildLevel(i, Level + 1))
                    {
                        nextValue += Child.GetNextLong(attribute);
                    }
                    else if (attribute == UnitAttribute.Num || attribute > UnitAttribute.BaseAll)
                    {
                        long curChildValue = Child.GetLong(attribute);
                        nextValue += curChildValue;
                    }
                }
                // Children added at the next level contribute their current values to the preview.
                if (NextNum != Num)
                {
                    for (int i = Num; i < NextNum; i++)
                    {
                        nextCount++;
                        SetChildLevel(GetChildLevel(i, Level));
                        long curChildValue = Child.GetLong(attribute);
                        nextValue += curChildValue;
                    }
                }
            }
            // Counts are at least 1, so the averages below never divide by zero.
            curCount = UnityEngine.Mathf.Max(curCount, 1);
            nextCount = UnityEngine.Mathf.Max(nextCount, 1);
            switch (attribute)
            {
                default:
                    if (attribute == UnitAttribute.Power)
                    {
                        nextValue = 0;
                        break;
                    }
                    // Most attributes become averages, and next becomes the difference between the
                    // next and current averages. For example, three children with Def 50 each and
                    // an army Def of 0 give 150 / 3 = 50.
                    nextValue = nextValue / nextCount - curValue / curCount;
                    curValue /= curCount;
                    break;
                case UnitAttribute.Num:
                    // For Num the preview becomes the count difference, such as 4 - 3 = 1.
                    nextValue -= curValue;
                    break;
                // Hp and attack keep their summed current value, and their preview stays the raw
                // growth total, which is already a difference.
                case UnitAttribute.Hp:
                case UnitAttribute.Atk:
                case UnitAttribute.Atn:
                case UnitAttribute.Int:
                    break;
            }
            return curValue;
        }

        public Fix64 GetTotalFloat(UnitAttribute attribute, ref Fix64 nextValue)
        {
            Fix64 curValue = GetDouble(attribute);
            nextValue = GetNextDouble(attribute);
            return curValue;
        }
        /// <summary>
        /// Integer view of an attribute. Atn and Int return zero unless they match the unit's
        /// attack type, so only the relevant attack stat shows.
        /// </summary>
        public long GetLong(UnitAttribute attribute)
        {
            switch (attribute)
            {
                case UnitAttribute.Hp:
                    return Hp;
                case UnitAttribute.Atk:
                    return Attack;
                case UnitAttribute.BaseAtk:
                    return BaseAttack;
                case UnitAttribute.Num:
                    return Num;
                case UnitAttribute.Power:
                    return Power.Power;
                case UnitAttribute.Catapult:
                    return Catapult;
                case UnitAttribute.Atn:
                    {
                        if (AtkType == AtkType.Int || AtkType == AtkType.None)
                            return 0;
                        return GetAttack(AtkType.Atn);
                    }
                case UnitAttribute.Int:
                    {
                        if (AtkType == AtkType.Atn || AtkType == AtkType.None)
                            return 0;
                        return GetAttack(AtkType.Int);
                    }
                case UnitAttribute.Def:
                    return Def;
                case UnitAttribute.Res:
                    return Res;
            }
            return 0;
        }

        /// <summary>
        /// Fixed-point view of an attribute for display and comparison. Unknown attributes return
        /// zero.
        /// </summary>
        public Fix64 GetDouble(UnitAttribute attribute)
        {
            switch (attribute)
            {
                case UnitAttribute.AtnReduce:
                    // Type-specific reduction is shown together with the general DamageReduce.
                    return AtnReduce + DamageReduce;
                case UnitAttribute.IntReduce:
                    return IntReduce + DamageReduce;
                case UnitAttribute.Damage:
                    return DamagePercent;
                case UnitAttribute.DamageAppend:
                    return DamageAppend;
                case UnitAttribute.DamageReduce:
                    return DamageReduce;
                case UnitAttribute.Speed:
                    return Speed;
                case UnitAttribute.AtkSpeed:
                    return AtkSpeed;
                case UnitAttribute.AtkArea:
                    return AtkArea;
                case UnitAttribute.AtkCount:
                    return AtkCount;
                case UnitAttribute.SputArea:
                    return SputArea;
                case UnitAttribute.SputDamage:
                    return SputDamage;
                case UnitAttribute.CritDamage:
                    return CritDamage;
                case UnitAttribute.SkillCD:
                    Fix64 ability = Fix64.zero;
                    // When the main skill is a passive, MinSkillCD is shown. Otherwise the SkillCD
                    // attribute is shown, and both are clamped to the 0 to 0.45 range used by
                    // GetSkillCD.
                    UnitSkillConfig config = UnitSkillConfigCategory.Instance.GetSkill(MainSkill);
                    if (config != null && config.SkillReleaseType == SkillReleaseType.MainPassive)
                        ability = Ability.GetAbilityValue(AbilityTag.MinSkillCD);
                    else
                        ability = UnitAttr.Get("SkillCD");
                    if (ability < 0)
                        ability = Fix64.zero;
                    else if (ability.flt_value > 0.45f)
                        ability = Fix64.New(0.45f);
                    return ability;
                case UnitAttribute.Resilient:
                    return Resilient;
                case UnitAttribute.Crit:
                    return Crit;
                case UnitAttribute.CritResist:
                    return CritResist;
                case UnitAttribute.LifeTime:
                    return LifeTime;
                case UnitAttribute.ToLandDamage:
                    return GetSiteDamage(1);
                case UnitAttribute.ToAirDamage:
                    return GetSiteDamage(2);
                case UnitAttribute.BossDamage:
                    return BossDamage;
                case UnitAttribute.DodgeValue:
                    return DodgeValue;
                case UnitAttribute.HitValue:
                    return HitValue;
                case UnitAttribute.DefThrough:
                    return GetDefendThrough(AtkType.Atn);
                case UnitAttribute.ResThrough:
                    return GetDefendThrough(AtkType.Int);
                case UnitAttribute.CureTarget:
                    return CureTarget;
                case UnitAttribute.ShieldPercent:
                    return ShieldPercent;
                case UnitAttribute.SummonStrengthen:
                    return SummonStrengthen;
                case UnitAttribute.Block:
                    return Block;
                case UnitAttribute.BreakBlock:
                    return BreakBlock;
                case UnitAttribute.BossDamageDec:
                    return BossDamageDec;
                case UnitAttribute.ToLandDamageReduce:
                    return ToLandDamageReduce;
                case UnitAttribute.ToAirDamageReduce:
                    return ToAirDamageReduce;
                case UnitAttribute.Cure:
                    return UnitAttr.Get("Cure");
                case UnitAttribute.BlockReduce:
                    // Adds the global block reduction, configured in percent, to the unit's own
                    // value.
                    return UnitAttr.Get("BlockReduce") + CommonConfig.BlockReduce / (Fix64)100;
                case UnitAttribute.PlayerDamage:
                    return PlayerDamage;
                case UnitAttribute.PlayerDamageDec:
                    return PlayerDamageDec;
                case UnitAttribute.ToAbnormalDamage:
                    return ToAbnormalDamage;
                case UnitAttribute.AbnormalDamageReduce:
                    return AbnormalDamageReduce;
                case UnitAttribute.FinalDamageEx:
                    return UnitAttr.Get("FinalDamageEx");
                case UnitAttribute.FinalDamageReduceEx:
                    return UnitAttr.Get("FinalDamageReduceEx");
                case UnitAttribute.FinalCureEx:
                    return UnitAttr.Get("FinalCureEx");
                case UnitAttribute.FinalCureDecEx:
                    return UnitAttr.Get("FinalCureDecEx");
                case UnitAttribute.FinalShieldEx:
                    return UnitAttr.Get("FinalShieldEx");
                case UnitAttribute.FinalShieldDecEx:
                    return UnitAttr.Get("FinalShieldDecEx");
                case UnitAttribute.SummonerToDamage:
                    return SummonerToDamage;
                case UnitAttribute.MageToDamage:
                    return MageToDamage;
                case UnitAttribute.ArcherToDamage:
                    return ArcherToDamage;
                case UnitAttribute.SupplyToDamage:
                    return SupplyToDamage;
                case UnitAttribute.SummonerFromReduce:
                    return SummonerFromReduce;
                case UnitAttribute.MageFromReduce:
                    return MageFromReduce;
                case UnitAttribute.ArcherFromReduce:
                    return ArcherFromReduce;
                case UnitAttribute.SupplyFromReduce:
                    return SupplyFromReduce;
            }
            return Fix64.zero;
        }

        /// <summary>
        /// Next-level deltas for integer attributes. Castles show no HP growth, Num returns the
        /// next child count, and Power returns the current power.
        /// </summary>
        private long GetNextLong(UnitAttribute attribute)
        {
            switch (attribute)
            {
                case UnitAttribute.Hp:
                    if (IsCastle)
                        return 0;
                    return GetAttrGrow("Hp").int_value;
                case UnitAttribute.Atk:
                    return GetAttrGrow("Atn").int_value;
                case UnitAttribute.Num:
                    return NextNum;
                case UnitAttribute.Crit:
                    return 0;
                case UnitAttribute.Power:
                    return Power.Power;
                case UnitAttribute.Atn:
                    return GetAttrGrow("Atn").int_value;
                case UnitAttribute.Int:
                    return GetAttrGrow("Int").int_value;
                case UnitAttribute.Def:
                    return GetAttrGrow("Def").int_value;
                case UnitAttribute.Res:
                    return GetAttrGrow("Res").int_value;
            }
            return 0;
        }

        private Fix64 GetNextDouble(UnitAttribute attribute)
        {
            return Fix64.zero;
        }

        /// <summary>
        /// Guards and chargers step to the next growth factor row, which may change level or level
        /// step. Other units compare level + 1 at the same step against the current value.
        /// </summary>
        private Fix64 GetAttrGrow(string type)
        {
            if (IsGuard || IsCharger)
            {
                UnitGrowFactorConfig nextConfig = UnitGrowFactorConfigCategory.Instance.GetNextConfig(Level, LevelStep);
                return GetConfigAttr(type, nextConfig.Level, nextConfig.LevelStep) - GetConfigAttr(type);
            }
            return GetConfigAttr(type, Level + 1) - GetConfigAttr(type);
        }
        #endregion


        #region 同步刷新
        /// <summary>
        /// Reports attribute values in the form used for syncing. CritDamage removes the 2 added by
        /// the CritDamage property, so an attribute of 0.5 with no buff syncs as 0.5. Unknown keys
        /// return one.
        /// </summary>
        public Fix64 GetAttrValue(string type)
        {
            Fix64 value = Fix64.one;
            switch (type)
            {
                case "Hp":
                    value = Hp;
                    break;
                case "Def":
                    value = Def;
                    break;
                case "Res":
                    value = Res;
                    break;
                case "Crit":
                    value = Crit;
                    break;
                case "CritDamage":
                    value = CritDamage - Fix64.one - 1;
                    break;
                case "AtkSpeed":
                    value = AtkSpeed;
                    break;
                case "HitValue":
                    value = HitValue;
                    break;
                case "DodgeValue":
                    value = DodgeValue;
                    break;
            }
            return value;
        }

        /// <summary>
        /// Maps a stat to its summon extension attribute. Unmapped stats return one.
        /// </summary>
        public Fix64 GetSummonExAttrValue(string type)
        {
            Fix64 value = Fix64.one;
            string attr = string.Empty;
            switch (type)
            {
                case "Damage":
                    attr = "SummonDamageEx";
                    break;
                case "Hp":
                    attr = "SummonHpPercentEx";
                    break;
                case "Def":
                    attr = "SummonDefPercentEx";
                    break;
                case "Res":
                    attr = "SummonResPercentEx";
                    break;
            }
            if (!string.IsNullOrEmpty(attr))
            {
                value = UnitAttr.Get(attr);
            }
            return value;
        }
        #endregion

        /// <summary>
        /// Damage scaling factor, returned to one on every Reset.
        /// </summary>
        public Fix64 DamageWeaken { get; set; } = Fix64.one;

        /// <summary>
        /// 加载
        /// </summary>
        public virtual void Awake(TeamData team)
        {
            // The battle is set before OnInit and the team is stored afterwards. Team group
            // changes are subscribed under the same battle-type test that OnDisposed uses to
            // unsubscribe. Enemy-side units start facing right.
            SetBattle(team.BattleField);
            OnInit();
            m_TeamData = team;
            if (m_TeamData != null && m_TeamData.BattleType != BattleType.None && m_TeamData.BattleType != BattleType.Explore)
            {
                m_TeamData.OnGroupChgAction += OnTeamGroupChange;
            }
            RealCamp = BattleCamp = team == null ? BattleCamp.Player : team.BattleCamp;
            IsRight = IsRightNow = IsEnemy;
            Initialize();
        }
        public virtual void Awake(TeamData team, DData data)
        {
            // Full construction: bind to the team, then refresh from the saved data.
            Awake(team);
            Refresh(data);
        }

        /// <summary>
        /// Unsubscribes under the same conditions used in Awake and disposes every object this unit
        /// owns. IsFixed is cleared so that a reused instance recomputes its flags.
        /// </summary>
        protected override void OnDisposed()
        {
            if (m_TeamData != null && !m_TeamData.IsDisposed &&
                m_TeamData.BattleType != BattleType.None && m_TeamData.BattleType != BattleType.Explore)
            {
                m_TeamData.OnGroupChgAction -= OnTeamGroupChange;
            }
            m_TeamData = null;
            if (BattleData != null)
            {
                BattleData.Dispose();
                BattleData = null;
            }
            if (UnitAttr != null)
            {
                UnitAttr.Dispose();
                UnitAttr = null;
            }
            if (Ability != null)
            {
                Ability.Dispose();
                Ability = null;
            }
            if (Groups != null)
            {
                Groups.Dispose();
                Groups = null;
            }
            if (Power != null)
            {
                Power.Dispose();
                Power = null;
            }

            Direct = 0;
            ParentData = null;
            AnimKey = null;
            HitAnimKey = null;
            Child?.Dispose();
            Child = null;
            Cfg.Dispose();
            Cfg = null;
            DisplayCfg.Dispose();
            DisplayCfg = null;
            Shield.Dispose();
            Shield = null;
            SubUnit = null;
            IsFixed = false;
        }
        /// <summary>
        /// 绑定初始值
        /// </summary>
        protected virtual void Initialize()
        {
            //数据类型
            FixedDataType();
            // Cfg, Ability, Groups and Power are created here. Groups is given OnGroupChange, so
            // every group write updates UnitAttr.
            Cfg = UnitDataCfg.Create();
            Ability = new CharacterAbility(this);
            Groups = AttrGroups.Create(OnGroupChange);
            Power = PowerModifiableValue.Create();
            IsSummon = false;
            RegisterEvents();
        }

        /// <summary>
        /// Team attribute changes go straight into the unit's UnitAttr.
        /// </summary>
        protected virtual void OnTeamGroupChange(string attr, PropertyValue value)
        {
            UnitAttr.Refresh(attr, value);
        }
        /// <summary>
        /// 刷新属性组
        /// </summary>
        private void RefreshAttributes()
        {
            // Seeds the growth group from the unit config. Crit, Block and BreakBlock are stored
            // in percent in config and divided by 100, and close-range units add their body width
            // to attack range.
            Groups.Refresh(GroupTemplateId.Grow_Attr, (group) =>
            {
                SetEnsureGroupAttr(group, "Hp", RefData.Hp);
                SetEnsureGroupAttr(group, "Atn", RefData.Atn);
                SetEnsureGroupAttr(group, "Def", RefData.Def);

                SetEnsureGroupAttr(group, "Int", RefData.Int);
                SetEnsureGroupAttr(group, "Res", RefData.Res);

                SetEnsureGroupAttr(group, "Speed", RefData.Speed);
                SetEnsureGroupAttr(group, "AtkSpeed", RefData.AtkSpeed);
                SetEnsureGroupAttr(group, "Crit", RefData.Crit / 100);
                SetEnsureGroupAttr(group, "Block", RefData.Block / 100);
                SetEnsureGroupAttr(group, "BreakBlock", RefData.BreakBlock / 100);
                SetEnsureGroupAttr(group, "AtkArea", RefData.AtkArea + (IsClose ? RefData.BodyWidth : (Fix64)0));
                SetEnsureGroupAttr(group, "AtkCount", RefData.AtkCount);
                SetEnsureGroupAttr(group, "AtkWave", RefData.AtkWave);
                SetEnsureGroupAttr(group, "SputArea", RefData.SputArea);
                SetEnsureGroupAttr(group, "SputDamage", RefData.SputDamage);
                SetEnsureGroupAttr(group, "HitSputArea", RefData.HitSputArea);
                SetEnsureGroupAttr(group, "HitSputDamage", RefData.HitSputDamage);
                SetEnsureGroupAttr(group, "HitValue", RefData.HitValue);
                SetEnsureGroupAttr(group, "DodgeValue", RefData.DodgeValue);
                SetEnsureGroupAttr(group, "FinalSkillHurt", Fix64.one);
                SetEnsureGroupAttr(group, "FinalDamage", Fix64.one);
                // Every float attribute not yet known to UnitAttr is created at zero, so later
                // lookups and freezes find an entry.
                for (int i = 0; i < FixedFloatBattleAttrList.Count; i++)
                {
                    string attrKey = FixedFloatBattleAttrList[i];
                    if (!UnitAttr.CheckAttr(attrKey))
                        SetEnsureGroupAttr(group, attrKey, Fix64.zero);
                }
            });
            // Power is rebuilt from scratch after the base attributes are in place.
            Power.Clear();
            RefreshPower();
        }

        /// <summary>
        /// 刷新守护繁星属性组
        /// </summary>
        private void RefreshHomeGuardAttributes()
        {
            // Home guard version of the seeding. HP and the active attack stat come from the
            // quality table, the other stat and both defences start at zero, and the rest matches
            // RefreshAttributes.
            Groups.Refresh(GroupTemplateId.Grow_Attr, (group) =>
            {
                HomeGuardAttrConfig config = HomeGuardAttrConfigCategory.Instance.GetConfig(Quality);
                int value = config?.StartAtk ?? 0;
                SetEnsureGroupAttr(group, "Hp", config?.StartHp ?? 0);
                SetEnsureGroupAttr(group, "Atn", AtkType == AtkType.Atn ? value : 0);
                SetEnsureGroupAttr(group, "Def", 0);
                SetEnsureGroupAttr(group, "Int", AtkType == AtkType.Int ? value : 0);
                SetEnsureGroupAttr(group, "Res", 0);

                SetEnsureGroupAttr(group, "Speed", RefData.Speed);
                SetEnsureGroupAttr(group, "AtkSpeed", RefData.AtkSpeed);
                SetEnsureGroupAttr(group, "Crit", RefData.Crit / 100);
                SetEnsureGroupAttr(group, "Block", RefData.Block / 100);
                SetEnsureGroupAttr(group, "BreakBlock", RefData.BreakBlock / 100);
                SetEnsureGroupAttr(group, "AtkArea", RefData.AtkArea + (IsClose ? RefData.BodyWidth : (Fix64)0));
                SetEnsureGroupAttr(group, "AtkCount", RefData.AtkCount);
                SetEnsureGroupAttr(group, "AtkWave", RefData.AtkWave);
                SetEnsureGroupAttr(group, "SputArea", RefData.SputArea);
                SetEnsureGroupAttr(group, "SputDamage", RefData.SputDamage);
                SetEnsureGroupAttr(group, "HitSputArea", RefData.HitSputArea);
                SetEnsureGroupAttr(group, "HitSputDamage", RefData.HitSputDamage);
                SetEnsureGroupAttr(group, "HitValue", RefData.HitValue);
                SetEnsureGroupAttr(group, "DodgeValue", RefData.DodgeValue);
                for (int i = 0; i < FixedFloatBattleAttrList.Count; i++)
                {
                    string attrKey = FixedFloatBattleAttrList[i];
                    if (!UnitAttr.CheckAttr(attrKey))
                        SetEnsureGroupAttr(group, attrKey, Fix64.zero);
                }
            });
            Power.Clear();
            RefreshPower();
        }

        /// <summary>
        /// Writes the group value and, for an attribute UnitAttr does not have yet, pushes it in
        /// directly.
        /// </summary>
        private void SetEnsureGroupAttr(AttrGroup group, string attr, Fix64 value)
        {
            group.SetAttr(attr, value);
            if (!UnitAttr.CheckAttr(attr))
                UnitAttr.Refresh(attr, group.GetPValue(attr));
        }

        /// <summary>
        /// 刷新战力
        /// </summary>
        private void RefreshPower()
        {
            // Adds weighted base attributes for the unit type into Power. "Defend" is skipped and
            // "Atk" uses Int or Atn according to the attack type.
            List<(string, Fix64)> attrs = AttrPowerConfigCategory.Instance.GetAttrs(RefData.UnitType);
            if (attrs == null || attrs.Count <= 0)
                return;
            foreach (var pair in attrs)
            {
                BaseAttr baseAttr = null;
                switch (pair.Item1)
                {
                    case "Defend":
                        continue;
                    case "Atk":
                        {
                            baseAttr = UnitAttr.GetBaseAttr(AtkType == AtkType.Int ? "Int" : "Atn");
                        }
                        break;
                    default:
                        baseAttr = UnitAttr.GetBaseAttr(pair.Item1);
                        break;
                }

                // A missing base attribute is logged and still passed on to RefreshPower.
                if (baseAttr == null)
                    Log.Error($"不存在属性：{pair}");

                Power.RefreshPower(baseAttr, pair.Item2);
            }
        }
        protected void OnGroupChange(string attr, PropertyValue value)
        {
            UnitAttr.Refresh(attr, value);
        }

        protected void Reset()
        {
            // New display, shield and battle data come first, so everything below works on fresh
            // ancillary objects. Transient battle state is then cleared and the shared Child is
            // disposed.
            RefreshAncillaryData(true);
            MasterSkill = 0;
            MasterID = 0;
            MasterSkill = 0;
            MutinyID = 0;
            MutinyDamage = 0;
            MutinyOverAction = null;
            Invincible = false;
            ArrowPrefab = null;
            MainSkill = 0;
            InterruptAttack = false;
            TempCostHp = 0;
            LastAttackIID = 0;
            DamageWeaken = Fix64.one;
            Child?.Dispose();
            Child = null;
        }
        protected virtual void RegisterEvents()
        {
        }

        /// <summary>
        /// BattleData is always replaced and bound to the unit's groups. Display and shield data
        /// are replaced only on a full reset.
        /// </summary>
        protected void RefreshAncillaryData(bool isReset)
        {
            if (isReset)
            {
                DisplayCfg?.Dispose();
                DisplayCfg = UnitDisplayData.Create();
                Shield?.Dispose();
                Shield = UnitShieldData.Create(this);
            }
            BattleData?.Dispose();
            BattleData = ETHotfix.BattleData.Create(this, true);
            BattleData.BindAttribGroup(Groups);
        }

        /// <summary>
        /// Factory for unit data. With data it runs the full Awake and Refresh, with only a team it
        /// just binds. With neither it logs an error and returns an instance that was never
        /// awakened.
        /// </summary>
        public static K Create<K>(Component parent, TeamData team = null, DData data = null) where K : UnitData, new()
        {
            K unit = new K();
            if (parent != null)
                unit.Parent = parent;
            if (data != null)
                unit.Awake(team, data);
            else if (team != null)
                unit.Awake(team);
            else
                Log.Error($"创建了错误的单位数据类型 {typeof(K)}");
            return unit;
        }

        /// <summary>
        /// 固定属性集
        /// </summary>
        public static List<string> FixedBattleAttrList = new List<string>() { "Hp", "Atn",
            "Int", "Def", "Res"};

        /// <summary>
        /// Attributes seeded at zero when missing, and frozen into group 30 by FixedBattleAttr
        /// together with the integer list above. Both lists are static and shared by every unit.
        /// </summary>
        public static List<string> FixedFloatBattleAttrList = new List<string>() { "Crit", "CritResist", "CritDamage",
            "HitValue", "DodgeValue", "Block", "BreakBlock", "Damage",
            "DamageReduce", "AtnReduce", "IntReduce", "CureTarget",
            "Cure", "ShieldTarget", "ShieldPercent", "SummonStrengthen",
            "SkillCD", "LadderDamage", "DefThrough", "ResThrough", "ToLandDamage",
            "ToAirDamage", "BossDamage", "ToLandDamageReduce", "ToAirDamageReduce", "BossDamageDec",
             "PlayerDamage", "PlayerDamageDec", "ToAbnormalDamage", "AbnormalDamageReduce",
             "SummonerToDamage", "MageToDamage", "ArcherToDamage", "SupplyToDamage", "SummonerFromReduce",
             "MageFromReduce", "ArcherFromReduce", "SupplyFromReduce",
             "FinalDamageEx", "FinalDamageReduceEx", "FinalCureEx", "FinalCureDecEx", "FinalShieldEx", "FinalShieldDecEx"
        };
    }
}
