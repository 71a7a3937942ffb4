/*
 * Lists string constants that name skill settings, plus one string that names a skill feature.
 * Each text equals its constant's name, and nothing here keeps state or runs. Because they are
 * const, a changed text affects only code compiled afterwards. Some texts match texts in the buff
 * and unit constant classes, and many share prefixes, so whole-string comparison is what keeps
 * them distinct.
 */
namespace ETHotfix
{
    /// <summary>
    /// 技能常用数据Key
    /// </summary>
    public class SkillDataField
    {
        /// <summary>
        /// Prop is a prefix of PropGuaranteed and sits inside CommonProp, CommonPropGuaranteed,
        /// RelativeProp and RelativeProp2. A StartsWith or Contains check on Prop would match far
        /// more than this one entry.
        /// </summary>
        public const string Prop                      = "Prop";
        public const string PropGuaranteed            = "PropGuaranteed";
        public const string CommonProp                = "CommonProp";
        public const string CommonPropGuaranteed      = "CommonPropGuaranteed";
        public const string RelativeProp              = "RelativeProp";
        /// <summary>
        /// RelativeProp2 differs from RelativeProp only by its trailing 2, and RelativeProp is its
        /// prefix.
        /// </summary>
        public const string RelativeProp2             = "RelativeProp2";
        /// <summary>
        /// SummonSkill appears inside IsSummonSkill, AddSummonSkill and CheckSummonSkill further
        /// down.
        /// </summary>
        public const string SummonSkill               = "SummonSkill";

        public const string TankDamage                = "TankDamage";
        /// <summary>
        /// 魔法的路径
        /// </summary>
        public const string MagicPath                 = "MagicPath";
        /// <summary>
        /// SelfMagicPath and TargetMagicPath both end with MagicPath, so an EndsWith check on
        /// MagicPath matches all three.
        /// </summary>
        public const string SelfMagicPath             = "SelfMagicPath";
        public const string TargetMagicPath           = "TargetMagicPath";
        /// <summary>
        /// 是否没有主要效果，如任意随机几个目标，则没有主要目标，每个目标随机buff
        /// </summary>
        public const string NoMainEffect              = "NoMainEffect";
        public const string SameSkillDec              = "SameSkillDec";
        public const string CustomRelative            = "CustomRelative";

