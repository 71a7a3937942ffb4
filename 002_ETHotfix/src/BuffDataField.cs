/*
 * Lists string constants that name buff settings, then a second class of string constants that
 * name buff tip types. Each text equals its constant's name, and nothing here keeps state or runs.
 * As const members, their values are fixed into callers at compile time, so a changed text reaches
 * only rebuilt callers. A few texts here equal texts in other classes, which matters anywhere
 * strings are compared rather than constants.
 */
namespace ETHotfix
{
    /// <summary>
    ///  buff提示数据
    /// </summary>
    public class BuffDataField
    {
        public const string HeroControlResistOnce    = "HeroControlResistOnce";
        /// <summary>
        /// Id is the shortest text here and appears inside SonId, SonRefId, RandomId, SkillId and
        /// several later ones. Only whole-string comparison, not a contains check, picks it out
        /// alone.
        /// </summary>
        public const string Id                       = "Id";
        public const string SonId                    = "SonId";
        public const string SonRefId                 = "SonRefId";
        public const string RandomId                 = "RandomId";
        public const string FromEffect               = "FromEffect";
        /// <summary>
        /// 显示类型
        /// </summary>
        public const string Tip                      = "Tip";
        public const string TipArgs                  = "TipArgs";
        public const string TipTime                  = "TipTime";
        public const string AddShowTip               = "AddShowTip";
        /// <summary>
        /// Count appears inside IsCount, IsUseCount, AccumulateCount, AutoDisposeCount and
        /// CustomCount, and whole-string comparison keeps each of them apart.
        /// </summary>
        public const string Count                    = "Count";
        public const string IsValue                  = "IsValue";
        /// <summary>
        /// RefCountEffect, FullRefCountBuff and FullRefCountDispose all contain RefCount, but none
        /// of them is a prefix of another.
        /// </summary>
        public const string RefCountEffect           = "RefCountEffect";
        public const string SkinEffects              = "SkinEffects"; // 皮肤效果
        public const string IsCount                  = "IsCount"; // 是否根据层数触发
        public const string IsUseCount               = "IsUseCount"; // 是否根据层数对应触发
        public const string IsFromUnit               = "IsFromUnit"; // 是来自单位的属性支持
        public const string KillSkill                = "KillSkill"; // 击杀后给予技能
        public const string SkillId                  = "SkillId";
        public const string TriggerInteval           = "TriggerInteval"; // 触发间隔
        public const string NeedRace                 = "NeedRace"; // 需要的种族
        public const string NeedAtkNum               = "NeedAtkNum"; // 触发攻击次数间隔
        public const string NeedBuffType             = "NeedBuffType";
        public const string TargetNeedBuffType       = "TargetNeedBuffType";
        public const string NeedNoBuffType           = "NeedNoBuffType";
        public const string NoRefreshTime            = "NoRefreshTime";
        public const string LowHpLine                = "LowHpLine"; // 低血量
        public const string HighHpLine               = "HighHpLine";// 高血量
        public const string DamageLimit              = "DamageLimit"; // 伤害上限
        public const string ShareSingle              = "ShareSingle"; // 共享单次
        /// <summary>
        /// SelfSingle and SelfMulti carry the same descriptions as ShareSingle and ShareMulti, yet
        /// all four texts differ, so each names its own setting.
        /// </summary>
        public const string SelfSingle               = "SelfSingle"; // 共享单次
        public const string ShareMulti               = "ShareMulti"; // 共享多次
        public const string SelfMulti                = "SelfMulti"; // 共享多次
        public const string ShareScale               = "ShareScale"; // 共享比例
        public const string TriggerHps               = "TriggerHps"; // 检测的血量线列表
        public const string AccumulateCount          = "AccumulateCount"; // 累计触发次数
        public const string StartDisable             = "StartDisable"; // 起始禁用
        public const string IsCritDamagePercent      = "IsCritDamagePercent"; // 是否暴击上浮伤害百分比
        public const string IsAttackPercent          = "IsAttackPercent"; // 是否攻击上浮伤害百分比
        /// <summary>
        /// Buff, Time and Inteval are short texts that also sit inside longer ones, such as
        /// NeedBuffType, NoRefreshTime and TriggerInteval, as well as BuffInteval in
        /// SkillDataField.
        /// </summary>
        public const string Buff                     = "Buff"; // buff的属性id
        public const string Time                     = "Time"; // 持续时间
        public const string Inteval                  = "Inteval"; // 持续间隔时间
        /// <summary>
        /// CustomDisplay is a prefix of CustomDisplayImage, and CustomPublish is a prefix of
        /// CustomPublishEvery and CustomPublishOnce. A prefix check on the shorter text catches the
        /// longer ones too.
        /// </summary>
        public const string CustomDisplay            = "CustomDisplay"; // 自定义数值显示buff，处理最后的成功百分比
        public const string CustomDisplayImage       = "CustomDisplayImage"; // 自定义数值显示buff，处理最后的成功百分比
        public const string CustomPublish            = "CustomPublish"; // 自定义广播buff，一般用于特效显示，如国际舞台某些显示特效
        public const string CustomPublishEvery       = "CustomPublishEvery"; // 能阻断移动的广播数据
        public const string CustomPublishOnce        = "CustomPublishOnce"; // 能阻断移动的广播数据单次
        public const string AttrBuffType             = "AttrBuffType"; //  属性类型
        public const string FeatureAttrKey           = "FeatureAttrKey"; //  特征关联属性key
        public const string CustomEffect             = "CustomEffect"; //  自定义表现
        /// <summary>
        /// Same text as SkillDataField.EffectType, so the two constants compare equal as strings.
        /// Changing one text alone would make them differ.
        /// </summary>
        public const string EffectType               = "EffectType"; //  特效类型
        public const string ExceptTrigger            = "ExceptTrigger"; //  伤害是否排除在增减触发后
        /// <summary>
        /// Same text as SkillDataField.Upper. The same holds for IsUp below and UnitAttrField.IsUp.
        /// </summary>
        public const string Upper                    = "Upper"; //  上限
        public const string AccumulateAtkLimit       = "AccumulateAtkLimit";
        public const string EndAccumulateDamage2Cure = "EndAccumulateDamage2Cure"; //  死亡时累计伤害转化为治疗
        public const string BindDispose              = "BindDispose"; //  绑定移除
        public const string DisposeList              = "DisposeList"; //  收集的buff移除列表
        public const string NoAutoDispose            = "NoAutoDispose"; //  不自动移除传入的buff，使用计数
        /// <summary>
        /// NoAutoDispose and AutoDisposeCount both contain AutoDispose; only whole-string
        /// comparison tells them apart.
        /// </summary>
        public const string AutoDisposeCount         = "AutoDisposeCount";//  自动移除计数
        public const string HandleExtend             = "HandleExtend";//  处理扩展数值
        public const string AccumulateMultiValue     = "AccumulateMultiValue";//  累计叠加层数
        public const string NoPrint                  = "NoPrint";//  不打印数据
        public const string RealField                = "RealField";//  替换
        /// <summary>
        /// 触发攻击类型，0全buff属性，1攻击对目标伤害，2攻击像盾扣血
        /// </summary>
        public const string DeepDamage               = "DeepDamage";//  深度伤害类型
        /// <summary>
        /// DeepDamageValue begins with DeepDamage and shares its description, but the two texts
        /// differ.
        /// </summary>
        public const string DeepDamageValue          = "DeepDamageValue";//  深度伤害类型
        /// <summary>
        /// CustomTarget is a prefix of CustomTargetId. The four CustomSkill texts share a prefix,
        /// but none of them is a prefix of another.
        /// </summary>
        public const string CustomTarget             = "CustomTarget";
        public const string CustomTargetId           = "CustomTargetId";
        public const string CustomSkillPos           = "CustomSkillPos";
        public const string CustomSkillTarget        = "CustomSkillTarget";
        public const string CustomSkillArgs          = "CustomSkillArgs";
        public const string CustomSkillAdd           = "CustomSkillAdd";// 自定义技能添加
        public const string CustomCheckMethod        = "CustomCheckMethod";// 自定义技能检测
        public const string CustomMethod             = "CustomMethod";// 自定义方法
        public const string ExisCustomOther          = "ExisCustomOther";// 是否存在自定义伤害附加
        public const string CustomCheckBuffType      = "CustomCheckBuffType";// 自定义技能对象检查buff属性类型
        public const string CustomFeature            = "CustomFeature";// 自定义特征
        public const string IsAbnormal               = "IsAbnormal";// 是否异常状态
        public const string UnitType                 = "UnitType";// 单位类型
        public const string StartActive              = "StartActive";// 启动激活
        public const string AutoDiscardTime          = "AutoDiscardTime";// 自动丢弃
        /// <summary>
        /// 引用属性id
        /// </summary>
        public const string RefAttrType              = "RefAttrType";
        public const string IsBindFrom               = "IsBindFrom";
        public const string ContainArmor             = "ContainArmor";
        public const string OnlyOnce                 = "OnlyOnce";// 仅只有一次生效
        public const string IsUp                     = "IsUp";// 是否上移动
        public const string CustomCount              = "CustomCount";
        public const string DisposeAddChildBuff      = "DisposeAddChildBuff";// 移除是否有添加子buff
        public const string FullRefCountBuff         = "FullRefCountBuff";//  满层后额外赠送buff,使用1个id，多个id随机挑1个
        public const string FullRefCountDispose      = "FullRefCountDispose";//  满层后重置层数
        /// <summary>
        /// ContainDead and IgnoreDead are separate texts, and nothing here makes them exclusive.
        /// </summary>
        public const string ContainDead              = "ContainDead";//  死后生效
        public const string IgnoreDead               = "IgnoreDead";//  死后忽略
        public const string ForeverBuff              = "ForeverBuff";//  永续buff
        public const string NoDead                   = "NoDead";//  禁止死亡
        public const string LastCheckMagic           = "LastCheckMagic";//  最后检查魔法
        public const string IsCustomMagic            = "IsCustomMagic";//  自定义魔法使用类别
        public const string BuffFloat                = "BuffFloat";//  buff文本
        public const string UnitList                 = "UnitList";//  单位列表
        public const string AutoBuffId               = "AutoBuffId";//  自动buff属性Id
        public const string UseDamage                = "UseDamage";//  使用伤害
        public const string DieSourceId              = "DieSourceId";//  死亡检测源Id
        public const string LimitBoss                = "LimitBoss";//  boss副本使用限制
        public const string CustomBullet             = "CustomBullet";//  自定义子弹
        public const string FirstWait                = "FirstWait";//  是否为飞机
        public const string DamageCalType            = "DamageCalType";//  伤害计算模式
        public const string CustomId                 = "CustomId";//  自定义模式id
        public const string IsRecordTrigger          = "IsRecordTrigger";//  是否收集触发记录
        public const string TargetFloor              = "TargetFloor";// 目标层数，呼叫只需要对后面一层做操作
        public const string TargetColumn             = "TargetColumn";// 目标纵列数，呼叫只需要对指定最后一列做操作
    }

    /// <summary>
    /// buff属性类型
    /// </summary>
    public class BuffTipType
    {
        // =========== 废弃类型，兼容之前的buff ==============
        // 这些类型原本是一个完整的提示类型，后面拆分出几个通用的细分属性
        // 后续废弃的buff属性都不再使用这些类型
        public const string Prob               = "Prob"; // buff触发概率
        public const string Area               = "Area"; // 范围类型
        public const string DamagePercent      = "DamagePercent"; // 对当前血量的百分比
        /// <summary>
        /// Value appears inside BuffDataField.IsValue, TotalValue and LastIntTotalValue, so a
        /// contains check on it matches all of them.
        /// </summary>
        public const string Value              = "Value"; // 数值类型
        public const string LastTime           = "LastTime"; // 持续时间类型
        public const string CheckTime          = "CheckTime"; // 检测时间类型类型
        // ================== 兼容end ====================

        // ████████████████████████████████████████████████████████████████████
        // buff细分属性
        public const string DelayTime          = "DelayTime"; // buff延迟触发时间
        /// <summary>
        /// TotalValue is the tail of LastIntTotalValue, so an EndsWith check on TotalValue would
        /// match both.
        /// </summary>
        public const string TotalValue         = "TotalValue"; // buff总数值
        /// <summary>
        /// Damage is a prefix of DamagePercent above and sits inside DeepDamage and DeepDamageValue
        /// in BuffDataField.
        /// </summary>
        public const string Damage             = "Damage"; // 伤害属性，使用通用属性扩展，单条伤害信息，多次伤害的使用Value属性
        public const string LastIntTotalValue  = "LastIntTotalValue"; // 持续整数类型buff cale后的总值，防止重复cale加成
    }
}