        public const string CheckLowHpLimit           = "CheckLowHpLimit";
        public const string IsSummonSkill             = "IsSummonSkill";
        public const string SubTriggerType            = "SubTriggerType";
        /// <summary>
        /// 死亡触发，是否是针对死亡目标
        /// </summary>
        public const string DieTrigger                = "DieTrigger";
        public const string SelectDieTarget           = "SelectDieTarget";
        public const string FirstEnd                  = "FirstEnd";
        public const string SkillSort                 = "SkillSort"; // 按顺序释放
        public const string NewRefSkill               = "NewRefSkill"; // 新技能重计算
        /// <summary>
        /// NewRefSkill is a prefix of NewRefSkillTrigger and shares its description. RefSkill below
        /// is contained in both.
        /// </summary>
        public const string NewRefSkillTrigger        = "NewRefSkillTrigger"; // 新技能重计算
        public const string AddSkill                  = "AddSkill"; // 给单位加技能
        public const string AddSummonSkill            = "AddSummonSkill"; // 给召唤单位加技能
        public const string RefSkill                  = "RefSkill";     // 释放新技能
        public const string RefUpdateSkill            = "RefUpdateSkill"; // 重刷技能
        /// <summary>
        /// RefAdd shares the description of RefUpdateSkill but has its own text.
        /// </summary>
        public const string RefAdd                    = "RefAdd";     // 重刷技能
        public const string BuffDisposeSkill          = "BuffDisposeSkill"; // buff释放完移除技能
        public const string UnitDieSkill              = "UnitDieSkill"; // 单位死亡移除技能
        public const string NoRelive                  = "NoRelive"; // 不能被复活
        /// <summary>
        /// SkillAtkAnimNum begins with UnitDataField's SkillAtk and differs from UnitAttrField's
        /// Motion_SkillAtkNum.
        /// </summary>
        public const string SkillAtkAnimNum           = "SkillAtkAnimNum"; // 使用指定攻击动作
        public const string MoveAnim                  = "MoveAnim"; // 使用移动动作
        public const string DieAnim                   = "DieAnim"; // 使用死亡动作
        public const string KillAddLink               = "KillAddLink"; // 击杀增加连击
        public const string KillAddDamage             = "KillAddDamage"; // 击杀增伤
        public const string HoldAnim                  = "HoldAnim"; // 最后待机保持指定动作
        public const string IsMagicPrefabs            = "IsMagicPrefabs"; // 是否是魔法预制体
        public const string IsSelfPos                 = "IsSelfPos"; // 是否是自己的位置
        public const string SkillBuff                 = "SkillBuff"; // 技能buff
        public const string BackBuff                  = "BackBuff"; // 消减buff
        public const string FeatureTarget             = "FeatureTarget"; // 特征目标
        public const string FeatureData               = "FeatureData"; // 特征附加数据
        /// <summary>
        /// Same text as BuffDataField.EffectType, so the two compare equal wherever strings are
        /// compared.
        /// </summary>
        public const string EffectType                = "EffectType"; // 伤害类型
        public const string DamageBuffs               = "DamageBuffs"; // 伤害buff列表
        public const string ExtendDamage              = "ExtendDamage"; // 扩展伤害
        public const string ExtendCauseDamage         = "ExtendCauseDamage"; // 使用扩展属性作为伤害
        public const string NoWaitImpacts             = "NoWaitImpacts"; // 不为这个技能增加等待
        public const string AnimType                  = "AnimType"; // 动画类型
        public const string IsExclusive               = "IsExclusive"; // 是否为互斥类型
        public const string FeatureType               = "FeatureType"; // 特征类型
        public const string IsHighLimit               = "IsHighLimit"; // 是否为上限类型
        public const string BattleCheckType           = "BattleCheckType";    //  检查类型
        /// <summary>
        /// BattleCheckSubType is a prefix of BattleCheckSubTypeValue, and BattleCheck begins all
        /// five texts in this group.
        /// </summary>
        public const string BattleCheckSubType        = "BattleCheckSubType"; //  子检查类型
        public const string BattleCheckSubTypeValue   = "BattleCheckSubTypeValue"; //  子检查数值
        public const string BattleCheckInteval        = "BattleCheckInteval"; //  持续检查
        public const string BattleCheckSite           = "BattleCheckSite"; //  检查当前玩家库存
        public const string CheckSummonSkill          = "CheckSummonSkill"; //  重校验召唤物技能
        public const string AvailableLv               = "AvailableLv";  // 可用等级
        /// <summary>
        /// InterruptType and InterruptCD are separate from UnitAttrField's InterruptId,
        /// InterruptValue and InterruptCostValue; all five texts differ.
        /// </summary>
        public const string InterruptType             = "InterruptType";//  打断技能时
        public const string InterruptCD               = "InterruptCD";//  打断技能CD
        public const string TutorialType              = "TutorialType";//  引导类型
        public const string IsSubSkill                = "IsSubSkill"; //  是否是辅助技能类型
        public const string SummonTargetDamage        = "SummonTargetDamage"; //  召唤物攻击时是否判定为伤害目标
        public const string BossTargetDamage          = "BossTargetDamage"; //  对boss召唤物攻击时是否判定为伤害目标
        public const string IsFirstEffect             = "IsFirstEffect";    //  是否是首要效果
        public const string WaitEffect                = "WaitEffect";       //  是否等待效果
        public const string RecordEffect              = "RecordEffect";     //  不收集速度一次数据
        public const string BuffMonsterType           = "BuffMonsterType";  // 增益怪种类
        public const string DifferTarget              = "DifferTarget";  // 目标不重复
        public const string OnceScatter               = "OnceScatter";  // 一发一散射
        public const string FixedScatter              = "FixedScatter"; // 固定阵型
        public const string NormalAtk                 = "NormalAtk"; // 普通攻击
        public const string IgnoreLink                = "IgnoreLink"; // 技能无视连击
        public const string IgnoreShield              = "IgnoreShield"; // 技能无视霸体


        public const string HitStartOffset            = "HitStartOffset"; // 技能偏移
        public const string MoveCheckW                = "MoveCheckW"; // 移动宽度扣除检查
        public const string MoveCheckH                = "MoveCheckH"; // 移动高度扣除检查

        public const string EffectAddition            = "EffectAddition"; // 附加的检查技能id
        public const string InAbnormalDouble          = "InAbnormalDouble"; // 按负面处理的数据，翻倍
        public const string SkillScope                = "SkillScope"; // 技能作用域
        public const string NoFilterGuard             = "NoFilterGuard"; // 不筛选守护目标
        public const string BattleKindLimit           = "BattleKindLimit"; // 不能释放的副本id
        public const string TriggerHpLine = "TriggerHpLine"; // 死亡触发的hp线
        public const string RevertCheckSource = "RevertCheckSource"; // 倒转检测源头
        public const string MsgEvent = "MsgEvent"; // 发送事件
        public const string ExceptSelf = "ExceptSelf"; // 除去自己
        /// <summary>
        /// Same text as BuffDataField.Upper; DisplayUpper below contains it too.
        /// </summary>
        public const string Upper = "Upper"; // 上限
        public const string BuffInteval = "BuffInteval"; // buff间隔
        public const string SkillPosOffset = "SkillPosOffset"; // 技能偏移数据
        /// <summary>
        /// HitStartOffset and SkillPosOffset both end with Offset, so only whole-string comparison
        /// picks out Offset alone.
        /// </summary>
        public const string Offset = "Offset"; // 偏移
        public const string CustomComb = "CustomComb"; // 备用目标选择列表
        public const string DisableTime = "DisableTime"; // 禁用时间
        public const string IsLoopType = "IsLoopType"; // 是否为循环类型
        public const string DisplayUpper = "DisplayUpper"; // 上浮
        public const string DisplayOnce = "DisplayOnce"; // 单次显示
        public const string ShakeCamera = "ShakeCamera"; // 镜头震动
        public const string OnceSkill = "OnceSkill"; // 每轮一次
        public const string SelfSkillCrit = "SelfSkillCrit"; // 技能单位暴击计算
        public const string SkillCanCrit = "SkillCanCrit"; // 技能伤害可以暴击
        public const string FullTime = "FullTime"; // 技能的全时长
        public const string CurePercent = "CurePercent"; // 治疗系数
        public const string NoFloatDamge = "NoFloatDamge"; // 不显示浮动伤害
        public const string IncludeSelfTrigger = "IncludeSelfTrigger"; // 包括自我被动
        public const string NoLog = "NoLog"; // 不需要记录日志
        public const string IsPvP = "IsPvP"; // 是否pvp战斗状态
        /// <summary>
        /// IsPhysics and IsMagic are separate texts, and nothing here makes them exclusive. IsMagic
        /// is also a prefix of IsMagicPrefabs above.
        /// </summary>
        public const string IsPhysics = "IsPhysics"; // 是否物理技能
        public const string IsMagic = "IsMagic"; // 是否魔法技能
        public const string OnlyMainArmy = "OnlyMainArmy"; // 是否只对主军生效
        public const string IsForeverCD = "IsForeverCD"; // 是否为无限cd
        public const string StartDelay = "StartDelay"; // 技能启动延迟，是否为绑定的技能
    }

    /// <summary>
    /// 技能特征定义
    /// </summary>
    public class SkillFeatureType
    {
        /// <summary>
        /// A string, whereas SkillKind.Drone is the int 7, so the two cannot be compared with each
        /// other directly.
        /// </summary>
        public const string Drone = "Drone"; // 无人机
    }
}
